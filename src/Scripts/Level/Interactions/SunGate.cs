/*
 * Breakable barrier that shatters after the sun ray stays on it continuously for
 * m_fTimeBeforeOpenGate seconds. HitBySun accumulates time for as long as it keeps being called.
 * Update polls the SunRay to detect when the ray leaves, which cancels the progress and resets the
 * animation. Once open, the barrier hides its renderer, collider and cardboard object and ignores
 * further hits.
 */
using UnityEngine;

public class SunGate : SunReactiveElement {
    protected const string mk_sGateDestructionSound = "sfx_ambience_rockShatter";

    [SerializeField]private float m_fTimeBeforeOpenGate = 1f;
    [SerializeField]private ParticleSystem m_oExplosionFX;
    [SerializeField]private GameObject m_oCardboard;
    /// <summary>
    /// Last hit point. Vector3.zero marks that no hit is in progress, so the first call only
    /// records the point and time starts counting from the second call.
    /// </summary>
    private Vector3 m_vLastGPSunPosition;
    private float m_fSelectionTimeElpsed;

    private Animator m_oAnimator;
    private Renderer m_oRenderer;
    private Collider m_oCollider;
    private bool m_bHit;
    private bool m_bOpen;
    private bool m_AnimationStarted;
    private SunRay m_oSunRay;
    private int m_iAnimTriggerHash = Animator.StringToHash("Animate");
    private int m_iResetTriggerHash = Animator.StringToHash("Reset");
    private int m_iGoToGodTriggerHash = Animator.StringToHash("GoToGod");
    private int m_iGoToHumanTriggerHash = Animator.StringToHash("GoToHuman");

    protected override void Start() {
        base.Start();
        m_oSunRay = FindObjectOfType<SunRay>();
        m_oAnimator = gameObject.GetComponent<Animator>();
        m_oRenderer = gameObject.GetComponent<Renderer>();
        m_oCollider = gameObject.GetComponent<Collider>();
    }

    protected override void Update() {
        base.Update();
        // Polled only after a hit, and no longer once the gate is open.
        if (m_bHit && !m_bOpen) {
            m_bHit = m_oSunRay.IsObjectHitBySun(gameObject);
            if (!m_bHit) {
                m_vLastGPSunPosition = Vector3.zero;
                m_fSelectionTimeElpsed = 0;
                if(m_AnimationStarted){
                    m_AnimationStarted = false;
                    // The Reset trigger is sent only if the Animate trigger was sent during this
                    // exposure.
                    m_oAnimator.SetTrigger(m_iResetTriggerHash);
                }
            }
        }
    }

    public override void HitBySun(Vector3 vHitPoint) {
        if (m_bOpen || !enabled) {
            return;
        }
        if (m_vLastGPSunPosition != Vector3.zero && m_fSelectionTimeElpsed < m_fTimeBeforeOpenGate) {
            if(!m_AnimationStarted){
                m_oAnimator.SetTrigger(m_iAnimTriggerHash);
                m_AnimationStarted = true;
            }
            // Time is added per call, so with 1 s and a hit every frame at 60 fps, the gate breaks
            // about 60 frames after the first hit.
            m_fSelectionTimeElpsed += Time.deltaTime;
            if (m_fSelectionTimeElpsed >= m_fTimeBeforeOpenGate) {
                m_oExplosionFX.Play();
                m_oRenderer.enabled = false;
                m_oCollider.enabled = false;
                AudioManager.Play3DSoundAtPosition(mk_sGateDestructionSound,transform.position);
                m_oCardboard.SetActive(false);
                m_bOpen = true;
            }
        }
        m_vLastGPSunPosition = vHitPoint;
        m_bHit = true;
    }

    protected override void GodModeStarted() {
        base.GodModeStarted();
        if (m_oAnimator != null) {
            m_oAnimator.SetTrigger(m_iGoToGodTriggerHash);
        }
    }
    protected override void GodModeFinished() {
        base.GodModeFinished();
        if (m_oAnimator != null) {
            m_oAnimator.SetTrigger(m_iGoToHumanTriggerHash);
        }
    }

    public override bool CanManipulateCollider() {
        return false;
    }

}
