/*
 * Breaks a platform into physics pieces once something triggers it, and restores it on respawn or
 * restart. Awake records each piece's starting pose, and TrampEnter shakes the platform and starts
 * the sequence. Update then runs three timed stages: a wait of m_fDelayBeforeDestroy; a crumble
 * sound, then m_fDelayBeforeEnablePhysic before the pieces turn non-kinematic and get pushed; then
 * m_fDelayBeforeHide before they are deactivated. Reset is reached from both the respawn and the
 * restart events and puts every piece back, kinematic and active, at its recorded pose.
 */
using UnityEngine;

public class CrumblingPlatform : MovingPlatform
{
    [SerializeField]
    [Header("SFX and Rigidbody")]
    private Rigidbody[] m_aoRigidBodyToEnable;
    [SerializeField]
    private ParticleSystem m_oFX_GP_DustBrokenPlatform;

    private TriggeredByTramp m_oTriggeredByTramp;
    /// <summary>
    /// Starting positions and rotations, indexed in step with m_aoRigidBodyToEnable. They are
    /// captured once in Awake so Reset can put each piece back.
    /// </summary>
    private Vector3[] m_av3InitPos;
    private Quaternion[] m_aqInitPos;
    private float m_fElapsedTime;
    private float m_fElapsedTimeBeforePhysic;
    private float m_fElapsedTimeBeforeHide;
    private bool  m_bTrampOnPlatform;
    private bool  m_bAnimationStarted;
    private bool m_bWaitBeforeHide;

    [SerializeField]
    [Header("Delay times")]
    private float m_fDelayBeforeDestroy    = 1.5f;
    [SerializeField]
    private float m_fDelayBeforeEnablePhysic = 1.5f;
    [SerializeField]
    private float m_fDelayBeforeHide    = 10.0f;

    [SerializeField]
    private float m_fRandomMaxForce = 10.0f;

    //Force
    [SerializeField]
    [Header("Shake tuning")]
    private Vector3 m_vShakeForce    = Vector3.zero;

    //Duration shake time
    [SerializeField]
    private float m_fShakeDuration    = 0.5f;

    //Shake delay
    [SerializeField]
    private float m_fShakeStartDelay = 0.5f;

    private const string mk_sPlatformCrumblingSound = "sfx_ambience_rockShatter";

    protected override void Awake()
    {
		base.Awake();
        // Added in Awake because OnEnable subscribes to its event, and Awake runs before OnEnable.
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
        m_av3InitPos    = new Vector3[m_aoRigidBodyToEnable.Length];
        m_aqInitPos        = new Quaternion[m_aoRigidBodyToEnable.Length];

        for (int i = 0; i < m_aoRigidBodyToEnable.Length; i++)
        {
            m_av3InitPos[i] = m_aoRigidBodyToEnable[i].gameObject.transform.position;
            m_aqInitPos[i] = m_aoRigidBodyToEnable[i].gameObject.transform.rotation;
        }
    }

    protected override void OnEnable()
    {
		base.OnEnable();
        m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;

        RespawnManager.OnRespawn += RestoreLastSpawnPointState;

        GameManager.OnGameRestarted += GameRestarted;
    }

    protected override void OnDisable()
    {
		base.OnDisable();
		
        m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;

        RespawnManager.OnRespawn -= RestoreLastSpawnPointState;

        GameManager.OnGameRestarted -= GameRestarted;
    }

    protected override void GameRestarted()
    {
        Reset();
    }

    protected override void RestoreLastSpawnPointState()
    {
        Reset();
    }

    protected override void Update()
    {
        base.Update();

        // While paused, every stage timer stops, because each one advances only from here.
        if (Paused) return;

        if (m_bTrampOnPlatform) 
        {
            UpdateTrampOnPlatformBehaviour();
        }
        else if (m_bWaitBeforeHide)
        {
            m_fElapsedTimeBeforeHide += Time.deltaTime;
            // Once the hide delay passes, the pieces are frozen again and switched off. They stay
            // that way until Reset, because m_bWaitBeforeHide is left set.
            if (m_fElapsedTimeBeforeHide >= m_fDelayBeforeHide)
            {
                for (int i = 0; i < m_aoRigidBodyToEnable.Length; i++)
                {
                    m_aoRigidBodyToEnable[i].isKinematic = true;
                    m_aoRigidBodyToEnable[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// m_fElapsedTimeBeforeHide is not cleared here because it is zeroed when the hide wait begins.
    /// </summary>
    private void Reset()
    {
        m_fElapsedTime                = 0.0f;
        m_bTrampOnPlatform    = false;
        m_bAnimationStarted    = false;
        m_bWaitBeforeHide = false;

        if (m_oFX_GP_DustBrokenPlatform.isPlaying)
        {
            m_oFX_GP_DustBrokenPlatform.Stop();
            m_oFX_GP_DustBrokenPlatform.Clear();
        }

        for (int i = 0; i < m_aoRigidBodyToEnable.Length; i++)
        {
            m_aoRigidBodyToEnable[i].isKinematic = true;
            m_aoRigidBodyToEnable[i].gameObject.transform.position = m_av3InitPos[i];
            m_aoRigidBodyToEnable[i].gameObject.transform.rotation = m_aqInitPos[i];
            m_aoRigidBodyToEnable[i].gameObject.SetActive(true);
        }
    }

    private void TrampEnter()
    {
        // New triggers are ignored while the platform is crumbling or already broken, so only
        // Reset makes it breakable again.
        if (m_bTrampOnPlatform || m_bWaitBeforeHide)
            return;

        m_fElapsedTime = 0.0f;
        m_bTrampOnPlatform = true;

        // Shake
        iTween.ShakePosition(gameObject, iTween.Hash(
            "amount", m_vShakeForce,
            "time", m_fShakeDuration,
            "delay", m_fShakeStartDelay));
    }

    private void UpdateTrampOnPlatformBehaviour()
    {
        // With the default 1.5 s delays, the crumble sound plays about 1.5 s after the trigger,
        // and the pieces get physics about 1.5 s after that.
        if (m_fElapsedTime < m_fDelayBeforeDestroy)
        {
            m_fElapsedTime += Time.deltaTime;
            return;
        }

        if (!m_bAnimationStarted) 
        {
            AudioManager.Play3DSoundAtPosition(mk_sPlatformCrumblingSound, transform.position);
            m_fElapsedTimeBeforePhysic = 0.0f;
            m_bAnimationStarted = true;
        }
        else
        {
            m_fElapsedTimeBeforePhysic += Time.deltaTime;
            if (m_fElapsedTimeBeforePhysic >= m_fDelayBeforeEnablePhysic)
            {
                for (int i = 0; i < m_aoRigidBodyToEnable.Length; i++)
                {
                    m_aoRigidBodyToEnable[i].isKinematic = false;
                    // Each piece gets an impulse with x drawn from -1..1 and y from the 0..-1
                    // range, scaled by m_fRandomMaxForce. For example, x 0.5 and y -0.2 with force
                    // 10 give (5, -2, 0), so the pieces scatter sideways and downward in the XY
                    // plane.
                    m_aoRigidBodyToEnable[i].AddForce(
                        new Vector3(Random.Range(-1f, 1f), Random.Range(0, -1f), 0) * m_fRandomMaxForce, ForceMode.Impulse);
                }

                m_oFX_GP_DustBrokenPlatform.Play();
                m_bWaitBeforeHide = true;
                m_bTrampOnPlatform = false;
                m_fElapsedTimeBeforeHide = 0.0f;
            }
        }
    }
    
}
