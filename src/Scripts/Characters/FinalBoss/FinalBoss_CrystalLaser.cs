/*
 * Runs one boss crystal through repeated laser attacks. It can glide to an anchor transform and
 * parent itself there. Once activated, Update counts down m_fTimeAttack: the crystal steers toward
 * the player, locks its aim, fires a raycast laser several times, steers back to a default look
 * point, then deactivates and raises OnFinishedShootSequence. Timer components schedule the end of
 * each shot and the steer back. A sun hit destroys the crystal, plays death effects and fades its
 * pieces through iTween. Reset puts everything back for a new fight.
 */
using UnityEngine;

public class FinalBoss_CrystalLaser : GameComponent
{
	public delegate void FinalBoss_CrystalLaserEvent( FinalBoss_CrystalLaser oThis );
	public event FinalBoss_CrystalLaserEvent OnDestroy;
	public event FinalBoss_CrystalLaserEvent OnFinishedShootSequence;

	public delegate void FinalBoss_CrystalLaserEvent_transformReturn( Transform tr );
	public event FinalBoss_CrystalLaserEvent_transformReturn OnMovedToPoint;

	[System.Serializable]
	private class CrystalLaserShootSequence
	{
		public float m_fTimeBeforeShoot = 3.0f;
		public float m_fSteeringTime = 1.0f;
		public float m_fTimeWaitBeforeLaserShoot = 1.0f;
		public float m_fTimeLaserShoot = 1.0f;
        public float m_fTimeBetweenLaserShoot = 2.0f;
        public float m_fTimeWaitBeforeSteerBack = 1.0f;
        public float m_fSteeringBackTime = 1.0f;
		public float m_fTimeAfterShoot = 3.0f;

		public int m_iLaserShootCount = 3;
	};

	/// <summary>
	/// Distance between the smoothed and target look points below which steering back counts as
	/// arrived and rotation freezes.
	/// </summary>
	private const float m_kfSteeringThreshold			= 0.05f;
    private const float m_fLaserShootMaxDistance        = 100.0f;
	/// <summary>
	/// Sentinel; m_v3NotSet built from it marks that no laser target has been captured for the
	/// current shot.
	/// </summary>
	private const float m_kfNotSet						= -999.0f;
	/// <summary>
	/// Pulls the ray's end effects back 0.1 units along the ray from the hit surface.
	/// </summary>
	private const float mk_fFinalRayOffsetDistance		= 0.1f;
    
	[Header("Move and Look tuning")]
	[SerializeField] protected Vector3	m_v3DefaultLookAtOffset			= Vector3.zero;
    [SerializeField] private float		m_fMoveToPointTime				= 2.0f;
	[SerializeField] private float		m_fUVStretchOnY					= 1.0f;
	[SerializeField] private float		m_fUVSpeedOnY					= 1.0f;

	[Header("General links")]
	[SerializeField] private Collider       m_oCrystalDeadCollider			= null;
	[SerializeField] private Renderer[]     m_aoCrystalRenderer				= null;
	[SerializeField] private Collider       m_oHitBySunCollider				= null;
	[SerializeField] private Collider       m_oTrampCollision				= null;
	[SerializeField] private Transform      m_oRayGraphic					= null;
	[SerializeField] private bool           m_bDebug						= false;

	[Header("Die settings")]
	[SerializeField] private string			m_sAnimation					= "FinalBoss_spikesDamage1";
	[SerializeField] private float          m_fFadeOutDelay					= 3.0f;
	[SerializeField] private float          m_fFadeOutTime					= 1.0f;

	[Header("FX")]
	[SerializeField] private ParticleSystem	m_psDeath						= null;
	[SerializeField] private ParticleSystem m_psGlowShot					= null;
	[SerializeField] private ParticleSystem m_oEndRayParticle				= null;
	[SerializeField] private ParticleSystem m_psGlowShield					= null;
	[SerializeField] private GameObject     m_oGlowShield					= null;

    [Header("Shoot")]
    [SerializeField] private LayerMask      m_lmLaserLayerMask              = 0;
    /// <summary>
    /// Each activation uses the entry at m_iIndex, and Deactivate advances the index, so successive
    /// attacks can be tuned differently.
    /// </summary>
    [SerializeField] private CrystalLaserShootSequence[]   m_aoCrystalLaserShootSequence = null;

    [Header("Reset")]
	[SerializeField] private Transform[]	m_aoHeadChildrenToReset			= null;

    [Header("Sound")]
    [SerializeField] private string m_sSound_sfx_boss_phase3_crystal_laser		= "sfx_boss_phase3_crystal_laser";
    [SerializeField] private string m_sSound_sfx_boss_phase3_crystal_break     = "sfx_boss_phase3_crystal_break";


    //Move and Look At
    private bool 		m_bStopUpdateLookAt         = true;
	private float		m_fActualSteeringTime		= 0.0f;
	private Vector3 	m_v3FromPos                 = Vector3.zero;
	private Vector3 	m_v3DefaultLookAtPosition;
	private Vector3 	m_v3NotSet					= Vector3.one * m_kfNotSet;
	protected Vector3 	m_v3CurrentLookAt;
	protected Vector3 	m_v3LookAtVelocity;
	protected Vector3 	m_v3PositionToLookAt;
	private bool 		m_bLookAtTramp				= false;
	private Vector3 	m_v3LaserTarget				= Vector3.zero;

	//Move to point
	private float 		m_fMoveToPointCurrentTime	= 0.0f;
	private Vector3 	m_v3InitLocalScale          = Vector3.zero;
	private Transform 	m_trToPos;
	private bool 		m_bMoveToPoint				= false;

	//Shoot
	private float 		m_fWaitLaserShootTime	    = 0.0f;
	private int 		m_iCurrentLaserShootCount	= 0;
	private Material[] 	m_aoCrystalPiecesMaterial	= null;
	private Timer 		m_oFadeTimer				= null;
	private Transform	m_trInitParent;
	/// <summary>
	/// Countdown whose meaning depends on the phase: time to the first shot, time between shots, or
	/// time after steering back before deactivating.
	/// </summary>
	protected float 	m_fTimeAttack				= 0.0f;
	private Animation 	m_oAnimation;
	private int         m_iIndex                    = 0;
	private bool 		m_bActive					= false;
	protected bool 		m_bShooting					= false;
	protected bool 		m_bDestroyed				= false;

	//Laser
	private Timer 		m_oAttackTimer;
	private Renderer 	m_oGraphicRayRenderer;


    protected override void Awake()
    {
        base.Awake();

        m_oAttackTimer = gameObject.AddComponent<Timer>();
        m_oFadeTimer = gameObject.AddComponent<Timer>();
        m_oAnimation = gameObject.GetComponent<Animation>();
        m_oGlowShield.gameObject.SetActive(false);
        m_trInitParent = transform.parent;
        m_v3InitLocalScale = transform.localScale;

        // Renderer.material gives each renderer its own material instance, so fading this crystal
        // does not change other objects sharing the material.
        m_aoCrystalPiecesMaterial = new Material[m_aoCrystalRenderer.Length];
        for (int i = 0; i < m_aoCrystalRenderer.Length; ++i)
            m_aoCrystalPiecesMaterial[i] = m_aoCrystalRenderer[i].material;

        m_oGraphicRayRenderer = m_oRayGraphic.GetComponent<Renderer>();
        m_oRayGraphic.gameObject.SetActive(false);
        // The sentinel makes ShootLaser capture a fresh target on the first shot.
        m_v3LaserTarget = m_v3NotSet;

        if (m_oHitBySunCollider != null)
            m_oHitBySunCollider.enabled = false;

        if (m_oCrystalDeadCollider != null)
            m_oCrystalDeadCollider.enabled = true;
    }

    //--------------------------------------------------------------------------
    protected override void Update()
    {
        if (Paused)
            return;

        // Runs before the active check, so the crystal can glide to its anchor while inactive or
        // destroyed.
        if (m_bMoveToPoint)
            MoveToPointAndParentTo();

        // While inactive, destroyed or while the player is dead, the crystal neither steers nor
        // fires.
        if (!m_bActive || m_bDestroyed || TrampController.IsDead)
            return;

        UpdatePositionLookAt();
        Stear();

        if (!m_bShooting)
            CheckWhileNotShooting();
        else
            CheckWhileShooting();

        if (m_oRayGraphic.gameObject.activeInHierarchy)
            UpdateUVYPan();
    }

    //--------------------------------------------------------------------------
    protected override void Pause()
	{
		base.Pause();

		if (m_oAttackTimer.IsRunning)
			m_oAttackTimer.Pause();
		
		if (m_oFadeTimer.IsRunning)
			m_oFadeTimer.Pause();
		
		if (m_psGlowShot.isPlaying)
			m_psGlowShot.Pause(true);
		
		if (m_oEndRayParticle.isPlaying)
			m_oEndRayParticle.Pause(true);
		
		// Pauses this object's tweens, such as the piece fade started by StartPiecesFadeOut.
		iTween.Pause(gameObject);
	}
	
	protected override void UnPause()
	{
		base.UnPause();

		if (m_oAttackTimer.IsPaused)
			m_oAttackTimer.UnPause();
		
		if (m_oFadeTimer.IsPaused)
			m_oFadeTimer.UnPause();

		if (m_psGlowShot.isPaused)
			m_psGlowShot.Play(true);
		
		if (m_oEndRayParticle.isPaused)
			m_oEndRayParticle.Play(true);
		
		iTween.Resume(gameObject);
	}

    //--------------------------------------------------------------------------
    private void MoveToPointAndParentTo()
	{
		m_fMoveToPointCurrentTime += Time.deltaTime;
		
		if (m_fMoveToPointCurrentTime < m_fMoveToPointTime) 
		{
			// Reads the target's current position each frame, so the crystal follows a moving
			// anchor. With a 2 s move time, 0.5 s in it is 25% of the way from its start.
			transform.position = Vector3.Lerp(m_v3FromPos, m_trToPos.position, m_fMoveToPointCurrentTime / m_fMoveToPointTime);
		}
		else
		{
			// After the time is up it becomes a child of the target at zero local offset, then
			// notifies listeners.
			transform.parent = m_trToPos;
			transform.localPosition = Vector3.zero;
			m_bMoveToPoint = false;

			if (OnMovedToPoint != null)
				OnMovedToPoint(m_trToPos);
		}
	}

    //--------------------------------------------------------------------------
    protected void CheckWhileNotShooting()
	{
		m_fTimeAttack -= Time.deltaTime;
		
		// After it runs out, ShootLaser is called every frame until it fires, because it first
		// waits out m_fWaitLaserShootTime.
		if (m_fTimeAttack < 0.0f) 
		{
			ShootLaser();
		}
		else if (m_bStopUpdateLookAt && m_fTimeAttack > 0.0f && m_fTimeAttack <= m_aoCrystalLaserShootSequence[m_iIndex].m_fSteeringTime) 
		{
			m_bLookAtTramp = true;
			m_bStopUpdateLookAt = false;
			m_v3CurrentLookAt = m_v3PositionToLookAt;
			SetStearing(m_aoCrystalLaserShootSequence[m_iIndex].m_fSteeringTime, TrampController.HeapPosition);
		}
    }
	
	private void CheckWhileShooting()
	{
		m_fTimeAttack -= Time.deltaTime;

		// Only matters while steering back: once close enough, rotation freezes.
		if (!m_bStopUpdateLookAt && Vector3.Distance(m_v3CurrentLookAt, m_v3PositionToLookAt) <= m_kfSteeringThreshold) 
		{
			m_bStopUpdateLookAt = true;
		}
        else if (!m_bLookAtTramp && m_fTimeAttack <= 0.0f)
        {
            Deactivate();

            if (OnFinishedShootSequence != null)
                OnFinishedShootSequence(this);
        }
    }

    //--------------------------------------------------------------------------
    public void PlaySFXGlowShield()
	{
		m_oGlowShield.gameObject.SetActive(true);
	}

	public void StartMoveToPointAndParentTo( Transform trToPos, Transform trStartParentTo )
	{
		// Parents to the start transform first and clears local rotation and scale, so the glide
		// begins from a known pose.
		transform.parent = trStartParentTo;
		transform.localEulerAngles = Vector3.zero;
		transform.localScale = m_v3InitLocalScale;

		m_bMoveToPoint = true;
		m_fMoveToPointCurrentTime = 0.0f;
		m_v3FromPos = transform.position;
		m_trToPos = trToPos;
	}

    //--------------------------------------------------------------------------
    private void FinishLaserShoot()
	{
		m_oRayGraphic.gameObject.SetActive(false);
		m_oEndRayParticle.Stop(true);
		m_oEndRayParticle.Clear();
		m_psGlowShot.Stop(true);
		m_psGlowShot.Clear();

		// With m_iLaserShootCount 3, shots happen at counts 0, 1 and 2; after the third, SteerBack
		// is scheduled instead of another shot.
		m_iCurrentLaserShootCount++;
		
		if (m_iCurrentLaserShootCount < m_aoCrystalLaserShootSequence[m_iIndex].m_iLaserShootCount)
			ResetLaserShoot();
		else
			m_oAttackTimer.Start(m_aoCrystalLaserShootSequence[m_iIndex].m_fTimeWaitBeforeSteerBack, SteerBack, true);
	}
	
	private void ResetLaserShoot()
	{
		// Clears the locked target and unfreezes rotation; m_bLookAtTramp stays true, so the
		// crystal tracks the player again until the next shot locks it.
		m_v3LaserTarget = m_v3NotSet;
		m_bStopUpdateLookAt = false;
		m_bShooting = false;
		m_fWaitLaserShootTime = m_aoCrystalLaserShootSequence[m_iIndex].m_fTimeWaitBeforeLaserShoot;
		// With defaults, 2 + 1 = 3 s pass before the next shot.
		m_fTimeAttack = m_aoCrystalLaserShootSequence[m_iIndex].m_fTimeBetweenLaserShoot + m_aoCrystalLaserShootSequence[m_iIndex].m_fSteeringTime;
	}
	
	protected void SteerBack()
	{
		m_bLookAtTramp = false;
		m_bStopUpdateLookAt = false;
		// Steering toward the default look point ends player tracking; CheckWhileShooting freezes
		// rotation once it arrives.
		SetStearing(m_aoCrystalLaserShootSequence[m_iIndex].m_fSteeringBackTime, m_v3DefaultLookAtPosition);
		// With defaults this gives 3 + 1 = 4 s before CheckWhileShooting may deactivate the
		// crystal.
		m_fTimeAttack = m_aoCrystalLaserShootSequence[m_iIndex].m_fTimeAfterShoot + m_aoCrystalLaserShootSequence[m_iIndex].m_fSteeringBackTime;
	}

	private void UpdatePositionLookAt()
	{
		// Recomputed every active frame because the crystal can move, for example while parented
		// to a moving anchor.
		m_v3DefaultLookAtPosition = m_v3DefaultLookAtOffset + transform.position;
		
		if (m_bLookAtTramp)
			m_v3PositionToLookAt = TrampController.HeapPosition;
		else
			m_v3PositionToLookAt = m_v3DefaultLookAtPosition;
	}
	
	protected void ShootLaser()
	{
		if (!m_bShooting)
		{
			// Freezing rotation and keeping the first captured target locks the aim where the
			// player was when the wait began, so the player can move out of the line before the
			// laser fires.
			m_bStopUpdateLookAt = true;
			m_fWaitLaserShootTime -= Time.deltaTime;
			
			if (m_v3LaserTarget == m_v3NotSet)
				m_v3LaserTarget = m_v3PositionToLookAt;
			
			if (m_fWaitLaserShootTime <= 0.0f)
			{
				m_oRayGraphic.gameObject.SetActive(true);
				m_oRayGraphic.transform.position = transform.position;
				
				Vector3 v3Direction = (m_v3LaserTarget - transform.position).normalized; 
				RaycastHit oHit;
				// The ray is tested against m_lmLaserLayerMask up to 100 units.
				bool bCast = Physics.Raycast(transform.position, v3Direction, out oHit, m_fLaserShootMaxDistance, m_lmLaserLayerMask);
				float fAngle = VectorUtils.Angle(v3Direction, Vector3.back, Vector3.down);
				
				m_oRayGraphic.eulerAngles = new Vector3(0.0f, 0.0f, fAngle);
				// Stretches the ray graphic along its local Y to the hit distance.
				m_oRayGraphic.localScale = new Vector3(1.0f, oHit.distance, 1.0f);
				
				m_oEndRayParticle.Play();
				m_psGlowShot.Play(true);
				
				Vector3 v3EndPoint = oHit.point - v3Direction * mk_fFinalRayOffsetDistance;
				
				m_oEndRayParticle.transform.position = v3EndPoint;
				m_psGlowShot.transform.position = v3EndPoint;
				// Texture tiling is divided by the ray length so the pattern keeps its size:
				// stretch 1 over 20 units gives a tiling of 0.05.
				m_oGraphicRayRenderer.material.mainTextureScale = new Vector2(1.0f, m_fUVStretchOnY / oHit.distance);
				m_bShooting = true;
				
				m_oAttackTimer.Start(m_aoCrystalLaserShootSequence[m_iIndex].m_fTimeLaserShoot, FinishLaserShoot, true);
				
				// The player dies only if the ray's first hit is the player's collider.
				if (bCast && oHit.collider == m_oTrampCollision)
					TrampController.Die();

                AudioManager.Play3DSound(m_sSound_sfx_boss_phase3_crystal_laser, this.transform);
            }
		}
	}

    //--------------------------------------------------------------------------
    protected void Stear()
	{
		if (!m_bStopUpdateLookAt)
		{
			// SetStearing zeroes the velocity, so each new steer starts from rest and takes about
			// m_fActualSteeringTime.
			m_v3CurrentLookAt = Vector3.SmoothDamp(m_v3CurrentLookAt, m_v3PositionToLookAt, ref m_v3LookAtVelocity, m_fActualSteeringTime);
			transform.LookAt(m_v3CurrentLookAt);
		}
	}
	
	private void SetStearing(float fSteeringTime, Vector3 v3PositionToLookAt)
	{
		m_v3LookAtVelocity = Vector3.zero;
		m_v3PositionToLookAt = v3PositionToLookAt;
		m_fActualSteeringTime = fSteeringTime;
	}
	
	private void UpdateUVYPan()
	{
		Vector2 v2UVPan = m_oGraphicRayRenderer.material.mainTextureOffset;
		// With speed 1 the offset grows by 1 per second, scrolling one texture repeat each second.
		v2UVPan.y = v2UVPan.y + m_fUVSpeedOnY * Time.deltaTime;
		m_oGraphicRayRenderer.material.mainTextureOffset = v2UVPan;
	}

    //--------------------------------------------------------------------------
    public void Activate()
	{
		// InternalReset clears OnMovedToPoint, so a listener added before Activate is dropped.
		InternalReset();

		m_bActive = true;
		// Only while active can sunlight hit the crystal; the dead collider is swapped out for
		// that time.
		m_oHitBySunCollider.enabled = true;
		m_oCrystalDeadCollider.enabled = false;

        m_fWaitLaserShootTime = m_aoCrystalLaserShootSequence[m_iIndex].m_fTimeWaitBeforeLaserShoot;
		m_fTimeAttack = m_aoCrystalLaserShootSequence[m_iIndex].m_fTimeBeforeShoot + m_aoCrystalLaserShootSequence[m_iIndex].m_fSteeringTime;
		m_oGlowShield.SetActive(false);
	}
	
	public void Deactivate()
	{
		m_bActive = false;
		m_oHitBySunCollider.enabled = false;
		m_oCrystalDeadCollider.enabled = true;

        ++m_iIndex;

        // Wraps to the first sequence: with two sequences the index goes 0, 1, 0.
        if (m_iIndex == m_aoCrystalLaserShootSequence.Length)
            m_iIndex = 0;

        m_oGlowShield.gameObject.SetActive(true);
	}
	
	public void DestroyCrystalLaser()
	{
        // Makes repeated sun hits do nothing after the first.
        if (m_bDestroyed) return;

		m_bDestroyed = true;

        if (m_oCrystalDeadCollider != null)
            m_oCrystalDeadCollider.enabled = false;

        m_bStopUpdateLookAt = true;
		// Dropping the pending timer callback stops a scheduled FinishLaserShoot or SteerBack from
		// running after destruction.
		m_oAttackTimer.Discard();

		if (OnDestroy != null)
			OnDestroy(this);

		ResetSFX();
		m_oRayGraphic.gameObject.SetActive(false);

		m_psDeath.transform.position = transform.position;
		m_psDeath.Play();
		m_oAnimation.CrossFade(m_sAnimation);

		if (m_oFadeTimer != null)
			m_oFadeTimer.Start(m_fFadeOutDelay, StartPiecesFadeOut);

		AudioManager.Play3DSound(m_sSound_sfx_boss_phase3_crystal_break, this.transform);
	}
	
	private void StartPiecesFadeOut()
	{
		// iTween calls UpdatePiecesFade and PiecesFadeOutFinished by name, so renaming those
		// methods breaks the fade.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, 
		                                       "to", 0.0f, 
		                                       "time", m_fFadeOutTime,
		                                       "easetype", iTween.EaseType.easeInOutSine,
                                               "onupdate", "UpdatePiecesFade",
		                                       "onupdatetarget", gameObject,
		                                       "oncomplete", "PiecesFadeOutFinished",
		                                       "oncompletetarget", gameObject));
	}
	
	 private void UpdatePiecesFade(float fFade)
	{
		// Every piece gets the first material's color with the new alpha, so all pieces share that
		// RGB.
		Color oColor = m_aoCrystalPiecesMaterial[0].color;
		oColor.a = fFade;
		
		for (int i = 0; i < m_aoCrystalPiecesMaterial.Length; ++i)
			m_aoCrystalPiecesMaterial[i].color = oColor;
	}
	
	private void PiecesFadeOutFinished()
	{
		// After the fade reaches zero alpha the renderers are turned off as well.
		for (int i = 0; i < m_aoCrystalRenderer.Length; ++i)
			m_aoCrystalRenderer[i].enabled = false;
	}

    //--------------------------------------------------------------------------
    private void InternalReset()
	{
		// Shared by Activate and Reset: returns shot count, aim flags and timers to their start
		// values and makes the pieces opaque and visible again.
		m_iCurrentLaserShootCount = 0;
		m_bLookAtTramp = false;
        m_bStopUpdateLookAt = true;
		m_v3LookAtVelocity = Vector3.zero;
		OnMovedToPoint = null;
		m_v3LaserTarget = m_v3NotSet;

		m_bActive = false;
		m_bShooting = false;
		
		if (m_oAttackTimer != null && m_oAttackTimer.IsRunning)
			m_oAttackTimer.Discard();

		if (m_oFadeTimer != null && m_oFadeTimer.IsRunning)
			m_oFadeTimer.Discard();
		
		if (m_aoCrystalPiecesMaterial != null && m_aoCrystalRenderer != null)
		{
			Color oColor = m_aoCrystalPiecesMaterial[0].color;
			oColor.a = 1.0f;
			
			for (int i = 0; i < m_aoCrystalPiecesMaterial.Length; ++i)
				m_aoCrystalPiecesMaterial[i].color = oColor;
			
			for (int i = 0; i < m_aoCrystalRenderer.Length; ++i)
				m_aoCrystalRenderer[i].enabled = true;
		}
	}
	
	public void Reset()
	{
		if (m_trInitParent != null)
			transform.parent = m_trInitParent;

		// Listeners from the previous fight are dropped, so callers must subscribe again after a
		// reset.
		OnFinishedShootSequence = null;
		OnDestroy = null;

		if (m_oRayGraphic != null)
			m_oRayGraphic.gameObject.SetActive(false);
		
		m_bDestroyed = false;

        if (m_oCrystalDeadCollider != null)
            m_oCrystalDeadCollider.enabled = true;

        if (m_oHitBySunCollider != null)
			m_oHitBySunCollider.enabled = false;
		
		if (m_aoCrystalPiecesMaterial != null && m_aoCrystalPiecesMaterial.Length > 0)
		{
			Color oColor = m_aoCrystalPiecesMaterial[0].color;
			oColor.a = 1.0f;
			
			// Indexing materials by the renderer count works because Awake made one material per
			// renderer.
			for (int i = 0; i < m_aoCrystalRenderer.Length; ++i)
				m_aoCrystalPiecesMaterial[i].color = oColor;
		}

		iTween.Stop(gameObject);

		if (m_aoHeadChildrenToReset != null)
		{
			for(int i = 0; i < m_aoHeadChildrenToReset.Length; ++i)
			{
				// Puts head parts moved by the break animation back to their rest pose.
				m_aoHeadChildrenToReset[i].localPosition = Vector3.zero;
				m_aoHeadChildrenToReset[i].localRotation = Quaternion.Euler(Vector3.zero);
			}
		}

		m_bMoveToPoint = false;
		// The next fight starts again from the first shoot sequence.
		m_iIndex = 0;
		ResetSFX();
		InternalReset();
	}

    //--------------------------------------------------------------------------
    private void ResetSFX()
	{
		m_psGlowShot.Stop(true);
		m_oEndRayParticle.Stop(true);
		m_psDeath.Stop();
		m_oGlowShield.gameObject.SetActive(false);
		m_psGlowShot.Clear();
		m_oEndRayParticle.Clear();
		m_psDeath.Clear();
	}
	
	public bool IsActive 											{ get { return m_bActive; } }
	public bool IsDestroyed											{ get { return m_bDestroyed; } }
    /// <summary>
    /// Returns only the first renderer of the crystal.
    /// </summary>
    public Renderer CrystalRenderer                                 { get { return m_aoCrystalRenderer[0]; } }
}
