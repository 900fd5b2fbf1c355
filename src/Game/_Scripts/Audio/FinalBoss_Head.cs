/*
 * Drives a boss head through a repeating attack cycle against the player object reached through
 * TrampController. PrepareToAttack glides the head to an attack point, and ActivateBouncing then
 * starts a countdown during which the head tracks the player horizontally. Near the end of the
 * countdown the head stops tracking and turns to look at the player, then ShootHead drops it with
 * the head-down clip. CollidedWithObject decides the outcome: the player dies, the head is
 * destroyed, or it hits ground and is timed back up by HeadBack and HeadBackInPosition. Shared
 * flags such as m_bShooting, m_bXAlign and m_bStopUpdateLookAt carry the phase between these
 * per-frame steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FinalBoss_Head : BaseBouncing
{
    /// <summary>
    /// Largest distance between the current and wanted look-at points at which the return steering
    /// after a hit counts as finished.
    /// </summary>
    private const float m_kfStearingThreshold = 0.05f;
    private const float m_kfWaitBeforeHeadDownXAlign = 1f;
    private const float m_kfWaitBeforeHeadUpXAlign = 3.1f;
    private const float m_kfHeadDownXAlign = 0.2f;
    private const float m_kfHeadUpXAlign = 1f;
    
    [Header("Head attack")]
    [SerializeField] private List<GameObject> m_aoRift;

    [Header("Animation")]
    [SerializeField] private AnimationClip m_oHeadDown;
    [SerializeField] private AnimationClip m_oHeadUp;
    [SerializeField] private AnimationClip m_oHeadFloat;

    [Header("General links")]
    [SerializeField] private Transform[] m_aoHeadChildrenToReset;
    [SerializeField] private FinalBoss m_oFinalBoss;
    [SerializeField] private float m_fMoveToAttackPointTime = 2f;
    [SerializeField] private float m_fYHeadStartPosition = 2f;

    private float m_fActualStearingTime;

    private bool m_bStopUpdateLookAt = true;

    /// <summary>
    /// Offset of the default look-at point from the steering transform; UpdatePositionLookAt adds
    /// it to that transform's position every frame.
    /// </summary>
    private Vector3 m_v3DefaultOffset;
    private Vector3 m_v3HeadStearingShootHeadPos;

    /// <summary>
    /// Goal and SmoothDamp velocity for XAlign; ActivateAndSetXAlign zeroes the velocity whenever a
    /// new goal is set.
    /// </summary>
    private Vector3 m_v3TargetXAlign = Vector3.zero;
    private Vector3 m_v3XAlignSpeed = Vector3.zero;

    private Vector3 m_v3FromPos = Vector3.zero;
    private Vector3 m_v3TrampXTargetAlign = Vector3.zero;

    private bool m_bLookAtTramp;

    [SerializeField] private float m_fTimeFollowTramp = 1f;

    [SerializeField] private float m_fTimeBeforeFirstShoot = 5f;
    [SerializeField] private float m_fTimeWaitBeforeShootHead = 1f;
    [SerializeField] private float m_fTimeWaitBeforeHeadBack = 1f;

    [SerializeField] protected float m_fStearingBackTime = 1f;

    private float m_fWaitBeforeXAlignCurrentTime;
    private float m_fXAlignTime;

    private bool m_bXAlign;

    private float m_fMoveToAttackPointCurrentTime;
    private bool m_bMoveToAttackPoint;
    private float m_fWaitShootHeadTime;

    private Transform m_trInitParent;

    public delegate void FinalBoss_HeadEvent();
    public event FinalBoss_HeadEvent OnDestroy;
    public event FinalBoss_HeadEvent OnReadyToAttack;

    private bool m_bActive;
    private bool m_bStart;

    private Timer m_oAttackTimer;

    [Header("Sound")]
    [SerializeField] private string m_sSound_sfx_boss_phase2_look = "sfx_boss_phase2_look";
    [SerializeField] private string m_sSound_sfx_boss_phase2_attack = "sfx_boss_phase2_attack";
    [SerializeField] private string m_sSound_sfx_boss_phase2_hit_ground = "sfx_boss_phase2_hit_ground";
    [SerializeField] private string m_sSound_sfx_boss_phase2_break = "sfx_boss_phase2_break";
    [SerializeField] private string m_sSound_sfx_boss_phase2_scratch_ground = "sfx_boss_phase2_scratch_ground";

    protected Animation[] m_aoAnimation;

    protected override void Awake()
    {
        // The default look-at value is captured before base.Awake runs, and is kept as an offset
        // rather than a world point.
        m_v3DefaultOffset = m_vDefaultLookAtPosition;
        base.Awake();
        m_oAttackTimer = gameObject.AddComponent<Timer>();
        m_aoAnimation = this.gameObject.GetComponentsInChildren<Animation>();
        m_trInitParent = this.transform.parent;
    }


    protected override void Update()
    {
        // Everything, including the glide to the attack point, freezes while paused, destroyed or
        // after the player has died.
        if (m_bDestroyed || TrampController.IsDead || Paused)
        {
            return;
        }

        if (m_bMoveToAttackPoint)
        {
            m_fMoveToAttackPointCurrentTime += Time.deltaTime;
            if (m_fMoveToAttackPointCurrentTime < m_fMoveToAttackPointTime)
            {
                // With m_fMoveToAttackPointTime at 2, after 0.5 seconds the head sits a quarter of
                // the way from m_v3FromPos to m_vStartPosition.
                m_oHead.position = Vector3.Lerp(m_v3FromPos, m_vStartPosition, m_fMoveToAttackPointCurrentTime / m_fMoveToAttackPointTime);
            }
            else
            {
                m_oHead.position = m_vStartPosition;
                m_bMoveToAttackPoint = false;
                // Activation waits for the glide to end, so OnReadyToAttack listeners see a head
                // that is already bouncing.
                this.ActivateBouncing();
                if (OnReadyToAttack != null)
                {
                    OnReadyToAttack();
                }
            }
        }

        if (!m_bActive)
        {
            return;
        }

        UpdatePositionLookAt();
        StearTramp();

        if (m_bXAlign)
        {
            XAlign();
        }

        if (m_bTrampInArea && !m_bShooting && !m_bHitSomething)
        {
            // While idle, the horizontal target is refreshed every frame, so an active X-align
            // follows the player as they move.
            UpdateTrampXTargetAlign();
            CheckWhileNotShooting();
        }
        else if ( m_bShooting )
        {
            CheckWhileShooting();
            // If the player dies during a slam, animations and movement are halted so the head
            // stays where it is.
            if (TrampController.IsDead)
            {
                for (int i = 0; i < m_aoAnimation.Length; i++)
                {
                    m_aoAnimation[i].Stop();
                }
                m_bXAlign = false;
                m_bShooting = false;
            }
        }
    }

    protected override void Pause()
    {
        base.Pause();

        // Only a running timer is paused, so UnPause resumes only what was actually stopped.
        if (m_oAttackTimer.IsRunning)
        {
            m_oAttackTimer.Pause();
        }

        // Animations are frozen by setting every state's speed to zero rather than stopping them,
        // so they resume from the same frame.
        for (int i = 0; i < m_aoAnimation.Length; i++)
        {
            foreach (AnimationState state in m_aoAnimation[i])
            {
                state.speed = 0f;
            }
        }
    }

    protected override void UnPause()
    {
        base.UnPause();

        if (m_oAttackTimer.IsPaused)
        {
            m_oAttackTimer.UnPause();
        }

        for (int i = 0; i < m_aoAnimation.Length; i++)
        {
            foreach (AnimationState state in m_aoAnimation[i])
            {
                state.speed = 1f;
            }
        }
    }
    
    protected override void CheckWhileNotShooting()
    {
        // Example, taking m_fStearingTime as 1: the first countdown is 5 + 1 = 6 seconds, giving 5
        // seconds of tracking, 1 second of turning toward the player, and then the shot.
        m_fTimeBeforeAttack -= Time.deltaTime;
        if (m_fTimeBeforeAttack <= 0f)
        {
            ShootHead();
        }
        else if (m_bStopUpdateLookAt && m_fTimeBeforeAttack > 0f && m_fTimeBeforeAttack <= m_fStearingTime)
        {
            // Tracking stops here and the current spot is fixed as the return point, at the fixed
            // head height on the z = 0 plane.
            m_bXAlign = false;
            m_vStartPosition = m_oHead.position;
            m_vStartPosition.z = 0f;
            m_vStartPosition.y = m_fYHeadStartPosition;

            m_bLookAtTramp = true;
            m_bStopUpdateLookAt = false;
            m_vCurrentLookAt = m_vDefaultLookAtPosition;
            SetStearing(m_fStearingTime, TrampController.HeapPosition);
            AudioManager.Play3DSound(m_sSound_sfx_boss_phase2_look, m_oHeadStearing.transform);
        }
    }

    private void CheckWhileShooting()
    {
        // Runs only after a shot and once HeadBackInPosition has turned off player-looking,
        // meaning the head is back up and steering toward its default view.
        if (!m_bStart && !m_bLookAtTramp)
        {
            if (Vector3.Distance(m_vCurrentLookAt, m_vPositionToLookAt) <= m_kfStearingThreshold)
            {
                // The next countdown includes the return-steering time already spent, on top of
                // the normal pre-shot and steering times.
                m_fTimeBeforeAttack = m_fTimeBeforeShoot + m_fStearingBackTime + m_fStearingTime;

                m_fWaitShootHeadTime = m_fTimeWaitBeforeShootHead;
                m_bShooting = false;
                m_bStopUpdateLookAt = true;

                UpdateTrampXTargetAlign();

                ActivateAndSetXAlign(0f, m_fTimeFollowTramp, m_v3TrampXTargetAlign);
            }
        }
    }

    /// <summary>
    /// The player's horizontal position, flattened to z = 0 and the fixed head height, becomes the
    /// align target.
    /// </summary>
    private void UpdateTrampXTargetAlign()
    {
        m_v3TrampXTargetAlign = TrampController.HeapPosition;
        m_v3TrampXTargetAlign.z = 0f;
        m_v3TrampXTargetAlign.y = m_fYHeadStartPosition;
        m_v3TargetXAlign = m_v3TrampXTargetAlign;
    }

    private void UpdatePositionLookAt()
    {
        // The default point is recomputed every frame because the steering transform moves with
        // the head.
        m_vDefaultLookAtPosition = m_v3DefaultOffset + m_oHeadStearing.position;

        if (m_bLookAtTramp)
        {
            m_vPositionToLookAt = TrampController.HeapPosition;
        }
        else
        {
            m_vPositionToLookAt = m_vDefaultLookAtPosition;
        }
    }

    protected override void StearTramp()
    {
        if (!m_bStopUpdateLookAt)
        {
            // The smoothing time is whatever SetStearing last chose: the steering time when
            // turning to the player, or the back time when returning.
            m_vCurrentLookAt = Vector3.SmoothDamp(m_vCurrentLookAt, m_vPositionToLookAt, ref m_vLookAtVelocity, m_fActualStearingTime);
            m_oHeadStearing.LookAt(m_vCurrentLookAt);
        }
    }

    private void SetStearing(float fStearingTime, Vector3 vPositionToLookAt)
    {
        // Velocity is reset so a new steering target does not inherit momentum from the previous
        // one.
        m_vLookAtVelocity = Vector3.zero;
        m_vPositionToLookAt = vPositionToLookAt;
        m_fActualStearingTime = fStearingTime;
    }


    public override void ActivateBouncing()
    {
        // InternalReset runs before the base call and before the flags below are set, which clears
        // any leftover phase state.
        this.InternalReset();

        base.ActivateBouncing();
        m_bActive = true;
        m_bStart = true;
        m_fWaitShootHeadTime = m_fTimeWaitBeforeShootHead;
        // The first countdown uses m_fTimeBeforeFirstShoot; later ones are set in
        // CheckWhileShooting from m_fTimeBeforeShoot.
        m_fTimeBeforeAttack = m_fTimeBeforeFirstShoot + m_fStearingTime;

        UpdateTrampXTargetAlign();
        ActivateAndSetXAlign(0f, m_fTimeFollowTramp, m_v3TrampXTargetAlign);

        for (int i = 0; i < m_aoAnimation.Length; ++i)
        {
            // Only Animation components that hold the clip are told to play it, since all child
            // Animation components are searched.
            if (m_aoAnimation[i].GetClip(m_oHeadFloat.name) != null)
            {
                m_aoAnimation[i].Play(m_oHeadFloat.name);
            }
        }
    }

    public override void DeactivateBouncing()
    {
        base.DeactivateBouncing();
        m_bActive = false;
    }

    /// <summary>
    /// The guard makes a second destroy call a no-op, so OnDestroy fires and the break sound plays
    /// once.
    /// </summary>
    protected override void DestroyHead()
    {
        if (m_bDestroyed)
        {
            return;
        }
        
        base.DestroyHead();
        
        m_bXAlign = false;
        m_bStopUpdateLookAt = true;

        // Discarding the timer cancels any pending HeadBack or HeadBackInPosition callback.
        m_oAttackTimer.Discard(); //Stop timer

        // Stop animations
        for (int i = 0; i < m_aoAnimation.Length; ++i)
        {
            if (m_aoAnimation[i].isPlaying)
            {
                m_aoAnimation[i].Stop();
            }
        }

        if (OnDestroy != null)
        {
            OnDestroy(); //Notify that head is destroyed
        }

        AudioManager.Play3DSound(m_sSound_sfx_boss_phase2_break, m_oHeadStearing.transform);
    }

    protected override void ShootHead()
    {
        // Called every frame once the countdown reaches zero; this guard and the wait below turn
        // those calls into one delayed drop.
        if (m_bShooting)
            return;

        // The pre-drop wait counts down only through these repeated calls and is refilled when a
        // new cycle or activation starts.
        m_fWaitShootHeadTime -= Time.deltaTime;

        // The look direction is frozen from the first waiting frame, so the head drops along the
        // line it last aimed at.
        m_bStopUpdateLookAt = true;

        if (m_fWaitShootHeadTime <= 0f)
        {

			m_bStart = false;
            m_vStartPosition = m_oHead.position;
            m_vStartPosition.z = 0f;
            m_vStartPosition.y = m_fYHeadStartPosition;

            for (int i = 0; i < m_aoAnimation.Length; ++i)
            {
                if (m_aoAnimation[i].GetClip(m_oHeadDown.name) != null)
                {
                    m_aoAnimation[i].Rewind(m_oHeadDown.name);
                    m_aoAnimation[i].CrossFade(m_oHeadDown.name);
                }
            }

            m_bShooting = true;
            // This steering position is recorded so HeadBackInPosition can shift the look-at point
            // by however far the head has moved since.
            m_v3HeadStearingShootHeadPos = m_oHeadStearing.position;

            // The head holds still for 1 second and then slides quickly to the player's last
            // tracked horizontal position while dropping.
            ActivateAndSetXAlign(m_kfWaitBeforeHeadDownXAlign, m_kfHeadDownXAlign, m_v3TrampXTargetAlign);
            AudioManager.Play3DSound(m_sSound_sfx_boss_phase2_attack, m_oHeadStearing.transform);
        }
    }

    private void ActivateAndSetXAlign(float fWaitBeforeXAlign, float fAlignTime, Vector3 v3TargetXAlign)
    {
        m_v3XAlignSpeed = Vector3.zero;
        m_v3TargetXAlign = v3TargetXAlign;
        // A positive wait postpones movement; XAlign only counts it down and starts smoothing once
        // it reaches zero.
        m_fWaitBeforeXAlignCurrentTime = fWaitBeforeXAlign;
        m_fXAlignTime = fAlignTime;
        m_bXAlign = true;
    }

    private void XAlign()
    {
        m_fWaitBeforeXAlignCurrentTime -= Time.deltaTime;

        if (m_fWaitBeforeXAlignCurrentTime <= 0f)
        {
            m_oHead.position = Vector3.SmoothDamp(
                m_oHead.position,
                m_v3TargetXAlign,
                ref m_v3XAlignSpeed,
                m_fXAlignTime);
        }

    }

    protected override void ComputeShoot()
    {

    }

    /// <summary>
    /// The attack point takes its horizontal position from the player's transform at call time, not
    /// from later movement.
    /// </summary>
    public virtual void PrepareToAttack(Transform oParent)
    {
        SetParent(oParent);
        m_bMoveToAttackPoint = true;
        m_fMoveToAttackPointCurrentTime = 0f;
        m_v3FromPos = m_oHead.position;
        m_vStartPosition = TrampTransform.position;
        m_vStartPosition.z = 0f;
        m_vStartPosition.y = m_fYHeadStartPosition;

    }

    public override void CollidedWithObject(GameObject oOther)
    {
        if (!m_bActive || m_bDestroyed || TrampController.IsDead)
        {
            return;
        }

        // The dead collider becomes solid on any handled hit; HeadBackInPosition turns it back
        // into a trigger.
        if (m_oHeadDeadCollider != null)
        {
            m_oHeadDeadCollider.isTrigger = false;
        }

        m_bXAlign = false;
        // Collision order matters: player-killing objects are checked first, then head-destroying
        // objects, then any other object counts as the ground.
        if (m_aoCharDieObjects.Contains(oOther))
        {
            if (m_oAttackTimer.IsRunning)
            {
                m_oAttackTimer.Discard();
            }
            TrampController.Die(false);
        }
        else if (m_aoKillingObject.Contains(oOther))
        {
            if (m_oAttackTimer.IsRunning)
            {
                m_oAttackTimer.Discard();
            }

			// Rifts are hidden when the head is destroyed; InternalReset shows them again.
			if (m_aoRift != null)
			{
				for (int i = 0; i < m_aoRift.Count; ++i)
				{
					m_aoRift[i].SetActive(false);
				}
			}

            DestroyHead();
        }
        else if (!m_bHitSomething)
        {
            m_bHitSomething = true;
            m_oAttackTimer.Start(m_fTimeWaitBeforeHeadBack, HeadBack, true);

            AudioManager.Play3DSound(m_sSound_sfx_boss_phase2_hit_ground, m_oHeadStearing.transform);
            m_iSFX_EarthCrackIndex = m_oSFXManager.Play(SFXEnum.EARTH_CRACKS, m_trHeadPosAndScale.position, false);

        }
    }

    private void HeadBack()
    {
        // The head waits 3.1 seconds, then eases back to the stored start point with a 1-second
        // smoothing time.
        ActivateAndSetXAlign(m_kfWaitBeforeHeadUpXAlign, 1f, m_vStartPosition);

        for (int i = 0; i < m_aoAnimation.Length; ++i)
        {
            if (m_aoAnimation[i].GetClip(m_oHeadUp.name) != null)
            {
                m_aoAnimation[i].Rewind(m_oHeadUp.name);
                m_aoAnimation[i].CrossFade(m_oHeadUp.name);
            }
            if (m_aoAnimation[i].GetClip(m_oHeadFloat.name) != null)
            {
                m_aoAnimation[i].CrossFadeQueued(m_oHeadFloat.name);
            }
        }

        // The reset is timed to the length of the head-up clip, so steering resumes once the rise
        // has played.
        m_oAttackTimer.Start(m_oHeadUp.length, HeadBackInPosition, true);
        AudioManager.Play3DSound(m_sSound_sfx_boss_phase2_scratch_ground, m_oHeadStearing.transform);
    }

    protected override void HeadBackInPosition()
    {
        m_bXAlign = false;
        m_bHitSomething = false;
        m_bLookAtTramp = false;
        m_bStopUpdateLookAt = false;
        // Shifting the look-at point by the head's own movement keeps the aim steady instead of
        // snapping when steering resumes.
        m_vCurrentLookAt += (m_oHeadStearing.position - m_v3HeadStearingShootHeadPos);

        for (int i = 0; i < m_aoAnimation.Length; ++i)
        {
            if (m_aoAnimation[i].GetClip(m_oHeadFloat.name) != null)
            {
                m_aoAnimation[i].CrossFade(m_oHeadFloat.name);
            }
        }

        // Steering back to the default view is what CheckWhileShooting waits on to start the next
        // countdown.
        SetStearing(m_fStearingBackTime, m_vDefaultLookAtPosition);

        if(m_oHeadDeadCollider != null)
        {
            m_oHeadDeadCollider.isTrigger = true;
        }
    }


    protected virtual void SetParent(Transform oParent)
    {
        if (this.transform.parent != oParent)
        {
            this.transform.parent = oParent;
        }
    }

    /// <summary>
    /// Clears all phase state except m_bMoveToAttackPoint and event subscribers, which Reset
    /// handles itself.
    /// </summary>
    private void InternalReset()
    {
        m_bLookAtTramp = false;
        m_bStopUpdateLookAt = true;
        m_vLookAtVelocity = Vector3.zero;

        m_fWaitBeforeXAlignCurrentTime = 0f;
        m_fXAlignTime = 0f;

        m_v3TargetXAlign = Vector3.zero;
        m_v3XAlignSpeed = Vector3.zero;

        m_v3TrampXTargetAlign = Vector3.zero;
        m_bXAlign = false;
        m_bActive = false;
        m_bStart = false;

        for (int i = 0; i < m_aoAnimation.Length; ++i)
        {
            if (m_aoAnimation[i].isPlaying)
            {
                m_aoAnimation[i].Stop();
            }
        }

        if (m_oAttackTimer.IsRunning)
        {
            m_oAttackTimer.Discard();
        }

        if (m_aoRift != null)
        {
		    for (int i = 0; i < m_aoRift.Count; ++i)
		    {
			    m_aoRift[i].SetActive(true);
            }
        }
        
    }
    public override void Reset()
    {
        // The head is put back under the parent it had at Awake, undoing PrepareToAttack's
        // reparenting.
        if (m_trInitParent != null)
        {
            SetParent(m_trInitParent);
        }
        base.Reset();

        //unsubscribe from OnDestroy event 
        OnDestroy = null;
        OnReadyToAttack = null;
        
        for (int i = 0; i < m_aoHeadChildrenToReset.Length; i++)
        {
            m_aoHeadChildrenToReset[i].localPosition = Vector3.zero;
            m_aoHeadChildrenToReset[i].localScale = Vector3.one;
            m_aoHeadChildrenToReset[i].localRotation = Quaternion.Euler(Vector3.zero);
        }
        m_bMoveToAttackPoint = false;
        InternalReset();
    }

    public bool IsActive
    {
        get
        {
            return m_bActive;
        }   
    }


}
