/*
 * Runs a sun-powered puzzle in two stages. In the first stage, each listed column object must
 * enter the trigger collider; when the last one does, the background rigidbodies are released with
 * their forces and torques. After that, keeping the sun on this object for
 * m_fTimeBeforeStartSequence seconds starts a chain of Timer callbacks. The chain aims a stretched
 * ray graphic at each platform in turn and shows that platform, then SequenceFinished rearms the
 * charge. HitBySun sets m_bHit while lit, and Update asks the SunRay each frame whether the hit
 * still holds. A respawn hides the ray and platforms and discards both timers.
 */
using UnityEngine;

public class BigMouthPuzzle : SunReactiveElement {
	private const string mk_sWallBreakSound = "sfx_objects_mouth_backWall";
	private const string mk_sChargeSound = "sfx_objects_mouth_charge";
	private const string mk_sRaySound = "sfx_objects_mouth_rays";

	[SerializeField]
	private AppearingPlatform[] m_aoPlatforms = null;

	[SerializeField]
	private float m_fTimeBeforeStartSequence = 1f;

	[SerializeField]
	private float m_fRayShowDuration = 1f;

	/// <summary>
	/// Delay before each platform, indexed like m_aoPlatforms. Index 0 is read when the sequence
	/// starts. An entry past the last platform is the wait before SequenceFinished; without one
	/// that wait is zero. All entries are summed into TotalPlatformsDelay.
	/// </summary>
	[SerializeField]
	private float[] m_afPlatformsDelay = null;

	[SerializeField]
	private GameObject[] m_aoColumnForTriggerDestruction = null;
	
	[SerializeField]
	private Rigidbody[] m_aoBackgroundObjectToDestroy = null;

	/// <summary>
	/// Read with the same index as m_aoBackgroundObjectToDestroy, as is the torque array below, so
	/// both need at least as many entries.
	/// </summary>
	[SerializeField]
	private Vector3[] m_avInitialForceToApply = null;

	[SerializeField]
	private Vector3[] m_avInitialTorqueToApply = null;

	[SerializeField]
	private LayerMask m_lmColumnLayer;

	[SerializeField]
	private SunRay m_oSunRay = null;

	[SerializeField]
	private Transform m_oRayGraphic = null;

	[SerializeField]
	private ParticleSystem m_oEndRayParticle = null;

	/// <summary>
	/// Repeats of the ray texture over its length: mainTextureScale.y is this value divided by the
	/// ray length, so 1 over a 4-unit ray gives 0.25.
	/// </summary>
	[SerializeField]
	private float m_fUVStretchOnY = 1f;

	[SerializeField]
	private float m_fUVSpeedOnY = 1f;

	[SerializeField]
	private float m_fRayWidth = 1f;

	[SerializeField]
	private Collider m_oTriggerCollider = null;

	[SerializeField]
	private BasedOnSpawnPoint m_oBasedOnSpawnPoint = null;

	/// <summary>
	/// The end particle sits this far back from the platform, toward the ray's origin.
	/// </summary>
	private const float mk_fFinalRayOffsetDistance = 0.5f;
	/// <summary>
	/// One flag per entry of m_aoColumnForTriggerDestruction, at the same index.
	/// </summary>
	private bool[] m_abColumnPiecesFallen = null;
	private TriggeredByLayerNoStay m_oTriggeredByColumn = null;
	private Timer m_oTimer = null;
	private Timer m_oRayShowTimer = null;
	private int m_iNextPlatform = 0;
	private float m_fTotalPlatformsDelay = 0f;
	private int m_iAnimTriggerHash = Animator.StringToHash("Animate");
	private int m_iResetTriggerHash = Animator.StringToHash("Reset");
	private int m_iGoToGodTriggerHash = Animator.StringToHash("GoToGod");
	private int m_iGoToHumanTriggerHash = Animator.StringToHash("GoToHuman");
	private Animator m_oAnimator = null;
	private Renderer m_oGraphicRayRenderer = null;
	/// <summary>
	/// Seconds the sun has been held, added up in HitBySun and cleared when the sun is lost or the
	/// sequence finishes.
	/// </summary>
	private float m_fSelectionTimeElpsed = 0f;
	private bool m_bHit = false;
	private bool m_bSequenceStarted = false;
	private bool m_AnimationStarted = false;
	private bool m_bPiecesFallen = false;
	private AudioFade m_oChargeAudioFade = null;
	private AudioFade m_oRayAudioFade = null;

	protected override void Awake() {
		base.Awake();

        // The trigger listener goes on the collider's own object, not on this one, and reports
        // only objects in m_lmColumnLayer.
        m_oTriggeredByColumn = m_oTriggerCollider.gameObject.AddComponent<TriggeredByLayerNoStay>();
        m_oTriggeredByColumn.SetLayer(m_lmColumnLayer);

		m_abColumnPiecesFallen = new bool[m_aoColumnForTriggerDestruction.Length];
		for(int i = 0 ; i < m_abColumnPiecesFallen.Length ; i++) {
			m_abColumnPiecesFallen[i] = false;
		}

		m_oTimer = gameObject.AddComponent<Timer>();
		m_oRayShowTimer = gameObject.AddComponent<Timer>();
		m_oAnimator = gameObject.GetComponent<Animator>();
		
		// Sums every delay, including any trailing entry after the last platform.
		for(int i = 0 ; i < m_afPlatformsDelay.Length ; i++) {
			m_fTotalPlatformsDelay += m_afPlatformsDelay[i];
		}

		m_oGraphicRayRenderer = m_oRayGraphic.GetComponent<Renderer>();
		m_oRayGraphic.gameObject.SetActive(false);

		m_oChargeAudioFade = gameObject.AddComponent<AudioFade>();
		m_oRayAudioFade = gameObject.AddComponent<AudioFade>();
		
		// If the spawn point was already reached, the wall counts as broken and the trigger is
		// disabled, so charging works straight away.
		if(m_oBasedOnSpawnPoint != null && m_oBasedOnSpawnPoint.IsSpawnPointFired) {
			m_bPiecesFallen = true;
			m_bHit = false;
			m_oTriggerCollider.enabled = false;
		}
	}

	protected override void OnEnable() {
		RespawnManager.OnRespawn += RestoreLastSpawnPointState;
        MaskManager.OnGodModeStarted += GodModeStarted;
        MaskManager.OnGodModeFinished += GodModeFinished;

        m_oTriggeredByColumn.OnTriggerLayerEnter += TriggerRockEnter;
	}

	protected override void OnDisable() {
		RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
		MaskManager.OnGodModeStarted -= GodModeStarted;
		MaskManager.OnGodModeFinished -= GodModeFinished;

        m_oTriggeredByColumn.OnTriggerLayerEnter -= TriggerRockEnter;
	}

	protected override void Update() {
		base.Update();

		// While charging, the hit is re-checked every frame. Losing the sun sets the elapsed time
		// back to zero, so the full duration must be held again. If the charge animation had
		// begun, it is reset and its sound fades out.
		if(m_bHit && !m_bSequenceStarted) {
			m_bHit = m_oSunRay.IsObjectHitBySun(gameObject);
			
			if(!m_bHit) {
				m_fSelectionTimeElpsed = 0f;
				
				if(m_AnimationStarted) {
					m_AnimationStarted = false;
					m_oAnimator.SetTrigger(m_iResetTriggerHash);
					m_oChargeAudioFade.FadeOutAndStop();
				}
			}
		} else if(m_bSequenceStarted && m_oRayGraphic.gameObject.activeInHierarchy) {
			UpdateUVYPan();
		}
	}
	
	protected override void GodModeStarted() {
		base.GodModeStarted();

		m_oAnimator.SetTrigger(m_iGoToGodTriggerHash);
	}
	
	protected override void GodModeFinished() {
		base.GodModeFinished();

		m_oAnimator.SetTrigger(m_iGoToHumanTriggerHash);
	}

	private void UpdateUVYPan() {
		Vector2 vUV = m_oGraphicRayRenderer.material.mainTextureOffset;
		// The offset grows at m_fUVSpeedOnY per second, for example 2 × 0.5 s = 1 unit.
		vUV.y += m_fUVSpeedOnY * Time.deltaTime;
		m_oGraphicRayRenderer.material.mainTextureOffset = vUV;
	}

	public override void HitBySun(Vector3 vHitPoint) {
		// Charging counts only once the wall is broken and no sequence is running. The animation
		// and charge sound start on the first lit frame.
		if(m_bPiecesFallen && !m_bSequenceStarted && m_fSelectionTimeElpsed < m_fTimeBeforeStartSequence) {
			if(!m_AnimationStarted) {
				m_oAnimator.SetTrigger(m_iAnimTriggerHash);
				m_oChargeAudioFade.PlayAndFadeIn(mk_sChargeSound, m_oRayGraphic.transform.position);
				m_AnimationStarted = true;
			}
		
			// Time is added per lit frame, so a 1-second threshold at 60 fps takes about 60 calls.
			m_fSelectionTimeElpsed += Time.deltaTime;

			if(m_fSelectionTimeElpsed >= m_fTimeBeforeStartSequence) {
				m_iNextPlatform = 0;
				m_oTimer.Start(m_afPlatformsDelay[m_iNextPlatform], ShowNextPlatform);
				m_bSequenceStarted = true;
			}
		}
		
		// Set even when the guard above fails, so Update keeps re-checking the sun.
		m_bHit = true;
	}

	private void ShowNextPlatform() {
		m_oRayGraphic.gameObject.SetActive(true);
		// The target takes the ray's own z, so the direction and distance are measured in the
		// ray's plane.
		Vector3 vPosition = m_aoPlatforms[m_iNextPlatform].transform.position;
		vPosition.z = m_oRayGraphic.transform.position.z;
		Vector3 vDirection = vPosition - m_oRayGraphic.transform.position;
		float fDistance = vDirection.magnitude;
		vDirection.Normalize();

		float fAngle = VectorUtils.Angle(vDirection, Vector3.back, Vector3.down);
		m_oRayGraphic.eulerAngles = new Vector3(0f, 0f, fAngle);

		// The Y scale is the distance to the platform; the X scale is the configured width.
		m_oRayGraphic.localScale = new Vector3(
			m_fRayWidth,
			fDistance,
			1f
			);
		
		m_oEndRayParticle.gameObject.SetActive(true);
		m_oEndRayParticle.Play();
		m_oEndRayParticle.transform.position = vPosition - vDirection * mk_fFinalRayOffsetDistance;

		m_oGraphicRayRenderer.material.mainTextureScale = new Vector2(
			1f,
			m_fUVStretchOnY / fDistance
			);

		m_oRayShowTimer.Start(m_fRayShowDuration, HideRay);

		m_aoPlatforms[m_iNextPlatform].Show();
		m_iNextPlatform++;
		
		// Each call schedules the next one. With delays [0.5, 1, 1, 2] and three platforms, the
		// platforms appear at 0.5, 1.5 and 2.5 s and SequenceFinished runs at 4.5 s. With only
		// three delays, it runs right after the last platform.
		if(m_iNextPlatform < m_aoPlatforms.Length) {
			m_oTimer.Start(m_afPlatformsDelay[m_iNextPlatform], ShowNextPlatform);
		} else {
			m_oTimer.Start(m_iNextPlatform < m_afPlatformsDelay.Length ? m_afPlatformsDelay[m_iNextPlatform] : 0f, SequenceFinished);
		}
		
		m_oRayAudioFade.PlayAndFadeIn(mk_sRaySound, m_oRayGraphic.transform.position);
	}

	private void HideRay() {
		m_oRayGraphic.gameObject.SetActive(false);
		m_oRayAudioFade.FadeOutAndStop();
		m_oEndRayParticle.Stop();
		m_oEndRayParticle.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the charge state so the sun can start a new sequence. Shown platforms stay shown and
	/// m_bHit is left as is.
	/// </summary>
	private void SequenceFinished() {
		m_bSequenceStarted = false;
		m_AnimationStarted = false;
		m_fSelectionTimeElpsed = 0f;
		m_oAnimator.SetTrigger(m_iResetTriggerHash);
	}
	
	/// <summary>
	/// A column entering more than once still sets only its own flag, and an object not in the list
	/// changes nothing. The wall breaks only when every flag is set.
	/// </summary>
	private void TriggerRockEnter(GameObject oColumn) {
		if(m_bPiecesFallen) {
			return;
		}

		for(int i = 0 ; i < m_aoColumnForTriggerDestruction.Length ; i++) {
			if(oColumn == m_aoColumnForTriggerDestruction[i]) {
				m_abColumnPiecesFallen[i] = true;
			}
		}

		int iCount = 0;
		for(int i = 0 ; i < m_abColumnPiecesFallen.Length ; i++) {
			if(m_abColumnPiecesFallen[i]) {
				iCount++;
			}
		}

		if(iCount == m_abColumnPiecesFallen.Length) {
			m_bPiecesFallen = true;
			m_bHit = false;

			// Each body becomes dynamic and gets one AddForce and one relative torque, using the
			// default ForceMode.Force.
			for(int i = 0 ; i < m_aoBackgroundObjectToDestroy.Length ; i++) {
				m_aoBackgroundObjectToDestroy[i].isKinematic = false;
				m_aoBackgroundObjectToDestroy[i].AddForce(m_avInitialForceToApply[i]);
				m_aoBackgroundObjectToDestroy[i].AddRelativeTorque(m_avInitialTorqueToApply[i]);
			}

			AudioManager.Play3DSound(mk_sWallBreakSound);
			// Disabling the trigger stops further column reports.
			m_oTriggerCollider.enabled = false;
		}
	}

	/// <summary>
	/// Column flags and m_bPiecesFallen are not touched, so the wall stays broken after a respawn.
	/// Only the sequence, ray, platforms and timers go back to their idle state.
	/// </summary>
	protected override void RestoreLastSpawnPointState() {
		base.RestoreLastSpawnPointState();

		if(m_AnimationStarted) {
			m_oAnimator.SetTrigger(m_iResetTriggerHash);
		}
		
		m_bSequenceStarted = false;
		m_AnimationStarted = false;
		m_bHit = false;
		m_fSelectionTimeElpsed = 0f;

		HideRay();

		for(int i = 0 ; i < m_aoPlatforms.Length ; i++) {
			m_aoPlatforms[i].HideNow();
		}

		m_oTimer.Discard();
		m_oRayShowTimer.Discard();
		m_iNextPlatform = 0;
	}

	/// <summary>
	/// The sum of m_afPlatformsDelay, which FX_TeethGem uses as its active time.
	/// </summary>
	public float TotalPlatformsDelay {
		get { return m_fTotalPlatformsDelay; }
	}
}
