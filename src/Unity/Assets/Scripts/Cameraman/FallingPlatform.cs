/*
 * Drops a platform to a floor height after something triggers it, and puts it back on respawn,
 * restart or ResetComponent. TrampEnter shakes the platform and arms the fall. Update waits
 * m_fDelayBeforeFall, then lowers the platform at m_fMoveDownSpeed until it reaches the limit
 * computed in Start.
 */
using UnityEngine;

public class FallingPlatform : MovingPlatform
{
    [SerializeField]
    private float m_fDownLimitOffset;

    [SerializeField]
    private float m_fDelayBeforeFall = 1.5f;

    [SerializeField]
    private float m_fMoveDownSpeed = 1.0f;

    //Force
    [SerializeField]
    private Vector3 m_vShakeForce = Vector3.zero;

    //Duration shake time
    [SerializeField]
    private float m_fShakeDuration = 0.5f;

    //Shake delay
    [SerializeField]
    private float m_fShakeStartDelay = 0.5f;

    private TriggeredByTramp m_oTriggeredByTramp;

    private Vector3 m_vInitialPosition;
    private float m_fElapsedTime;
    private bool m_bTrampOnPlatform;

    protected override void Awake()
    {
		base.Awake();
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
    }

    protected override void Start()
    {
        base.Start();
        // Turns the inspector value from an offset into an absolute height: a start height of 5
        // with an offset of -3 gives a limit of 2. Start runs once, so resets do not repeat the
        // conversion.
        m_fDownLimitOffset += m_oTransform.position.y;
        // Every reset path returns the platform to this position, captured at Start.
        m_vInitialPosition = m_oTransform.position;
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
		base.GameRestarted();
        InternalReset();
    }

    protected override void RestoreLastSpawnPointState()
    {
		base.RestoreLastSpawnPointState();
        InternalReset();
    }

	public override void ResetComponent()
	{
		base.ResetComponent();
		
		InternalReset();
	}

	protected override void Pause()
	{
		base.Pause();
	}

	protected override void UnPause()
	{
		base.UnPause();
	}

    private void InternalReset()
    {
        m_oTransform.position = m_vInitialPosition;
        m_fElapsedTime = 0.0f;
        m_bTrampOnPlatform = false;
    }

    private void TrampEnter()
    {
        // A second trigger during the delay or the fall is ignored, so the countdown does not
        // restart.
        if (m_bTrampOnPlatform)
            return;

        m_fElapsedTime = 0.0f;
        m_bTrampOnPlatform = true;

        // Shake
        iTween.ShakePosition(gameObject, iTween.Hash(
            "amount", m_vShakeForce,
            "time", m_fShakeDuration,
            "delay", m_fShakeStartDelay));
    }

    protected override void Update()
    {
        base.Update();
        if (!Paused && m_bTrampOnPlatform)
        {
            if (m_oTransform.position.y > m_fDownLimitOffset)
            {
                // Nothing happens once the platform is at or below the limit, even though the flag
                // stays set.
                if (m_fElapsedTime < m_fDelayBeforeFall)
                {
                    m_fElapsedTime += Time.deltaTime;
                }
                else
                {
                    Vector3 vPlatformPosition = m_oTransform.position;

                    vPlatformPosition.y -= m_fMoveDownSpeed * Time.deltaTime;

                    // Clamped so a large frame step cannot carry the platform past the limit. At
                    // speed 1 and a 0.02 s frame, it sinks 0.02 per frame.
                    vPlatformPosition.y = Mathf.Max(vPlatformPosition.y, m_fDownLimitOffset);

                    m_oTransform.position = vPlatformPosition;
                }
            }
        }
    }
}
