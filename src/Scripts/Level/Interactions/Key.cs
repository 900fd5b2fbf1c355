/*
 * Collectable key that flies to a screen position when an object on a configured layer touches it,
 * then reports itself to a KeyManager. Collected state is loaded from saved data in Awake, keyed
 * by scene name, object name and a KeyManager constant, so a key taken earlier starts hidden and
 * ignores triggers. Update runs either a path cinematic or the catch animation, with the cinematic
 * taking priority. Position, parent, renderer and trigger state are backed up at spawn points and
 * restored on respawn only while the key is uncollected.
 */
using UnityEngine;
using System;

public class Key : GameComponent {

    public delegate void KeyEvent();
    public event KeyEvent OnCinematicFinished;

    private const string m_ksKey = "Key";
    private const string m_ksKeyAndScale = "KeyAndScale";

    private const string mk_sGetKeySound = "sfx_objects_key_get";

    [SerializeField] private KeyManager m_oKeyManager;
    [SerializeField]private LayerMask m_lmTrampLayer;
    [SerializeField] private MeshRenderer m_oRenderer;
    [SerializeField] private Animation m_oAnimation;
    [SerializeField] private ParticleSystem m_oSFX_KeyTrail;
    [SerializeField] private ParticleSystem m_oSFXLoop;

    [Header("Caught Effect")]
    [SerializeField]private GameObject m_oGUIPositioner;
    [SerializeField] private float m_fGUIPositionTime = 0.1f;
    [SerializeField]private AnimationCurve m_cCaughtTrajectory;

    //Backup variable state
    private TriggeredByLayerNoStay m_oTriggeredByTramp;
    private Vector3 m_v3LastPos;
    private Transform m_trLastParent;
    private bool m_bLastRendererEnabled;
    private bool m_bLastIgnoreTrigger;

    private bool m_bIgnoreTrigger;
    private bool m_bIsCinematic;
    private CinematicContainer m_oCurrentCinematic;
    private float m_fCinematicTimeElapsed;

    private bool m_bCollected;
    private bool m_bExecutingCatchAnimation;
    private float m_fAnimationTimeElapsed;
    public Action OnCollected;

    protected override void Awake() {
        base.Awake();
        // The trigger component is added at runtime in Awake so that OnEnable can subscribe to it.
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
        m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);
        // A saved value of 1 means collected; a missing entry defaults to 0.
        m_bCollected = LantaRa.SaveLoad.GetInt(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + gameObject.name + KeyManager.sk_sKeyOwnedSave,0)==1;
        if (m_bCollected) {
            m_oRenderer.enabled = false;
            m_oSFXLoop.Stop();
            m_oSFXLoop.Clear();
            m_oSFX_KeyTrail.Stop();
            m_oSFX_KeyTrail.Clear();
            m_bIgnoreTrigger = true;
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
    }

    protected override void OnDisable() {
        base.OnDisable();
        m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
    }

    protected override void SpawnPointFired() {
        base.SpawnPointFired();
        // Once the key is collected it no longer saves or restores spawn state, so a respawn
        // cannot bring a taken key back.
        if(!m_bCollected){
            m_v3LastPos = gameObject.transform.position;
            m_trLastParent = gameObject.transform.parent;
            m_bLastRendererEnabled = Renderer.enabled;
            m_bLastIgnoreTrigger = m_bIgnoreTrigger;
        }
    }

    protected override void RestoreLastSpawnPointState() {
        base.RestoreLastSpawnPointState();
        if(!m_bCollected){
            gameObject.transform.position = m_v3LastPos;
            gameObject.transform.parent = m_trLastParent;
            Renderer.enabled = m_bLastRendererEnabled;
            m_bIgnoreTrigger = m_bLastIgnoreTrigger;
            // Particle effects follow the restored renderer state, so a visible key shows its loop
            // and trail again.
            if(Renderer.enabled){
                m_oSFXLoop.Play();
                m_oSFX_KeyTrail.Play();
            }
            else{
                m_oSFXLoop.Stop();
                m_oSFX_KeyTrail.Stop();
            }
        }
    }

    protected override void Update() {
        base.Update();
        // Because the cinematic is checked first, a catch animation waits while a cinematic is
        // running.
        if (m_bIsCinematic) {
            ExecuteCinematic();
        }
        else if(m_bExecutingCatchAnimation){
            ExecuteCatchAnimation();
        }
    }

    /// <summary>
    /// Acts only on collected keys, showing the mesh and the loop effect but not the trail.
    /// </summary>
    public void RenderAndActiveFXLoop() {
        if (m_bCollected) {
            m_oRenderer.enabled = true;
            m_oSFXLoop.Play();
        }
    }

    public void StartCinematic(CinematicContainer oCinematic) {
        // A call made while a cinematic is running is ignored rather than replacing it.
        if (!m_bIsCinematic) {
            m_oCurrentCinematic = oCinematic;
            m_fCinematicTimeElapsed = 0;
            m_bIsCinematic = true;
        }
    }

    private void ExecuteCinematic() {
        if (m_oCurrentCinematic == null) {
            return;
        }
        m_fCinematicTimeElapsed += Time.deltaTime;
        // Progress is elapsed time over path time, capped at 1; with a 2 s path, 0.5 s elapsed
        // gives 0.25. A zero path time gives an infinite ratio once any time has passed, so the
        // path ends on the first frame.
        float fStep = Mathf.Min(1, m_fCinematicTimeElapsed / m_oCurrentCinematic.PathExectutionTime);
        gameObject.transform.position = m_oCurrentCinematic.GetPosOnPath(fStep);

        // At the end, listeners are notified before the cinematic state is cleared.
        if (fStep >= 1) {
            if (OnCinematicFinished != null) {
                OnCinematicFinished();
            }
            m_oCurrentCinematic = null;
            m_bIsCinematic = false;
        }

    }


    private void TriggerTrampEnter(GameObject oTramp) {
        if (!m_bCollected && !m_bIgnoreTrigger) {
            KeyCaught();
        }
    }

    private void ExecuteCatchAnimation() {
        // Each frame starts from the current position, so the key eases toward a target that can
        // move with the GUI.
        Vector3 v3PosFrom = transform.position;
        RectTransform oRectPositioner = m_oGUIPositioner.GetComponent<RectTransform>();

        m_fAnimationTimeElapsed += Time.deltaTime;

        Vector3 v3WorldPosition=oRectPositioner.position;
        // The GUI element's position is projected onto the input plane to get a world-space
        // target.
        v3WorldPosition = Misc.GetPointOnInputPlane(v3WorldPosition);

        float fStep = 1;
        // Smoothstep of elapsed over m_fGUIPositionTime. With 0.1 s and 0.05 s elapsed, t is 0.5
        // and the step is 0.5; at 0.025 s, t is 0.25 and the step is 0.15625.
        if (m_fAnimationTimeElapsed < m_fGUIPositionTime) {
            fStep = m_fAnimationTimeElapsed / m_fGUIPositionTime;
            fStep = fStep * fStep * (3f - 2f * fStep);
        }
        else {
            // Once time is up the step stays at 1, so in this same frame the key lands on the
            // target plus the curve's value at 1, while it is registered and hidden.
            m_oKeyManager.KeyOwn(this);
            m_oRenderer.enabled = false;
            m_oSFXLoop.Stop();
            m_oSFX_KeyTrail.Stop();
            if (OnCollected != null) {
                OnCollected();
            }
            m_bExecutingCatchAnimation = false;
        }

        Vector3 v3NewPosition = Vector3.Lerp(v3PosFrom, v3WorldPosition, fStep);
        // The curve adds a vertical offset over the step, shaping the flight into an arc.
        v3NewPosition.y += m_cCaughtTrajectory.Evaluate(fStep);

        transform.position = v3NewPosition;
    }

    private void KeyCaught() {
        // Both flags are set before the effects play, so further trigger entries are ignored at
        // once and spawn restores stop applying.
        m_bIgnoreTrigger = true;
        m_bCollected = true;
        SFXManager.Play(SFXEnum.KEY_TAKEN,transform.position, false);
        AudioManager.Play3DSound(mk_sGetKeySound, transform);
        m_fAnimationTimeElapsed = 0;
        m_bExecutingCatchAnimation = true;
    }

    public ParticleSystem SFXLoop {
        get { return m_oSFXLoop; }
    }

    public MeshRenderer Renderer {
        get { return m_oRenderer; }
    }

    public Animation Animation {
        get { return m_oAnimation; }
    }

    public string KeyLoopAnim {
        get { return m_ksKey; }
    }

    public string KeyAndScaleAnim{
        get { return m_ksKeyAndScale; }
    }

    public bool Cinematic {
        get { return m_bIsCinematic; }
    }

    public bool IsCollected {
        get { return m_bCollected; }
    }
}
