/*
 * A draggable cloud held inside its parent group's collider bounds. Each frame while active it
 * counts how many group clouds lie within RainPower's effect distance and maps that count to
 * PEACE, RAIN, STORM or THUNDERSTORM. A state change stops the group audio for the old state,
 * starts it for the new one, and toggles this cloud's own looping rain sound. Any non-peace state
 * casts rays downward that notify water objects below. In god mode the material colour blends
 * between state colours. It needs a parent with a Collider and a CloudGroup, a RainPower in the
 * scene, and CreateAdjs called before its first active Update.
 */
using UnityEngine;

public class Cloud : GameComponent
{
	/// <summary>
	/// Cached link to another cloud in the group; UpdateAdjs refreshes only fDistance, while
	/// fOriginalDistance keeps the distance measured at creation.
	/// </summary>
	class Adj
	{
		public Cloud		oCloud;
		public float		fDistance;
		public float		fOriginalDistance;
	}

	private const string	m_sGodColor = "_BaseColor";
	private const string	m_sHumanShine = "_IllumPower";
	private const float		mk_fRayDistance = 100f;
	private const int		mk_iRainCollisionIterations = 5;
	private const float		mk_fGravityRayAttenuation = 0.33f;
	
	[SerializeField]
	private LayerMask		m_oRainCollisionLayer;
	[SerializeField]
	private float			m_fBackTime = 1f;
	[SerializeField]
	private float			m_fEffectLerpTime = 0.5f;
	[SerializeField]
	private ParticleSystem	m_oCloudGodSFX;
	[SerializeField]
	private bool			m_bDebug;
	[SerializeField]
	private Sun				m_oSun;

	private RainPower		m_oRainPower;
	private bool			m_bActive;
	private bool			m_bGodMode;
	private Vector3			m_vOriginalPosition;
	private Vector3			m_vLastGoodPosition;
	private Vector3			m_vMoveBackPosition;
	/// <summary>
	/// -1 means no looping rain sound is playing; otherwise it holds the id from SFXManager.Play,
	/// needed to stop that sound.
	/// </summary>
	private int				m_iSFXID = -1;

	private CloudState		m_eState;					// Current cloud state
	private CloudState		m_ePreviousState;			// Previous cloud state

	// Movement
	private bool			m_bSelected;				// True while selected
	private bool			m_bMovingBack;				// Cloud is moving back
	private float			m_fBackDelayRemaining;		// Time to wait before start moving back.
	private float			m_fBackSpeed;				// Speed, in units per second, for traveling back

	// Transition
	private float			m_fEffectLerpRemaining;		// Lerp state between previous and current effects
	
	private Adj[]			m_aoAdjs;					// Stored list of adjacent clouds
	private CloudGroup		m_oCloudGroup;				// Cloud group parent
	
	private Collider		m_oGroupCollider;
	private Collider		m_oMyCollider;
	private Transform		m_oMyTransform;
	private Renderer		m_oRenderer;
	private Color			m_cOriginalColor;


	protected override void Awake()
	{
		base.Awake();

		m_oMyCollider = GetComponent<Collider>();
		m_oMyTransform = transform;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (m_oSun != null)
		{
			m_oSun.OnSunCanRotate += SunCanRotate;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (m_oSun != null)
		{
			m_oSun.OnSunCanRotate -= SunCanRotate;
		}
	}

	protected override void Start()
	{
		m_bSelected = false;
		m_eState = CloudState.PEACE;
		m_ePreviousState = CloudState.PEACE;
		m_oRenderer = gameObject.GetComponent<Renderer>();

		m_oRainPower = GameObject.FindObjectOfType<RainPower>();

		m_oGroupCollider = transform.parent.GetComponent<Collider>();
		m_oCloudGroup = transform.parent.GetComponent<CloudGroup>();

		// The start position is the anchor for returning home and for the Active getter.
		m_vMoveBackPosition = m_vOriginalPosition = m_oMyTransform.position;

		m_cOriginalColor = m_oRenderer.material.GetColor(m_sGodColor);
	}
	
	protected override void GameRestarted()
	{
		base.GameRestarted();
	
		ResetComponent();
	}

	public override void ResetComponent()
	{
		base.ResetComponent();
		
		// Going through ChangeState stops the group audio for the old state, so the group's
		// per-state counts still match the clouds.
		m_oMyTransform.position = m_vMoveBackPosition = m_vOriginalPosition;
		ChangeState(CloudState.PEACE);

		m_bActive = false;

		// Needed because ChangeState does nothing when the cloud is already PEACE.
		if(m_iSFXID != -1)
		{
			SFXManager.Stop(SFXEnum.RAIN, m_iSFXID);
			m_iSFXID = -1;
		}
	}

	protected override void GodModeStarted()
	{
		m_oCloudGodSFX.gameObject.SetActive(true);
		m_oCloudGodSFX.Play();

		UpdateColor();

		m_bGodMode = true;
	}

	protected override void GodModeFinished()
	{
		m_oCloudGodSFX.Stop();
		m_oCloudGodSFX.gameObject.SetActive(false);
		m_oRenderer.material.SetColor(m_sGodColor, m_cOriginalColor);

		m_bGodMode = false;
	}

	protected override void Update()
	{
		if (m_bActive)
		{
			if (m_bSelected)
			{
				// While held, a drag that leaves the group bounds is undone by snapping back to
				// the last in-bounds position.
				if (!m_oGroupCollider.bounds.Contains(m_oMyTransform.position))
				{
					m_oMyTransform.position = m_vLastGoodPosition;
				}
				else
				{
					m_vLastGoodPosition = m_oMyTransform.position;
				}
			}
			else
			{
				MoveBack();
			}

			UpdateState();

			if (m_bGodMode)
			{
				UpdateGraphics();
			}

			UpdateRain();
		}
	}

	public Vector3 UpdatePosition(Vector3 vNewPos)
	{
		Bounds oBounds = m_oGroupCollider.bounds;
		// Out-of-bounds requests are refused and the last good position is returned, so the caller
		// learns where the cloud really is.
		if (!oBounds.Contains(vNewPos))
		{
			m_oMyTransform.position = m_vLastGoodPosition;
		}
		else
		{
			m_vLastGoodPosition = m_oMyTransform.position = vNewPos;
		}

		return m_vLastGoodPosition;
	}

	public void CreateAdjs(Cloud[] aoClouds)
	{
		// Store adjacents
		m_aoAdjs = new Adj[aoClouds.Length - 1];
		int j = 0;
		for (int i = 0; i < aoClouds.Length; i++)
		{
			if (aoClouds[i] != this)
			{
				m_aoAdjs[j] = new Adj();
				m_aoAdjs[j].oCloud = aoClouds[i];
				m_aoAdjs[j].fOriginalDistance = Vector3.Distance(m_oMyTransform.position, aoClouds[i].transform.position);
				m_aoAdjs[j].fDistance = m_aoAdjs[j].fOriginalDistance;
				++j;
			}
		}
	}

	public void Selected()
	{
		// Selection is ignored while the sun can rotate; the SunCanRotate event also releases a
		// cloud already held.
		if (m_oSun == null || !m_oSun.SunCanRotate)
		{
			m_bSelected = true;
			m_bActive = true;
			m_bMovingBack = false;
			m_fBackSpeed = 0f;
		}
	}

	public void Deselect()
	{
		m_bSelected = false;

		// Released outside the bounds, the cloud heads back to its last good spot at once, with
		// delay 0. Inside, it waits CloudResetPositionDelay and then returns to the start
		// position.
		if (!m_oGroupCollider.bounds.Contains(m_oMyTransform.position))
		{
			m_fBackDelayRemaining = 0f;
			m_vMoveBackPosition = m_vLastGoodPosition;
		}
		else
		{
			m_fBackDelayRemaining = m_oRainPower.CloudResetPositionDelay;
			m_vMoveBackPosition = m_vOriginalPosition;
		}
	}

	public bool Active
	{
		// The getter ignores m_bActive. It reports true while the cloud is away from home or a
		// colour blend is still running, and CloudGroup uses it to turn every cloud on or off
		// through the setter.
		get { return m_vOriginalPosition != m_oMyTransform.position || m_fEffectLerpRemaining > 0f; }
		set { m_bActive = value; }
	}

	////////////////////////////////////////////////////////
	//								PRIVATE AREA


	private void MoveBack()
	{
		if( m_vMoveBackPosition != transform.position )
		{
			if( m_fBackDelayRemaining > 0f )
			{
				m_fBackDelayRemaining -= Time.deltaTime;
			}
			else
			{
				m_bMovingBack = true;

				Vector3 vDir = ( m_vMoveBackPosition - transform.position );
				float fDistanceToBack = vDir.magnitude;

				// Speed is set once per return so the trip takes m_fBackTime; e.g. 3 units with a
				// back time of 1 gives 3 units per second.
				if( m_fBackSpeed == 0f )
					m_fBackSpeed = fDistanceToBack / m_fBackTime;

				float fDistPerStep = m_fBackSpeed * Time.deltaTime;
				if( fDistPerStep >= fDistanceToBack )
				{
					transform.position = m_vMoveBackPosition;
					m_bMovingBack = false;

					// A zero delay marks the out-of-bounds case from Deselect. After reaching the
					// last good spot, a second leg to the start position follows once the normal
					// delay has passed.
					if( m_fBackDelayRemaining == 0f)
					{
						m_fBackDelayRemaining = m_oRainPower.CloudResetPositionDelay;
						m_vMoveBackPosition = m_vOriginalPosition;
					}
				}
				else
				{
					transform.position += vDir.normalized * fDistPerStep;
				}
			}
		}
	}

	private void ChangeState(CloudState eState)
	{
		if( eState != m_eState )
		{
			m_ePreviousState = m_eState;
			m_eState = eState;

			// Starting the blend timer here lets UpdateGraphics fade from the previous state's
			// colour to the new one.
			m_fEffectLerpRemaining = m_fEffectLerpTime;

			UpdateFX();
		}
	}

	private void UpdateState()
	{
		UpdateAdjs();

		// The count starts at 1 for this cloud. A cloud moving back counts only itself, and
		// neighbours that are moving back are skipped, so returning clouds calm down.
		int iAdj = 1;

		if (!m_bMovingBack)					// Not moving back
		{
			for (int i = 0; i < m_aoAdjs.Length; i++)
			{
				if (m_aoAdjs[i].fDistance <= m_oRainPower.DistanceEffect && !m_bMovingBack && !m_aoAdjs[i].oCloud.MoovingBack)
				{
					++iAdj;
				}
			}
		}

		CloudState eState; 

		// Thresholds are tested from highest to lowest; e.g. a count of 3 with storm at 3 and
		// thunderstorm at 4 gives STORM.
		if (iAdj >= m_oRainPower.NumCloudForThunderStorm)
		{
			eState = CloudState.THUNDERSTORM;
		}
		else if (iAdj >= m_oRainPower.NumCloudForStorm)
		{
			eState = CloudState.STORM;
		}
		else if (iAdj >= m_oRainPower.NumCloudForRain)
		{
			eState = CloudState.RAIN;
		}
		else
		{
			eState = CloudState.PEACE;
		}

		ChangeState(eState);
	}

	private void UpdateGraphics()
	{
		if (m_fEffectLerpRemaining > 0f)
		{
			m_fEffectLerpRemaining -= Time.deltaTime;

			UpdateColor();
		}
	}

	private void UpdateRain()
	{
		if (m_eState != CloudState.PEACE)
		{
			// Rays start at the collider's left edge and are spaced width/4 apart; e.g. width 8
			// gives x offsets 0, 2, 4, 6 and 8.
			float fPointWay = m_oMyCollider.bounds.size.x / (mk_iRainCollisionIterations - 1f);
			Vector3 vPosition = m_oMyTransform.position;
			vPosition.x = m_oMyCollider.bounds.center.x - m_oMyCollider.bounds.extents.x;
			// The ray direction is a third of the way from gravity's direction toward straight
			// down.
			Vector3 vDirection = Vector3.Lerp(Physics.gravity.normalized, Vector3.down, mk_fGravityRayAttenuation);
			for (int i = 0; i < mk_iRainCollisionIterations; ++i)
			{
				GameObject oCollisionObject = GetNearestObject(vPosition, vDirection);

				if (oCollisionObject != null)
				{
					WaterSimplyRainCollision oWaterRain = oCollisionObject.GetComponent<WaterSimplyRainCollision>();
					if (oWaterRain != null)
					{
						oWaterRain.CloudRainCollision(m_eState);
					}
				}

				vPosition.x += fPointWay;
			}
		}
	}

	private GameObject GetNearestObject(Vector3 vStartingPoint, Vector3 vDirection)
	{
		RaycastHit[] aoRaycastHit;
		aoRaycastHit = Physics.RaycastAll(vStartingPoint, vDirection, mk_fRayDistance, m_oRainCollisionLayer);
		
		float fNerestDistance = float.MinValue;
		GameObject oNerestObject = null;
		// We have at least one element, use it
		if (aoRaycastHit.Length > 0)
		{
			fNerestDistance = float.MaxValue;
			oNerestObject = null;
			
			// Use all of them to find the nearest
			for (int i = 0; i < aoRaycastHit.Length; ++i)
			{
				// Check distance and that is not FLOATABLE
				if (fNerestDistance > aoRaycastHit[i].distance)
				{
					GFTerrain oGFTerrain = aoRaycastHit[i].collider.gameObject.GetComponent<GFTerrain>();
					// FLOATABLE terrain is skipped so rain passes through it to the nearest solid
					// hit below.
					if (oGFTerrain == null || oGFTerrain.m_eType != GFTerrain.eTerrainType.FLOATABLE)
					{
						fNerestDistance = aoRaycastHit[i].distance;
						oNerestObject = aoRaycastHit[i].collider.gameObject;
					}
				}
			}
		}

		if (m_bDebug)
		{
			Debug.DrawRay(vStartingPoint, vDirection * fNerestDistance, Color.magenta);
		}

		return oNerestObject;
	}

	private void UpdateColor()
	{
		// The blend factor rises from 0 to 1 as the timer runs down; e.g. a time of 0.5 with 0.2
		// left gives 0.6 toward the new colour.
		Color cCloudColor = Color.Lerp(GetGodGraphicColor(m_ePreviousState), GetGodGraphicColor(m_eState), 1f - (m_fEffectLerpRemaining / m_fEffectLerpTime));
		m_oRenderer.material.SetColor(m_sGodColor, cCloudColor);
	}

	private Color GetGodGraphicColor()
	{
		return GetGodGraphicColor(m_eState);
	}

	private Color GetGodGraphicColor(CloudState eState)
	{
		Color cOutColor;
		cOutColor = new Color();

		switch (eState)
		{
			case CloudState.PEACE:
				cOutColor = m_oRainPower.GodColorStatePeace;
				break;

			case CloudState.RAIN:
				cOutColor = m_oRainPower.GodColorStateRain;
				break;

			case CloudState.STORM:
				cOutColor = m_oRainPower.GodColorStateStorm;
				break;

			case CloudState.THUNDERSTORM:
				cOutColor = m_oRainPower.GodColorStateThunderStorm;
				break;
				
			default:
				Debug.LogError("Cloud - Impossible State");
				break;
		}

		return cOutColor;
	}

	private void UpdateFX()
	{
		switch (m_ePreviousState)
		{
			case CloudState.RAIN:
				// The previous state's group audio is always released before the new one is
				// claimed, one stop for each play.
				m_oCloudGroup.StopRainAudio();
				break;
				
			case CloudState.STORM:
				m_oCloudGroup.StopStormAudio();
				break;

			case CloudState.THUNDERSTORM:
				m_oCloudGroup.StopTSAudio();
				break;
				
			default:
				break;
		}

		switch (m_eState)
		{
			case CloudState.PEACE:
				if(m_iSFXID != -1)
				{
					SFXManager.Stop(SFXEnum.RAIN, m_iSFXID);
					m_iSFXID = -1;
				}
				break;

			case CloudState.RAIN:
				m_oCloudGroup.PlayRainAudio();
				if(m_iSFXID == -1)
				{
					m_iSFXID = SFXManager.Play(SFXEnum.RAIN, m_oMyTransform, true);
				}
				break;

			case CloudState.STORM:
				m_oCloudGroup.PlayStormAudio();
				if(m_iSFXID == -1)
				{
					m_iSFXID = SFXManager.Play(SFXEnum.RAIN, m_oMyTransform, true);
				}
				break;

			case CloudState.THUNDERSTORM:
				m_oCloudGroup.PlayTSAudio();
				if(m_iSFXID == -1)
				{
					m_iSFXID = SFXManager.Play(SFXEnum.RAIN, m_oMyTransform, true);
				}
				break;
				
			default:
				Debug.LogError("Cloud - Impossible State");
				break;
		}
	}

	private void UpdateAdjs()
	{
		for (int i = 0; i < m_aoAdjs.Length; i++)
		{
			m_aoAdjs[i].fDistance = Vector3.Distance(m_oMyTransform.position, m_aoAdjs[i].oCloud.transform.position);
		}
	}

	/// <summary>
	/// Releases a held cloud when the sun becomes able to rotate.
	/// </summary>
	void SunCanRotate()
	{
		if (m_bSelected)
		{
			Deselect();
		}
	}

	public bool MoovingBack{ get{ return m_bMovingBack; } }
}
