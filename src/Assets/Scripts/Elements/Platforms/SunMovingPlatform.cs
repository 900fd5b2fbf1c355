/*
 * Starts a commanded PulleyPlatform on the same object once the sun ray has hit it for
 * m_fTimeBeforeStartMoving seconds, and stops it when the moon shows. HitBySun accumulates
 * exposure time and triggers the charge animation. After a hit, Update asks the SunRay again each
 * frame, and when the light is lost it resets the timer, the animator and the parent animation.
 * Once the platform is moving, neither method reacts until MoonShowed or a spawn restore clears
 * m_bMooving.
 */
using UnityEngine;

public class SunMovingPlatform : SunReactiveElement
{
    [SerializeField]
    private float m_fTimeBeforeStartMoving = 1.0f;
    [SerializeField]
    private ParticleSystem m_oSunObjectParticle;

    private Moon m_oMoon;
    private PulleyPlatform m_oPulleyPlatform;
    private Animator m_oAnimator;
    private Animation m_oParentAnimation;
    private float m_fSelectionTimeElpsed = 0.0f;
    private bool m_bHit;
    private bool m_AnimationStarted;
    private bool m_bMooving;
    private SunRay m_oSunRay;
    private int m_iAnimTriggerHash = Animator.StringToHash("Animate");
    private int m_iResetTriggerHash = Animator.StringToHash("Reset");

    private int m_iGoToGodTriggerHash = Animator.StringToHash("GoToGod");
    private int m_iGoToHumanTriggerHash = Animator.StringToHash("GoToHuman");


    protected override void Awake()
    {
        base.Awake();

        // Looked up in Awake so the Moon is set before OnEnable subscribes to it.
        m_oMoon = FindObjectOfType<Moon>();
    }

    protected override void Start()
    {
        base.Start();

        m_oSunRay = FindObjectOfType<SunRay>();
        m_oAnimator = gameObject.GetComponent<Animator>();
        m_oParentAnimation = transform.parent.gameObject.GetComponent<Animation>();
        // Resume only has an effect when that platform has m_bPlayOnCommand set.
        m_oPulleyPlatform = gameObject.GetComponent<PulleyPlatform>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        m_oMoon.OnMoonShow += MoonShowed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        m_oMoon.OnMoonShow -= MoonShowed;
    }

    protected override void Update()
    {
        if (m_bMooving == false)
        {
            // m_bHit only records the last HitBySun call; the ray is queried here so losing the
            // light is noticed even though HitBySun is no longer called.
            if (m_bHit)
            {
                m_bHit = m_oSunRay.IsObjectHitBySun(gameObject);

                if (m_bHit == false)
                {
                    // Exposure does not add up across interruptions: 0.6 seconds of light on a
                    // 1-second threshold followed by a loss starts again from zero.
                    m_fSelectionTimeElpsed = 0.0f;

                    if (m_AnimationStarted && m_oAnimator != null)
                    {
                        m_oAnimator.SetTrigger(m_iResetTriggerHash);
                        m_AnimationStarted = false;
                        AudioManager.Play3DSoundAtPosition(mk_sLightOffSound, transform.position);
                    }

                    if (m_oParentAnimation != null)
                    {
                        m_oParentAnimation.Play();
                    }
                }
            }
        }




    }

    private void MoonShowed()
    {
        if (m_bMooving)
        {
            m_oPulleyPlatform.Stop();
            m_bMooving = false;
        }
    }

    /// <summary>
    /// Each call adds Time.deltaTime, so the platform starts once the summed time of the calls
    /// reaches the threshold; after that, the calls are ignored until movement is stopped.
    /// </summary>
    public override void HitBySun(Vector3 _vHitPoint)
    {
        if (m_bMooving)
        {
            return;
        }

        if (m_oParentAnimation != null)
        {
            m_oParentAnimation.Stop();
        }

        if (m_fSelectionTimeElpsed < m_fTimeBeforeStartMoving)
        {
            if (m_AnimationStarted == false && m_oAnimator != null)
            {
                m_oAnimator.SetTrigger(m_iAnimTriggerHash);
                m_AnimationStarted = true;
            }

            m_fSelectionTimeElpsed += Time.deltaTime;
            if (m_fSelectionTimeElpsed >= m_fTimeBeforeStartMoving)
            {
                m_bMooving = true;
                m_oPulleyPlatform.Resume();
                AudioManager.Play3DSoundAtPosition(mk_sLightOnSound, transform.position);
            }
        }

        m_bHit = true;
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();

        // Deactivating and reactivating with playOnAwake set makes the particle system start
        // playing again on activation.
        if (m_oSunObjectParticle != null)
        {
            m_oSunObjectParticle.gameObject.SetActive(false);
            m_oSunObjectParticle.playOnAwake = true;
            m_oSunObjectParticle.gameObject.SetActive(true);
        }

        if (m_oAnimator != null)
        {
            m_oAnimator.SetTrigger(m_iGoToGodTriggerHash);
        }
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();

        if (m_oSunObjectParticle != null)
        {
            m_oSunObjectParticle.Stop();
            m_oSunObjectParticle.Clear();
            m_oSunObjectParticle.gameObject.SetActive(false);
        }

        if (m_oParentAnimation != null)
        {
            m_oParentAnimation.Play();
        }

        if (m_oAnimator != null)
        {
            m_oAnimator.SetTrigger(m_iGoToHumanTriggerHash);
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if (m_oSunObjectParticle != null)
        {
            m_oSunObjectParticle.Stop();
            m_oSunObjectParticle.Clear();
            m_oSunObjectParticle.gameObject.SetActive(false);
        }

        if (m_oParentAnimation != null)
        {
            m_oParentAnimation.Play();
        }

        // The pulley is stopped and the animator sent back to human only if the platform had been
        // started.
        if (m_bMooving)
        {
            m_oPulleyPlatform.Stop();
            m_bMooving = false;

            if (m_oAnimator != null)
            {
                m_oAnimator.SetTrigger(m_iGoToHumanTriggerHash);
            }
        }
    }
}
