/*
 * Crystal that changes a path element's speed while sunlight holds on it. HitBySun adds time while
 * lit. After m_fTimeBeforeActivate it applies m_fSpeedFactor, plays a sound and starts the loop
 * animation. Update then counts m_fActivationTime before fading out, or fades out early if the sun
 * leaves before activation. The animator behaviour's fade-out-finished event calls Stop, which
 * resets all state and restores speed 1.
 */
using UnityEngine;

public class WayPointSpeedChanger : SunReactiveElement {
    private const string mk_sCrystalHitSound = "sfx_objects_pipePuzzle_crystalHit";

    [SerializeField] private SunRay m_oSunRay;
    [SerializeField] private PathElement m_oPathElement;
    [SerializeField] private Animator m_oAnimator;
    [SerializeField] private PuzzleCore m_oPuzzleCore;

    [SerializeField] private float m_fSpeedFactor = 1f;
    [SerializeField] private float m_fTimeBeforeActivate = 1f;
    [SerializeField] private float m_fActivationTime = 5f;

    private float m_fTimeElpsed = 0f;
    private bool m_bHit = false;
    private bool m_bActivated = false;
    private bool m_bFadeOutTriggered = false;
    /// <summary>
    /// State machine behaviour on the animator. It raises OnFadeOutFinished.
    /// </summary>
    private BootPuzzleCoreMachineState m_oBootPuzzleCoreMachineState = null;

    /// <summary>
    /// The first OnFadeOutFinished call is ignored by Stop.
    /// </summary>
    private bool m_bDiscardDeactivateFirstTime = true;


    private int m_iFadeInTriggerHash = Animator.StringToHash("FadeIn");
    private int m_iFadeOutTriggerHash = Animator.StringToHash("FadeOut");
    private int m_iLoopTriggerHash = Animator.StringToHash("Loop");

    protected override void Awake() {
        base.Awake();
        m_oBootPuzzleCoreMachineState = m_oAnimator.GetBehaviour<BootPuzzleCoreMachineState>();
    }

    protected override void OnEnable() {
        base.OnEnable();
        m_oBootPuzzleCoreMachineState.OnFadeOutFinished += Stop;
    }

    protected override void OnDisable() {
        base.OnDisable();
        m_oBootPuzzleCoreMachineState.OnFadeOutFinished -= Stop;
    }

    protected override void Update() {
        if (m_bFadeOutTriggered)
            return;

        // m_fTimeElpsed is reset to zero on activation, so here it measures how long the crystal
        // has been active.
        if (m_bActivated)
        {
            m_fTimeElpsed += Time.deltaTime;

            if (m_fTimeElpsed >= m_fActivationTime)
            {
                m_bFadeOutTriggered = true;
                m_oAnimator.SetTrigger(m_iFadeOutTriggerHash);
            }
        } else if (m_bHit)
        {
            // Each frame before activation, Update checks that the sun still hits this object.
            m_bHit = m_oSunRay.IsObjectHitBySun(this.gameObject);

            if(m_bHit == false)
            {
                
                m_bFadeOutTriggered = true;
                m_oAnimator.SetTrigger(m_iFadeOutTriggerHash);
            }
        }
        
    }

    public override void HitBySun(Vector3 vHitPoint)
    {
        // Sun hits are ignored while active, while fading, or once the puzzle core is solved.
        if (m_bActivated || (m_oPuzzleCore != null && m_oPuzzleCore.IsPuzzleSolved) || m_bFadeOutTriggered)
            return;

        // Fade-in is triggered only on the first hit of a cycle.
        if(!m_bHit)
        {
            m_oAnimator.SetTrigger(m_iFadeInTriggerHash);
        }

        if (m_fTimeElpsed < m_fTimeBeforeActivate)
        {
            // Adds deltaTime per call, so this assumes one call per frame. At 60 fps and a
            // threshold of 1, about 60 lit frames are needed.
            m_fTimeElpsed += Time.deltaTime;

            if (m_fTimeElpsed >= m_fTimeBeforeActivate)
            {
                m_oPathElement.SetSpeedChangeFactor(m_fSpeedFactor);
                // Resets the time so Update counts m_fActivationTime from zero.
                m_fTimeElpsed = 0;

                m_bActivated = true;

                AudioManager.Play3DSoundAtPosition(mk_sCrystalHitSound, transform.position);
                m_oAnimator.SetTrigger(m_iLoopTriggerHash);
            }

        }

         m_bHit = true;
    }

    public void Stop()
    {
        if (m_bDiscardDeactivateFirstTime)
        {
            m_bDiscardDeactivateFirstTime = false;
            return;
        }

        if (!m_bFadeOutTriggered)
        {
            // Fade-out is triggered only if it has not already started and the crystal was lit or
            // active.
            if (m_bHit || m_bActivated)
            {
                m_oAnimator.SetTrigger(m_iFadeOutTriggerHash);
            }
        }

        m_fTimeElpsed = 0f;
        m_bHit = false;
        m_bActivated = false;
        m_bFadeOutTriggered = false;

        
        // Puts the path element back to its normal speed.
        m_oPathElement.SetSpeedChangeFactor(1f);
    }

    public override bool CanManipulateCollider()
    {
        // Always false for this element.
        return false;
    }

}
