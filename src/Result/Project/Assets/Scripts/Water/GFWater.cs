/*
 * Simulates a tiltable pool whose water level is the parent transform's Y position and Y scale.
 * Rain raises the level, and water spilling over a side or out through a rift lowers it. While the
 * pool is visible, CheckWaterOverTheEdge casts rays sideways from the pool centre at a fixed
 * interval. Any side without a recognised wall spills a batch of particles, may start a flow sound
 * and calls WaterLoss, and the check repeats until that side is bounded. UpdateFrontMesh then
 * reshapes the front face to follow the tilted top surface. Tilt and rift changes arrive through
 * events subscribed in OnEnable, and each flow sound fades out 0.33 s after its last refresh.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GFWater : GFWaterBase
{
	/// <summary>
	/// Amount added to both the parent's Y position and Y scale for each rain hit when RainHitWater
	/// receives no positive amount.
	/// </summary>
	[SerializeField]
	private float m_fVolumeIncPerRainParticle = 0.05f;
	[SerializeField]
	private float m_fVolumeDecreasePerParticle = 0.1f;
	/// <summary>
	/// Passed to WaterLoss each time the rift emitter fires, which happens every frame while the
	/// rift is open.
	/// </summary>
	[SerializeField]
	private float m_fVolumeDecreasePerParticleFromRift;
	/// <summary>
	/// When set, WaterLoss treats its argument as a rate per second and multiplies it by
	/// Time.deltaTime.
	/// </summary>
	[SerializeField]
	private bool m_bUseDecreasePerTime;
	/// <summary>
	/// Seconds between edge checks; m_fTime accumulates frame time and CheckWaterOverTheEdge
	/// subtracts this amount each time it runs.
	/// </summary>
	[SerializeField]
	private float m_fWaterParticleTimeSpawn;
	[SerializeField]
	private bool m_bActiveDebug;
	/// <summary>
	/// When set, CheckWaterBoundings narrows the pool if terrain lies inside its right half at
	/// start.
	/// </summary>
	[SerializeField]
	private bool m_bResizePoolIfBoundedRight;
	[SerializeField]
	private LayerMask m_lmTerrainMask;
	[SerializeField]
	private MeshFilter m_oFrontMeshFilter;
	[SerializeField]
	private GameObject[] m_aoObjectsToHideWithWater;
	[SerializeField]
	private Rift m_oReferenceRift;
	/// <summary>
	/// When set, rift movement re-runs the edge check instead of emitting rift particles, and
	/// m_fCurrentRiftRatio is left unchanged.
	/// </summary>
	[SerializeField]
	private bool m_bUseRiftAsLateralWall;
	[SerializeField]
	private Transform m_oMinRiftSpawnPosition;
	[SerializeField]
	private Transform m_oMaxRiftSpawnPosition;
	/// <summary>
	/// Colliders that count as a valid wall in CheckEdge in addition to the container found on that
	/// side.
	/// </summary>
	[SerializeField]
	private GameObject[] m_aoPossibleContainers;

	/// <summary>
	/// Hits on these objects are skipped when CheckEdge looks for the nearest wall to the right;
	/// the next list does the same for the left.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_aoElementsToIgnore_Right;
	[SerializeField]
	private List<GameObject> m_aoElementsToIgnore_Left;
	[SerializeField]
	private int m_iParticleEmitCountRight = 50;
	[SerializeField]
	private int m_iParticleEmitCountLeft = 50;
	[SerializeField]
	private int m_iParticleEmitCountRift = 50;

	/// <summary>
	/// The right side is checked only while the tilt angle is at or above this value, and the left
	/// side only while it is at or below m_fMinAngleForCheckLeft. With the defaults of -8 and 8,
	/// both sides are checked between -8 and 8 degrees.
	/// </summary>
	[SerializeField]
	private float m_fMinAngleForCheckRight = -8.0f;
	[SerializeField]
	private float m_fMinAngleForCheckLeft = 8.0f;

	[SerializeField]
	private Vector3 m_vEdgeCheckPositionOffset = Vector3.zero;

	/// <summary>
	/// When set, Update skips edge checks and front mesh updates, and only runs rift emission,
	/// whether or not the pool is visible.
	/// </summary>
	[SerializeField]
	private bool m_bNotChangeVolumeOnWaterLoss = false;
	/// <summary>
	/// World Y cap for the parent position in RainHitWater.
	/// </summary>
	[SerializeField]
	private float m_fMaxWaterHeight = float.MaxValue;
	[SerializeField]
	private float m_fMinRatioForSpawn;
	/// <summary>
	/// When non-zero, no edge spill happens while the parent's Y plus the edge offset is at or
	/// below this height.
	/// </summary>
	[SerializeField]
	private float m_fMinHeightForSpawn;
	[SerializeField]
	private bool m_bIgnoreRotation;
	[SerializeField]
	private ParticleSystem m_oSpawnParticleSystemRight;
	[SerializeField]
	private ParticleSystem m_oSpawnParticleSystemLeft;
	[SerializeField]
	private ParticleSystem m_oSpawnParticleSystemRift;
	[SerializeField]
	private Vector3 m_vRiftClosedEmitterPosition;
	[SerializeField]
	private bool m_bSpawnAlwaysParticle;
	[SerializeField]
	private bool m_bUpdateAlsoWhenNotVisible;
	[SerializeField]
	private WaterRainCollision m_oLeftWaterRainCollision;
	[SerializeField]
	private WaterRainCollision m_oRightWaterRainCollision;
	/// <summary>
	/// When non-zero, the first rain hit starts a timer, and rain is discarded until
	/// ActivateAfterTimer sets m_bActiveBegin.
	/// </summary>
	[SerializeField]
	private float m_fActivationDelay;
	/// <summary>
	/// Lowest Y scale that WaterLoss allows; reaching it hides the water.
	/// </summary>
	[SerializeField]
	private float mk_fMinValidScale = 0.01f;

	private bool m_bActiveBegin;
	private Vector3 m_vRiftOpenEmitterPosition;
	private Mesh m_oUpPlaneMesh;
	private Mesh m_oFrontPlaneMesh;
	private Timer m_oActivateTimer;
	private bool m_bIsVisible;
	/// <summary>
	/// The collider's full width, so a ray cast from the centre reaches half a width past either
	/// side.
	/// </summary>
	private float m_fXRaycastDistance;
	/// <summary>
	/// Latest rift opening received by RiftMoved; any value above zero makes RainHitWater ignore
	/// rain.
	/// </summary>
	private float m_fCurrentRiftRatio;

    private const float mk_fOriginalBoxColliderOffset = -0.5f;
    
    private float m_fTime;
    /// <summary>
    /// World positions of front mesh vertices 0 and 2 captured in Start; UpdateFrontMesh keeps
    /// their X and Z and can only lower their Y.
    /// </summary>
    private Vector3 m_vOriginalFrontVertex_1;
    private Vector3 m_vOriginalFrontVertex_2;

	private const string mk_sWaterFallSound = "sfx_ambience_water_flow";
	private const float mk_fTimeBeforeDeactivateSound = 0.33f;

	// If water is created, stores its original position
	private Vector3 m_v3InitPos;
	private Vector3 m_v3InitScale;
	private Vector3 m_v3LastSpawnPos;
	private Vector3 m_v3LastPos;
    
    /// <summary>
    /// Z angle last received by RotationChanged; its sign decides which side's emitter may fire.
    /// </summary>
    private float m_fCurrentRotationAngle;

	/// <summary>
	/// Nearest terrain collider found on each side by SetupContainer; a hit on these counts as a
	/// wall in CheckEdge.
	/// </summary>
	private GameObject m_oLeftContainer;
	private GameObject m_oRightContainer;
	private AudioFade m_oAudioFade_Left;
	private AudioFade m_oAudioFade_Right;
	private AudioFade m_oAudioFade_Rift;

	/// <summary>
	/// Seconds left before each flow sound fades out; every emission on that side resets the value
	/// to 0.33.
	/// </summary>
	float m_fTimeElapsedSinceLastSound_Left;
	float m_fTimeElapsedSinceLastSound_Right;
	float m_fTimeElapsedSinceLastSound_Rift;

	protected override void Awake()
	{
		base.Awake();

		// Store init pos
		m_v3InitPos = gameObject.transform.parent.position;
		m_v3InitScale = gameObject.transform.parent.localScale;
        m_fXRaycastDistance = gameObject.GetComponent<Collider>().bounds.extents.x * 2.0f;

        // Starting m_fTime at the full interval lets the first eligible frame run an edge check at
        // once.
        m_fTime = m_fWaterParticleTimeSpawn;

        if (m_oSpawnParticleSystemRift != null)
        {
            m_vRiftOpenEmitterPosition = m_oSpawnParticleSystemRift.transform.localPosition;
        }

        // MeshFilter.mesh returns a per-object instance, so the vertex edits in UpdateFrontMesh
        // stay local to this pool.
        m_oUpPlaneMesh = gameObject.GetComponent<MeshFilter>().mesh;
        m_oFrontPlaneMesh = m_oFrontMeshFilter.mesh;
        m_oFrontPlaneMesh.MarkDynamic();

		// Each flow source (left, right and rift) gets its own AudioFade, so their sounds start
		// and stop independently.
		m_oAudioFade_Left = gameObject.AddComponent<AudioFade>();
		m_oAudioFade_Right = gameObject.AddComponent<AudioFade>();
		m_oAudioFade_Rift = gameObject.AddComponent<AudioFade>();
		m_oActivateTimer = gameObject.AddComponent<Timer>();
	}

	void SetupContainer()
	{
		// Casts 100-unit rays right and left along the parent's right axis and keeps the nearest
		// terrain collider in each direction. If nothing is hit on a side, it logs an error and
		// leaves that container null.
		Vector3 v3WaterCenterPos = gameObject.transform.parent.position;
		RaycastHit[] aRaycastHit = Physics.RaycastAll( v3WaterCenterPos, gameObject.transform.parent.right, 100f, m_lmTerrainMask );
		if( aRaycastHit == null || aRaycastHit.Length == 0 )
		{
			Debug.LogError( "No right container found for water pool!" );
		}
		else
		{
			int iNearestIndex = 0;
			for( int i = 1; i < aRaycastHit.Length; i++ )
			{
				if( aRaycastHit[iNearestIndex].distance > aRaycastHit[i].distance )
				{
					iNearestIndex = i;
				}
			}

			m_oRightContainer = aRaycastHit[iNearestIndex].collider.gameObject;
		}

		aRaycastHit = Physics.RaycastAll( v3WaterCenterPos, -gameObject.transform.parent.right, 100f, m_lmTerrainMask );
		if( aRaycastHit == null || aRaycastHit.Length == 0 )
		{
			Debug.LogError( "No left container found for water pool!" );
		}
		else
		{
			int iNearestIndex = 0;
			for( int i = 1; i < aRaycastHit.Length; i++ )
			{
				if( aRaycastHit[iNearestIndex].distance > aRaycastHit[i].distance )
				{
					iNearestIndex = i;
				}
			}

			m_oLeftContainer = aRaycastHit[iNearestIndex].collider.gameObject;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Unsubscribed in OnDisable, so a disabled pool ignores tilt and rift events.
		GPManager.OnRotationChanged += RotationChanged;
		if( m_oReferenceRift != null )
		{
			m_oReferenceRift.OnRiftMoved += RiftMoved;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GPManager.OnRotationChanged -= RotationChanged;
		if( m_oReferenceRift != null )
		{
			m_oReferenceRift.OnRiftMoved -= RiftMoved;
		}
	}

	protected override void Start()
	{
		base.Start();

		SetupContainer();
		CheckWaterBoundings();

        // Captured after CheckWaterBoundings may have resized and moved the parent, so the stored
        // bottom corners reflect the final pool.
        m_vOriginalFrontVertex_1 = m_oFrontMeshFilter.transform.TransformPoint(m_oFrontPlaneMesh.vertices[0]);
        m_vOriginalFrontVertex_2 = m_oFrontMeshFilter.transform.TransformPoint(m_oFrontPlaneMesh.vertices[2]);
	}

	/// <summary>
	/// Called when water first becomes visible
	/// </summary>
	void OnBecameVisible()
	{
		m_bIsVisible = true;
	}
	/// <summary>
	/// Called when water first becomes invisible
	/// </summary>
	void OnBecameInvisible()
	{
		m_bIsVisible = false;
	}

	protected override void Update()
	{
		base.Update();

        // Edge checks, the front mesh update and rift emission run only while visible, or while
        // active with m_bUpdateAlsoWhenNotVisible set. The audio countdowns below run every frame.
        if (m_bIsVisible || (m_bUpdateAlsoWhenNotVisible && m_bActive))
        {
            m_fTime += Time.deltaTime;
            

            if (!m_bNotChangeVolumeOnWaterLoss )
            {
                CheckWaterOverTheEdge();
                UpdateFrontMesh();
                // Rift emission runs every frame at the current ratio, so an open rift keeps
                // draining the pool continuously.
                SpawnWaterParticlesRift( m_fCurrentRiftRatio );
            }
            else if (m_bNotChangeVolumeOnWaterLoss)
            {
                SpawnWaterParticlesRift( m_fCurrentRiftRatio );
            }

            m_v3LastPos = gameObject.transform.parent.position;
        }
        else if (m_bNotChangeVolumeOnWaterLoss)
        {
            SpawnWaterParticlesRift(m_fCurrentRiftRatio);
        }

		UpdateAudio();
	}

	void UpdateAudio()
	{
		// Each timer counts down from 0.33. Once it crosses zero, that sound fades out, so a flow
		// goes quiet about 0.33 s after its last emission.
		if( m_fTimeElapsedSinceLastSound_Left > 0.0f )
		{
			m_fTimeElapsedSinceLastSound_Left -= Time.deltaTime;
			if( m_fTimeElapsedSinceLastSound_Left <= 0.0f )
			{
				m_fTimeElapsedSinceLastSound_Left = 0.0f;
				m_oAudioFade_Left.FadeOutAndStop();
			}
		}

		if( m_fTimeElapsedSinceLastSound_Right > 0.0f )
		{
			m_fTimeElapsedSinceLastSound_Right -= Time.deltaTime;
			if( m_fTimeElapsedSinceLastSound_Right <= 0.0f )
			{
				m_fTimeElapsedSinceLastSound_Right = 0.0f;
				m_oAudioFade_Right.FadeOutAndStop();
			}
		}

		if( m_fTimeElapsedSinceLastSound_Rift > 0.0f )
		{
			m_fTimeElapsedSinceLastSound_Rift -= Time.deltaTime;
			if( m_fTimeElapsedSinceLastSound_Rift <= 0.0f )
			{
				m_fTimeElapsedSinceLastSound_Rift = 0.0f;
				m_oAudioFade_Rift.FadeOutAndStop();
			}
		}
	}

	protected override void GameRestarted()
	{
		base.GameRestarted();

		// Clearing the rift ratio lets rain fill the pool again, and the transform goes back to
		// its values from Awake with no tilt.
		ShowWater();
		m_fCurrentRiftRatio = 0.0f;

		gameObject.transform.parent.localScale = m_v3InitScale;
		gameObject.transform.parent.position = m_v3InitPos;
		gameObject.transform.parent.rotation = Quaternion.identity;
        m_fCurrentRotationAngle = 0.0f;
	}

	protected override void SpawnPointFired()
	{
		base.SpawnPointFired();

		// Only the position is recorded; RestoreLastSpawnPointState restores it and clears tilt
		// and rift, but leaves the current scale in place.
		m_v3LastSpawnPos = gameObject.transform.parent.position;
	}

	protected override void RestoreLastSpawnPointState()
	{
		base.RestoreLastSpawnPointState();

		gameObject.transform.parent.position = m_v3LastSpawnPos;
		gameObject.transform.parent.rotation = Quaternion.identity;
		m_fCurrentRotationAngle = 0.0f;

		m_fCurrentRiftRatio = 0.0f;
		if( m_oSpawnParticleSystemRift != null )
		{
			m_oSpawnParticleSystemRift.Stop();
		}
	}

	public void WaterLoss(float fVolumeDecrease)
	{
		// Works only on active water with a positive decrease. The parent moves down by the same
		// amount its Y scale shrinks, while its rotation is temporarily set to identity.
		if( m_bActive &&  fVolumeDecrease > 0.0f )
		{
			Quaternion originalRotation = gameObject.transform.parent.rotation;
			gameObject.transform.parent.rotation = Quaternion.identity;
			
			Vector3 v3LocalScale = gameObject.transform.parent.localScale;
			Vector3 v3ObjectPos = transform.parent.position;

			if( m_bUseDecreasePerTime )
			{
				fVolumeDecrease *= Time.deltaTime;
			}

			float fCalcDecrease = fVolumeDecrease;
			v3LocalScale.y -= fVolumeDecrease;
			// Example: scale.y 0.05, decrease 0.1, minimum 0.01. Scale would reach -0.05, so
			// fCalcDecrease becomes 0.1 - 0.06 = 0.04 and scale is set to 0.01. The position drops
			// 0.04, matching the real shrink.
			if( v3LocalScale.y <= mk_fMinValidScale )
			{
				fCalcDecrease -= mk_fMinValidScale - v3LocalScale.y;
				v3LocalScale.y = mk_fMinValidScale;
				HideWater();
			}
			v3ObjectPos.y -= fCalcDecrease;

			gameObject.transform.parent.position = v3ObjectPos;
			gameObject.transform.parent.rotation = originalRotation;
			gameObject.transform.parent.localScale = v3LocalScale;
		}
	}

	private void HideWater()
	{
		// Turns off both renderers and the listed objects. Clearing m_bActiveBegin makes the
		// activation delay apply again when rain returns.
		GetComponent<Renderer>().enabled = false;
		m_oFrontMeshFilter.GetComponent<Renderer>().enabled = false;
		for( int i = 0; i < m_aoObjectsToHideWithWater.Length; i++ )
		{
			if( m_aoObjectsToHideWithWater[i] != null )
			{
				m_aoObjectsToHideWithWater[i].SetActive( false );
			}
		}

		m_bActive = false;
		m_bActiveBegin = false;
	}

	private void ShowWater()
	{
		GetComponent<Renderer>().enabled = true;
		m_oFrontMeshFilter.GetComponent<Renderer>().enabled = true;
		for( int i = 0; i < m_aoObjectsToHideWithWater.Length; i++ )
		{
			if( m_aoObjectsToHideWithWater[i] != null )
			{
				m_aoObjectsToHideWithWater[i].SetActive( true );
			}
		}

		m_bActive = true;
	}

	public void RainHitWater(GameObject other, float fIncreaseVolume = 0.0f)
	{
		// An open rift blocks filling entirely.
		if( m_fCurrentRiftRatio > 0.0f )
		{
			return;
		}

		// Hidden water is shown again by rain. If an activation delay is set, the hits that follow
		// only start the timer until it fires.
		if( m_bActive == false )
		{
			ShowWater();
		}

		if( m_bActiveBegin == false && m_fActivationDelay != 0.0f )
		{
			if( m_oActivateTimer.IsRunning == false )
			{
				m_oActivateTimer.Start( m_fActivationDelay, ActivateAfterTimer );
			}
			return;
		}

		Quaternion originalRotation = gameObject.transform.parent.rotation;
		gameObject.transform.parent.rotation = Quaternion.identity;

		Vector3 v3ObjectPos = gameObject.transform.parent.position;
		// A non-positive fIncreaseVolume falls back to m_fVolumeIncPerRainParticle.
		v3ObjectPos.y += fIncreaseVolume <= 0.0f ? m_fVolumeIncPerRainParticle : fIncreaseVolume;
		
		Vector3 v3LocalScale = gameObject.transform.parent.localScale;
		v3LocalScale.y += fIncreaseVolume <= 0.0f ? m_fVolumeIncPerRainParticle : fIncreaseVolume;
		// Example: cap 5, Y 4.98, increase 0.05. Y would reach 5.03, so scale gives back 0.03 and
		// Y is set to 5, a net rise of 0.02.
		if( v3ObjectPos.y > m_fMaxWaterHeight )
		{
			v3LocalScale.y -= v3ObjectPos.y - m_fMaxWaterHeight;
			v3ObjectPos.y = m_fMaxWaterHeight;
		}
		
		gameObject.transform.parent.position = v3ObjectPos;
		gameObject.transform.parent.rotation = originalRotation;
		gameObject.transform.parent.localScale = v3LocalScale;
	}

	private void ActivateAfterTimer()
	{
		m_bActiveBegin = true;
	}

	private void RiftMoved(float fRiftRatio)
	{
		if( m_bUseRiftAsLateralWall == false)
		{
			m_fCurrentRiftRatio = fRiftRatio;
		}

		if( m_bActive )
		{
			// In this mode the rift emitter is dereferenced without a check, so it must be
			// assigned. Its Z scale follows the opening, and its position slides from the closed
			// spot (ratio 0) to the open spot recorded in Awake (ratio 1).
			if( m_bUseRiftAsLateralWall == false )
			{
				m_oSpawnParticleSystemRift.transform.localScale = new Vector3( 1.0f, 1.0f, fRiftRatio );
				m_oSpawnParticleSystemRift.transform.localPosition = Vector3.Lerp( m_vRiftClosedEmitterPosition, m_vRiftOpenEmitterPosition, fRiftRatio );
				SpawnWaterParticlesRift( fRiftRatio );
			}
			else
			{
				CheckWaterOverTheEdge();
				UpdateFrontMesh();
			}
		}
	}

	private void SpawnWaterParticlesRift(float fRiftRatio)
	{
		// Ratios at or below m_fMinRatioForSpawn emit nothing and drain nothing.
		if( fRiftRatio <= m_fMinRatioForSpawn )
		{
			return;
		}

		if( m_oSpawnParticleSystemRift != null )
		{
			// Particle count scales with the opening and truncates; with 50 particles, a ratio of
			// 0.5 emits 25 and a ratio of 0.01 emits 0.
			m_oSpawnParticleSystemRift.Emit ( (int)(m_iParticleEmitCountRift * fRiftRatio) );
			if( m_fTimeElapsedSinceLastSound_Rift <= 0.0f )
			{
				m_oAudioFade_Rift.PlayAndFadeIn( mk_sWaterFallSound, m_oSpawnParticleSystemRift.transform.position, false );
			}
			m_fTimeElapsedSinceLastSound_Rift = mk_fTimeBeforeDeactivateSound;
			WaterLoss( m_fVolumeDecreasePerParticleFromRift );
		}
	}

    void CheckWaterBoundings()
    {
        // Casts one ray right for half the collider width. With no terrain hit, the right side is
        // open and spills once. With a hit and resizing on, the pool shrinks by 90% of the
        // overlap.
        Vector3 v3WaterCenterPos = gameObject.transform.parent.position;
        RaycastHit[] aRaycastHit = Physics.RaycastAll( v3WaterCenterPos, gameObject.transform.parent.right, gameObject.GetComponent<Collider>().bounds.extents.x, m_lmTerrainMask );
        if( aRaycastHit == null || aRaycastHit.Length == 0 )
        {
            SpawnWaterParticles( true );
        }
        else if(m_bResizePoolIfBoundedRight)
        {
            int iNearestIndex = 0;
            for (int i = 1; i < aRaycastHit.Length; i++)
            {
                if (aRaycastHit[iNearestIndex].distance > aRaycastHit[i].distance)
                {
                    iNearestIndex = i;
                }
            }

            // Example: centre x 0, half-width 2, hit at x 1.5. Overlap is 2 - 1.5 = 0.5, times 0.9
            // gives 0.45. X scale loses 0.45 and the centre moves left 0.225, so the left edge
            // stays put.
            float fDistanceToRight = v3WaterCenterPos.x + gameObject.GetComponent<Collider>().bounds.extents.x;
            float fDistanceNewLimit = fDistanceToRight - aRaycastHit[iNearestIndex].point.x;
            Vector3 v3LocalScale = transform.parent.localScale;
            fDistanceNewLimit *= 0.9f;
            v3LocalScale.x -= fDistanceNewLimit;
            transform.parent.localScale = v3LocalScale;
            
            Vector3 v3Position = transform.parent.position;
            v3Position.x -= fDistanceNewLimit / 2.0f;
            transform.parent.position = v3Position;

            // Refreshes the ray length used by CheckEdge from the resized collider.
            m_fXRaycastDistance = gameObject.GetComponent<Collider>().bounds.extents.x * 2.0f;
            v3WaterCenterPos = gameObject.transform.parent.position;
        }
    }

    void CheckWaterOverTheEdge()
    {
        // Runs at most once per interval, and not while the level is at or below the minimum spill
        // height.
        if (m_fTime < m_fWaterParticleTimeSpawn
        || (m_fMinHeightForSpawn != 0.0f && gameObject.transform.parent.position.y + m_vEdgeCheckPositionOffset.y <= m_fMinHeightForSpawn))
        {
            return;
        }

        // Subtracting the interval instead of zeroing keeps the leftover time, so checks stay on
        // schedule.
        m_fTime -= m_fWaterParticleTimeSpawn;
        Vector3 v3WaterCenterPos = gameObject.transform.parent.position + m_vEdgeCheckPositionOffset;
        
        int miteration = 0;
        if (m_fCurrentRotationAngle >= m_fMinAngleForCheckRight)
        {
            // Each true result from CheckEdge has spilled and lowered the water. The loop
            // therefore drains the side until a wall is seen, the level reaches the minimum
            // height, or 1000 passes are made, which logs an error.
            while ( (m_fMinHeightForSpawn == 0.0f || v3WaterCenterPos.y > m_fMinHeightForSpawn) && CheckEdge(v3WaterCenterPos, true) && miteration < 1000)
            {
                // Re-reads the position because WaterLoss has just moved the parent down.
                v3WaterCenterPos = gameObject.transform.parent.position + m_vEdgeCheckPositionOffset;
                ++miteration;
            }

            if (miteration >= 1000)
            {
                Debug.LogError("CheckWaterOverTheEdge 1 Exceeded m_fCurrentRotationAngle = " + m_fCurrentRotationAngle + " m_fMinHeightForSpawn = " + m_fMinHeightForSpawn + " v3WaterCenterPos.y = " + v3WaterCenterPos.y + " m_fMinHeightForSpawn = " + m_fMinHeightForSpawn);
            }
        }

        // The left pass starts from the level the right pass left behind.
        miteration = 0;
        if (m_fCurrentRotationAngle <= m_fMinAngleForCheckLeft)
        {
            while ( (m_fMinHeightForSpawn == 0.0f || v3WaterCenterPos.y > m_fMinHeightForSpawn) && CheckEdge(v3WaterCenterPos, false) && miteration < 1000)
            {
                v3WaterCenterPos = gameObject.transform.parent.position + m_vEdgeCheckPositionOffset;
                ++miteration;
            }

            if(miteration >= 1000)
            {
                Debug.LogError("CheckWaterOverTheEdge 2 Exceeded m_fCurrentRotationAngle = " + m_fCurrentRotationAngle + " m_fMinHeightForSpawn = " + m_fMinHeightForSpawn + " v3WaterCenterPos.y = " + v3WaterCenterPos.y + " m_fMinHeightForSpawn = " + m_fMinHeightForSpawn);
            }
        }
    }

	// Returns true if it has to calculate again
	bool CheckEdge(Vector3 v3WaterCenterPos, bool bRight)
	{
		// Casts toward the side for the full pool width, skips ignored objects and takes the
		// nearest remaining hit. Returns true after spilling when nothing is hit, when every hit
		// is ignored, or when the nearest hit is neither that side's container nor listed in
		// m_aoPossibleContainers. If the container is null, any hit counts as a wall.
		List<GameObject> aoElementsToIgnore = bRight ? m_aoElementsToIgnore_Right : m_aoElementsToIgnore_Left;
		GameObject oContainer = bRight ? m_oRightContainer : m_oLeftContainer;

		Vector3 v3Direction = bRight ? gameObject.transform.parent.right : -gameObject.transform.parent.right;
		RaycastHit[] aRaycastHit = Physics.RaycastAll( v3WaterCenterPos, v3Direction, m_fXRaycastDistance, m_lmTerrainMask );
		if( aRaycastHit == null || aRaycastHit.Length == 0 )
		{
            SpawnWaterParticles( bRight );
            return true;
        }

		// Take the nearest
		int iNearestIndex = -1;
		for (int i = 0; i < aRaycastHit.Length; i++)
		{
            if (!aoElementsToIgnore.Contains(aRaycastHit[i].collider.gameObject))
			{
				if (iNearestIndex == -1 || aRaycastHit[iNearestIndex].distance > aRaycastHit[i].distance)
                {
					iNearestIndex = i;
				}
			}
		}

        // Reached when every hit was on the ignore list.
        if (iNearestIndex == -1)
        {
            SpawnWaterParticles( bRight );
            return true;
        }

        bool bValidContainer = false;
		for( int i = 0; i < m_aoPossibleContainers.Length && !bValidContainer; i++ )
		{
			if( aRaycastHit[iNearestIndex].collider.gameObject == m_aoPossibleContainers[i] )
			{
				bValidContainer = true;
			}
		}

		if( aRaycastHit[iNearestIndex].collider.gameObject != oContainer && oContainer != null && bValidContainer == false )
		{
			SpawnWaterParticles( bRight );
			return true;
		}

        return false;
	}

    private void SpawnWaterParticles( bool bRight )
    {
		// Same height gate as CheckWaterOverTheEdge, so calls from CheckWaterBoundings obey it
		// too.
		if (m_fMinHeightForSpawn != 0.0f)
		{
			if (gameObject.transform.parent.position.y + m_vEdgeCheckPositionOffset.y <= m_fMinHeightForSpawn)
			{
				return;
			}
		}

			if (bRight) {
				if (m_oSpawnParticleSystemRight != null) {
					// The emitter fires only when tilted toward this side (angle at or above 0 for
					// right, at or below 0 for left) or when m_bSpawnAlwaysParticle is set. Water
					// loss and the WaterFallCollision notice happen either way.
					if (m_fCurrentRotationAngle >= 0.0f || m_bSpawnAlwaysParticle) {
						m_oSpawnParticleSystemRight.Emit (m_iParticleEmitCountRight);
						// The sound starts only when it is not already running; the timer is then
						// refreshed, keeping an ongoing flow audible.
						if (m_fTimeElapsedSinceLastSound_Right <= 0.0f) {
							m_oAudioFade_Right.PlayAndFadeIn (mk_sWaterFallSound, m_oSpawnParticleSystemRight.transform.position, false);
						}
						m_fTimeElapsedSinceLastSound_Right = mk_fTimeBeforeDeactivateSound;
					}
				}
				
				WaterLoss (m_fVolumeDecreasePerParticle);

				if( m_oRightWaterRainCollision != null )
				{
					m_oRightWaterRainCollision.WaterFallCollision();
				}
			}
			else if(bRight == false)
			{
				if (m_oSpawnParticleSystemLeft != null) {
					if (m_fCurrentRotationAngle <= 0.0f || m_bSpawnAlwaysParticle) {
						m_oSpawnParticleSystemLeft.Emit (m_iParticleEmitCountLeft);
						if (m_fTimeElapsedSinceLastSound_Left <= 0.0f) {
							m_oAudioFade_Left.PlayAndFadeIn (mk_sWaterFallSound, m_oSpawnParticleSystemLeft.transform.position, false);
						}
						m_fTimeElapsedSinceLastSound_Left = mk_fTimeBeforeDeactivateSound;
					}
				}

				WaterLoss (m_fVolumeDecreasePerParticle);
				
				if( m_oLeftWaterRainCollision != null )
				{
					m_oLeftWaterRainCollision.WaterFallCollision();
				}
			}
    }

    void RotationChanged(float fNewRotation)
    {
        // Replaces only the Z angle of the parent, keeping X and Y. With m_bIgnoreRotation set,
        // the recorded angle stays put and the front mesh is not updated here.
        if (!m_bIgnoreRotation)
        {
            Quaternion rotation = Quaternion.Euler(transform.parent.rotation.eulerAngles.x, transform.parent.rotation.eulerAngles.y, fNewRotation);
            transform.parent.rotation = rotation;
            m_fCurrentRotationAngle = fNewRotation;

			UpdateFrontMesh();
        }
    }

    void UpdateFrontMesh()
    {
		// Resets the front object's world rotation so the face stays upright while the parent
		// tilts.
		m_oFrontMeshFilter.transform.rotation = Quaternion.identity;
        Vector3[] aFrontVertex = m_oFrontPlaneMesh.vertices;
        // Top vertices 3 and 1 copy the top plane's vertices 0 and 1, converted from this object's
        // space into the front mesh's space.
        aFrontVertex[3] = m_oFrontMeshFilter.transform.InverseTransformPoint(transform.TransformPoint(m_oUpPlaneMesh.vertices[0]));
        aFrontVertex[1] = m_oFrontMeshFilter.transform.InverseTransformPoint(transform.TransformPoint(m_oUpPlaneMesh.vertices[1]));

        Vector3 vertex_1 = m_vOriginalFrontVertex_1;
        // Bottom corners keep their Start positions but drop to a top corner's height when the
        // surface dips below them. For example, a bottom at y -1 under a corner at -1.3 moves to
        // -1.3, so the face flattens instead of inverting.
        vertex_1.y = Mathf.Min(vertex_1.y, transform.TransformPoint(m_oUpPlaneMesh.vertices[0]).y);

        Vector3 vertex_2 = m_vOriginalFrontVertex_2;
        vertex_2.y = Mathf.Min(vertex_2.y, transform.TransformPoint(m_oUpPlaneMesh.vertices[1]).y);

        aFrontVertex[0] = m_oFrontMeshFilter.transform.InverseTransformPoint(vertex_1);
        aFrontVertex[2] = m_oFrontMeshFilter.transform.InverseTransformPoint(vertex_2);

        m_oFrontPlaneMesh.vertices = aFrontVertex;
    }
}
