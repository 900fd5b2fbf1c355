/*
 * Switches the player between a human and a god state, changing the input state, flashing a white
 * overlay and raising a start or finish event on each change. While enabled it listens to game and
 * respawn events, and a restart or respawn forces it back to human. The Timer added in Start hides
 * the flash again after m_fFlashDuration.
 */
using UnityEngine;

public class MaskManager : BaseComponent
{
    public enum eState
    {
        HUMAN,
        GOD,
        /// <summary>
        /// Used as a count of states; the code never assigns it to m_eState.
        /// </summary>
        COUNT,
    }

    public delegate void MaskEvent();
    public event MaskEvent OnGodModeStarted;
    public event MaskEvent OnGodModeFinished;
    
    [SerializeField]
    private GameObject m_oWhiteFlash = null;
    [SerializeField]
    private float m_fFlashDuration = 0.2f;

    /// <summary>
    /// Created in Start, so ExecuteFlash needs Start to have run first.
    /// </summary>
    private Timer m_oTimer;

    private eState m_eState = eState.HUMAN;
    public bool IsInGodState
    {
        get { return m_eState == eState.GOD; }
    }
    public eState TrampState { get { return m_eState; } }

    protected override void Start()
    {
        base.Start();

        m_oTimer = gameObject.AddComponent<Timer>();
    }

    /// <summary>
    /// OnDisable removes exactly these handlers, so a disabled mask stops reacting to game and
    /// respawn events.
    /// </summary>
    protected override void OnEnable()
    {
        GameManager.OnGameStarted += GameStarted;
        GameManager.OnGameFinished += GameFinished;
        GameManager.OnGameStopped += GameStopped;
        GameManager.OnGameRestarted += GameRestarted;
        GameManager.OnPause += Pause;
        GameManager.OnUnPause += UnPause;

        RespawnManager.OnRespawn += RestoreLastSpawnPointState;
        RespawnManager.OnSpawnPointFired += SpawnPointFired;
    }

    protected override void OnDisable()
    {
        GameManager.OnGameStarted -= GameStarted;
        GameManager.OnGameFinished -= GameFinished;
        GameManager.OnGameStopped -= GameStopped;
        GameManager.OnGameRestarted -= GameRestarted;
        GameManager.OnPause -= Pause;
        GameManager.OnUnPause -= UnPause;

        RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
        RespawnManager.OnSpawnPointFired -= SpawnPointFired;

    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        if(m_eState == eState.GOD)
        {
            HumanState();
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if (m_eState == eState.GOD)
        {
            HumanState();
        }
    }

    /// <summary>
    /// Only acts from HUMAN, so repeated calls don't flash or raise the event again. The state is
    /// set before the event, so handlers already see IsInGodState as true.
    /// </summary>
    public void GodState()
    {
        if (m_eState == eState.HUMAN)
        {
            m_eState = eState.GOD;
            InputSystem.SetInputState(LantaRa.InputSystem.eInputState.GODSTATE);
            ExecuteFlash();
            OnGodModeStarted();
        }
    }
    /// <summary>
    /// Mirror of GodState: only acts from GOD, and handlers see the human state.
    /// </summary>
    public void HumanState()
    {
        if (m_eState == eState.GOD)
        {
            m_eState = eState.HUMAN;
            InputSystem.SetInputState(LantaRa.InputSystem.eInputState.HUMANSTATE);
            ExecuteFlash();
            OnGodModeFinished();
        }
    }

    private void HideFlash()
    {
        m_oWhiteFlash.SetActive(false);
    }

    /// <summary>
    /// Shows the overlay and asks the timer to call HideFlash after m_fFlashDuration, 0.2 by
    /// default.
    /// </summary>
    public void ExecuteFlash()
    {
        m_oWhiteFlash.SetActive(true);
        m_oTimer.Start(m_fFlashDuration, HideFlash);
    }
}
