/*
 * Controls a head that turns toward the player while they are in range and then lunges at them.
 * ActivateBouncing arms a countdown; each frame, Update turns the steering transform toward the
 * player with SmoothDamp. When the countdown passes zero, ShootHead fixes a direction and
 * ComputeShoot moves the head along it. CollidedWithObject ends the shot. A listed character
 * object kills the player and a listed killing object destroys the head. Anything else starts an
 * iTween that waits out the stun, then eases the head back to its start. Subclasses add behaviour
 * through the empty virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseBouncing : GameComponent
{
    #region exposed editor varables
    [SerializeField]
    [Header("Base Head links")]
    protected List<GameObject> m_aoKillingObject;
    [SerializeField]
    protected List<GameObject> m_aoCharDieObjects;
	
    [SerializeField]
    protected Collider m_oHeadDeadCollider;
	
    [SerializeField]
    protected GameObject m_oHeadPiecesContainer;
	
    [SerializeField]
    protected Transform m_oHead;
	
    [SerializeField]
    protected Transform m_oHeadStearing;


    [SerializeField]
    [Header("FX links")]
    protected SFXManager m_oSFXManager;
    [SerializeField]
    protected Transform m_trHeadPosAndScale;
    [SerializeField]
    private AnimationCurve m_cBackToPlaceXFluctuation;


    [SerializeField]
    [Header("Debug")]
    private bool m_bDebug;

    #endregion


    #region exposed editors variables with defaults
    [Header("Stearing tuning")]
    [SerializeField]
    protected Vector3 m_vDefaultLookAtPosition = Vector3.zero;
    [SerializeField]
    private Vector3 m_vStearingOffset = Vector3.zero;
    [SerializeField]
    protected float m_fStearingTime = 1f;
	

	[Header("Shoot and get back tuning")]
	[SerializeField]
	protected float m_fTimeBeforeShoot = 2f;
    [SerializeField]
    private float m_fShootSpeed = 1f;
	[SerializeField]
	protected float m_fStunTimeAfterMiss = 1f;
	[SerializeField]
	protected float m_fBackToPositionTime = 1f;
    #endregion

    /// <summary>
    /// The smoothed aim point. m_vLookAtVelocity below holds SmoothDamp's state and must persist
    /// between frames.
    /// </summary>
    protected Vector3 m_vCurrentLookAt = Vector3.zero;
    protected Vector3 m_vLookAtVelocity = Vector3.zero;
    protected Vector3 m_vPositionToLookAt = Vector3.zero;

    private Vector3 m_vShootDirection = Vector3.zero;
    /// <summary>
    /// The pose at impact, used as the start of the return interpolation.
    /// </summary>
    protected Vector3 m_vHitPosition = Vector3.zero;
    protected Quaternion m_qHitRotation = Quaternion.identity;


    protected Vector3 m_vStartPosition = Vector3.zero;
    private Quaternion m_qStartRotation = Quaternion.identity;

    /// <summary>
    /// Counts down only while the player is in the area and the head is idle. It is refilled only
    /// by ActivateBouncing, so after a miss the head shoots again on its first idle frame if the
    /// player is still there.
    /// </summary>
    protected float m_fTimeBeforeAttack = 0f;
    protected bool m_bTrampInArea = false;
    protected bool m_bShooting = false;
    protected bool m_bHitSomething = false;
    protected bool m_bDestroyed = false;

    /// <summary>
    /// A value of -1 means this head has no running effect of that kind.
    /// </summary>
    protected int m_iSFX_EarthCrackIndex = -1;
    protected int m_iSFX_HeadDebreesIndex = -1;



    protected override void Awake()
    {
        base.Awake();
        // The editor value is an offset; adding the steering position at Awake turns it into a
        // world point.
        m_vDefaultLookAtPosition += m_oHeadStearing.position;
		m_vPositionToLookAt = m_vDefaultLookAtPosition;
		m_vStartPosition = m_oHead.position;
        m_qStartRotation = m_oHeadStearing.rotation;

    }

    protected override void Update()
    {
        // Nothing moves after destruction, while the player is dead, or while paused.
        if (m_bDestroyed
        || TrampController.IsDead)
            return;
        if (Paused)
            return;

        if (m_bTrampInArea
			&& !m_bShooting
			&& !m_bHitSomething)
		{
			CheckWhileNotShooting();
		}
		else if (m_bShooting)
		{
			ComputeShoot();
		}

        // Runs every frame but turns the head only while it is idle.
        StearTramp();
    }


    protected override void Pause()
    {
        base.Pause();

        // Effects are looked up through SFXManager by the index saved when they were played.
        if (m_iSFX_HeadDebreesIndex != -1)
        {
            ParticleSystem oParticleToPause = SFXManager.GetSFX(SFXEnum.HEAD_DEBREES, m_iSFX_HeadDebreesIndex).GetComponent<ParticleSystem>();
            if(oParticleToPause.isPlaying)
                oParticleToPause.Pause(true);
        }

        if (m_iSFX_EarthCrackIndex != -1)
        {
            ParticleSystem oParticleToPause = SFXManager.GetSFX(SFXEnum.EARTH_CRACKS, m_iSFX_EarthCrackIndex).GetComponent<ParticleSystem>();
            if (oParticleToPause.isPlaying)
                oParticleToPause.Pause(true);
        }

        // Also freezes a running return tween.
        iTween.Pause(gameObject);
    }

    protected override void UnPause()
    {
        base.UnPause();

        if (m_iSFX_HeadDebreesIndex != -1)
        {
            ParticleSystem oParticleToPause = SFXManager.GetSFX(SFXEnum.HEAD_DEBREES, m_iSFX_HeadDebreesIndex).GetComponent<ParticleSystem>();
            if (oParticleToPause.isPaused)
                oParticleToPause.Play(true);
        }

        if (m_iSFX_EarthCrackIndex != -1)
        {
            ParticleSystem oParticleToPause = SFXManager.GetSFX(SFXEnum.EARTH_CRACKS, m_iSFX_EarthCrackIndex).GetComponent<ParticleSystem>();
            if (oParticleToPause.isPaused)
                oParticleToPause.Play(true);
        }
        iTween.Resume(gameObject);
    }

    protected virtual void CheckWhileNotShooting()
    {
       
        m_vPositionToLookAt = TrampTransform.position + m_vStearingOffset;
		m_fTimeBeforeAttack -= Time.deltaTime;
		// With m_fTimeBeforeShoot at 2, the shot fires on the first frame after 2 seconds in the
		// area.
		if(m_fTimeBeforeAttack < 0f)
			ShootHead();
		
    }


    protected virtual void ShootHead()
    {
        if(!m_bShooting)
        {
			// Aimed once at the player's position at that moment; the head does not track them
			// afterwards. Normalizing makes the speed units per second.
			m_vShootDirection = TrampTransform.position - m_oHead.position;
            m_vShootDirection.Normalize();
            m_bShooting = true;
        }
    }

    protected virtual void ComputeShoot()
    {
        // Travel has no limit; only CollidedWithObject ends it.
        m_oHead.position += m_vShootDirection * m_fShootSpeed * Time.deltaTime;
    }



    protected virtual void StearTramp()
    {
        if (!m_bShooting
			&& !m_bHitSomething)
        {

            m_vCurrentLookAt = Vector3.SmoothDamp(m_vCurrentLookAt, m_vPositionToLookAt, ref m_vLookAtVelocity, m_fStearingTime);

            m_oHeadStearing.LookAt(m_vCurrentLookAt);

        }
    }

    public virtual void CollidedWithObject(GameObject oOther)
    {
        if (m_bDestroyed)
            return;


        if (m_bShooting)
        {
            // The head collider turns solid for the stun and return, and becomes a trigger again
            // in HeadBackInPosition.
            if (m_oHeadDeadCollider != null)
            {
                m_oHeadDeadCollider.isTrigger = false;
            }

            
            m_bShooting = false;
           
            // Character objects are checked first. Killing the player leaves the head where it
            // stopped, with no return, until Reset.
            if (m_aoCharDieObjects.Contains(oOther)
                && TrampController.IsDead == false)
            {
                TrampController.Die(false);
            }
            else if (m_aoKillingObject.Contains(oOther))
            {
                // DestroyHead runs before the subclass hook, so m_bDestroyed is already true
                // there.
                DestroyHead();
                HitKillingObject();
            }
            else
            {
                m_vHitPosition = m_oHead.position;
                m_qHitRotation = m_oHeadStearing.rotation;
                m_bHitSomething = true;
                // Tweens 0 to 1 over m_fBackToPositionTime after an m_fStunTimeAfterMiss delay. It
                // feeds each eased ratio to UpdateHeadPositionBack, then calls HeadBackInPosition.
                iTween.ValueTo(gameObject, iTween.Hash(
                                                            "from", 0f,
                                                            "to", 1f,
                                                            "time", m_fBackToPositionTime,
                                                            "delay", m_fStunTimeAfterMiss,
                                                            "easetype", iTween.EaseType.easeInOutSine,
                                                            "onupdate", "UpdateHeadPositionBack",
                                                            "onupdatetarget", gameObject,
                                                            "oncomplete", "HeadBackInPosition",
                                                            "oncompletetarget", gameObject
                    )
                  );
                // The index is kept so Pause and UnPause can reach this effect.
                m_iSFX_EarthCrackIndex = m_oSFXManager.Play(SFXEnum.EARTH_CRACKS, m_trHeadPosAndScale.position, false);
                HitSomething();
            }
        }
    }
    protected virtual void HitKillingObject()
    {
       
    }
    protected virtual void HitSomething()
    {

    }

    private void UpdateHeadPositionBack (float fRatio)
    {
        // A ratio of 0 gives the hit pose and 1 the start pose. At 0.5, with the curve at 0.3, the
        // head sits at the midpoint shifted 0.3 along x; the curve's value at 1 is added to the
        // final position too.
        Vector3 vHeadToSet = Vector3.Lerp(m_vHitPosition, m_vStartPosition, fRatio);
        vHeadToSet.x += m_cBackToPlaceXFluctuation.Evaluate(fRatio);
        m_oHead.position = vHeadToSet;
        m_oHeadStearing.rotation = Quaternion.Lerp(m_qHitRotation, m_qStartRotation, fRatio);
    }

    protected virtual void HeadBackInPosition()
    {
		m_bHitSomething = false;
        m_vPositionToLookAt = m_vDefaultLookAtPosition;
        // The aim snaps to the default point instead of smoothing toward it.
        m_vCurrentLookAt = m_vPositionToLookAt;
        if (m_oHeadDeadCollider != null)
        {
            m_oHeadDeadCollider.isTrigger = true;
        }
    }

    protected virtual void DestroyHead()
    {
        m_bDestroyed = true;
        if(m_oHeadPiecesContainer != null)
            m_oHeadPiecesContainer.SetActive(false);
        if (m_oHeadDeadCollider != null)
            m_oHeadDeadCollider.enabled = false;
        // The debris effect starts only once per life of the head.
        if(m_iSFX_HeadDebreesIndex == -1)
            m_iSFX_HeadDebreesIndex = m_oSFXManager.Play(SFXEnum.HEAD_DEBREES, m_trHeadPosAndScale.position, false);
    }




    #region public Base function

    public virtual void ActivateBouncing()
    {
        m_fTimeBeforeAttack = m_fTimeBeforeShoot;
        m_bTrampInArea = true;
	}
	
	public virtual void DeactivateBouncing()
	{
        // Only resets the aim and the in-area flag; a shot already in flight continues.
        m_vPositionToLookAt = m_vDefaultLookAtPosition;
        m_bTrampInArea = false;
	}
	
	/// <summary>
	/// Restores pose, collider, pieces and aim, and stops tweens. The countdown is not refilled, so
	/// the player must re-enter to arm it.
	/// </summary>
	public virtual void Reset() {
        m_bShooting = false;
        m_bDestroyed = false;
        m_bHitSomething = false;
        m_bTrampInArea = false;
        m_iSFX_HeadDebreesIndex = -1;

        if (m_oHeadDeadCollider != null)
        {
            m_oHeadDeadCollider.enabled = true;
            m_oHeadDeadCollider.isTrigger = true;
        }

        if (m_oHead != null && m_oHeadStearing != null)
        {
            m_oHead.position = m_vStartPosition;
            m_oHeadStearing.rotation = m_qStartRotation;
        }
		
		if(m_oHeadPiecesContainer != null)
            m_oHeadPiecesContainer.SetActive(true);

        m_vCurrentLookAt = m_vPositionToLookAt = m_vDefaultLookAtPosition;
        iTween.Stop(gameObject);
    }
    public bool IsDestroyed
    {
        get { return m_bDestroyed; }
    }

    #endregion
}
