/*
 * Lights up a pyramid top when the sun ray keeps hitting it long enough, then plays a cinematic
 * and locks in the activated state. HitBySun adds up hit time and starts the animation. Each
 * frame, Update asks the SunRay whether the hit continues; if not, it clears the time and resets
 * the animator, so confirmation needs an unbroken hit. God mode and restart events switch animator
 * triggers.
 */
using UnityEngine;

public class PiramidTop : SunReactiveElement
{
    private const string mk_sPiramidLightedSound = "sfx_objects_sunActivated";
    [SerializeField]
    private Cinematic m_oCinematic;
    [SerializeField]
    private float m_fTimeBeforeConfirmPiramid = 1.0f;
    private SunRay m_oSunRay;
    private float m_fTotalHitTime;
    private bool m_bHit;
    private bool m_bActivationFinished;
    private bool m_AnimationStarted;
    [SerializeField]
    private Transform m_oSoundPosition;
    [SerializeField]
    private BasedOnSpawnPoint m_oBasedOnSpawnPoint;

    /// <summary>
    /// Trigger names are hashed once per instance so SetTrigger can use the integer overload.
    /// </summary>
    private int m_iAnimTriggerHash = Animator.StringToHash("Animate");
    private int m_iResetTriggerHash = Animator.StringToHash("Reset");
    private int m_iGoToGodTriggerHash = Animator.StringToHash("GoToGod");
    private int m_iGoToHumanTriggerHash = Animator.StringToHash("GoToHuman");

    private Animator m_oAnimator;

    public bool IsHit
    {
        get { return m_bHit;}
    }

    protected override void Awake()
    {
        base.Awake();
        m_oSunRay = FindObjectOfType<SunRay>();
        m_oAnimator = gameObject.GetComponent<Animator>();

        // If the linked spawn point has already fired, the pyramid starts as activated and ignores
        // the sun.
        if (m_oBasedOnSpawnPoint != null && m_oBasedOnSpawnPoint.IsSpawnPointFired)
        {
            m_bHit = m_bActivationFinished = true;
        }
    }

    protected override void Update()
    {
        base.Update();
        // The SunRay is queried only after a hit has started and before activation finishes.
        if (m_bHit && !m_bActivationFinished)
        {
            m_bHit = m_oSunRay.IsObjectHitBySun(gameObject);

            if (!m_bHit)
            {
                m_fTotalHitTime = 0;
                if (m_AnimationStarted)
                {
                    m_AnimationStarted = false;
                    m_oAnimator.SetTrigger(m_iResetTriggerHash);
                }
            }
        }
    }

    public override void HitBySun(Vector3 vHitPoint)
    {
        if (m_bActivationFinished)
        {
            return;
        }

        base.HitBySun(vHitPoint);

        m_bHit = true;

        if (!m_AnimationStarted)
        {
			m_oAnimator.SetTrigger(m_iAnimTriggerHash);
            m_AnimationStarted = true;
        }

        // Time adds up only across calls with no break detected by Update. With
        // m_fTimeBeforeConfirmPiramid 1.0, the cinematic starts on the call that brings the total
        // to 1.0.
        m_fTotalHitTime += Time.deltaTime;
        if (m_fTotalHitTime >= m_fTimeBeforeConfirmPiramid)
        {
            StartHitBySunCinematic();
            AudioManager.Play3DSoundAtPosition(mk_sPiramidLightedSound, m_oSoundPosition.position);
        }
    }

    private void StartHitBySunCinematic()
    {
        m_oCinematic.StartCinematic();
        m_oSun.ForceDeselection();
        m_bActivationFinished = true;
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();

        if (m_oAnimator != null)
            m_oAnimator.SetTrigger(m_iGoToGodTriggerHash);
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();

        if (m_oAnimator != null)
            m_oAnimator.SetTrigger(m_iGoToHumanTriggerHash);
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        m_bActivationFinished = false;

        if (m_oAnimator != null)
            m_oAnimator.SetTrigger(m_iGoToHumanTriggerHash);
    }
}
