/*
 * Runs a game character through a small state machine (Boot, Idle, Fall) and a death sequence, and
 * keeps its active flag and child movement component in step with game-wide events. OnEnable
 * subscribes to static GameManager, MaskManager and RespawnManager events, and OnDisable removes
 * the same handlers. Entering Fall arms a timer whose callback calls Die(true). Die marks the
 * character dead, deactivates it, raises OnWillDead and starts a second timer that ends in
 * FinishDead, which clears the flag and raises OnDead.
 */
using UnityEngine;

public class BaseCharacter : GameComponentFSM
{
    /// <summary>
    /// These names are used both to register states in CreateFSM and to jump between them with
    /// GoToState.
    /// </summary>
    protected const string m_csFSM_Boot = "Boot";
    protected const string m_csFSM_Idle = "Idle";
    protected const string m_csFSM_Fall = "Fall";
	
    /// <summary>
    /// Each event is raised only after a null check, because a field-like event is null while it
    /// has no subscribers.
    /// </summary>
    public event CharacterEvent OnDead;
    public event CharacterEvent OnFallEnter;
    public event CharacterEvent OnWillDead;
    public event CharacterEvent OnIdleEnter;
    public event CharacterEvent OnIdleExit;
	
    [SerializeField]
    private float m_fTimeDead = 5.0f;

    /// <summary>
    /// Awake only warns when this is missing, so every later use checks it for null first.
    /// </summary>
    protected BaseMovement m_oMovement;
	
    //Timer
    protected Timer m_oDeadTimer;
    /// <summary>
    /// It is kept apart from the dead timer, and Die discards it before it starts the death
    /// countdown.
    /// </summary>
    protected Timer m_oFallTimer;
    protected bool m_bDead = false;

    //Enable flag
    private bool m_bActive = false;

    public bool IsDead { get { return m_bDead; } }
    public bool IsActiveCharacter { get { return m_bActive; } }


    #region MonoBehaviours
    protected override void  OnEnable()
    {
        MaskManager.OnGodModeStarted += this.GodModeStarted;
        MaskManager.OnGodModeFinished += this.GodModeFinished;

        GameManager.OnGameRestarted += this.GameRestarted;

        RespawnManager.OnRespawn += this.RestoreLastSpawnPointState;
        RespawnManager.OnSpawnPointFired += this.SpawnPointFired;

        //Listening to game state
        GameManager.OnGameStarted += Activate;
        GameManager.OnUnPause += Activate;

        GameManager.OnGameFinished += Deactivate;
        GameManager.OnGameStopped += Deactivate;
        GameManager.OnPause += Deactivate;

        // Without this check, a character enabled mid-game would stay inactive until the next
        // OnGameStarted or OnUnPause.
        if (GameManager.GameStarted)
            Activate();
    }

    protected override void  OnDisable()
    {
        MaskManager.OnGodModeStarted -= this.GodModeStarted;
        MaskManager.OnGodModeFinished -= this.GodModeFinished;
       
        GameManager.OnGameRestarted -= this.GameRestarted;

        RespawnManager.OnRespawn -= this.RestoreLastSpawnPointState;
        RespawnManager.OnSpawnPointFired -= this.SpawnPointFired;

        //Dejar de escchar estado del juego
        GameManager.OnGameStarted -= Activate;
        GameManager.OnUnPause -= Activate;

        GameManager.OnGameFinished -= Deactivate;
        GameManager.OnGameStopped -= Deactivate;
        GameManager.OnPause -= Deactivate;
    }

    protected override void Awake()
    {
        base.Awake();

        m_oMovement = gameObject.GetComponentInChildren<BaseMovement>();

        m_oDeadTimer = gameObject.AddComponent<Timer>();
        m_oFallTimer = gameObject.AddComponent<Timer>();

        if (m_oMovement == null)
        {
            Debug.LogWarning(gameObject.name + " - There's not Movement script on this gameobject!");
        }
       

    }

    protected override void Start()
    {
        base.Start();

        //Creacion de FSM
        CreateFSM();
    }
    #endregion

    protected override void GameRestarted()
    {
        base.GameRestarted();

        if(m_oMovement != null)
            m_oMovement.Reset();

        m_bDead         = false;
        
        // After a restart the character stays inactive until OnGameStarted or OnUnPause calls
        // Activate.
        Deactivate();
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();
    }

    protected override void SpawnPointFired()
    {
        base.SpawnPointFired();

        if (m_oMovement != null)
        {
           m_oMovement.SpawnPointFired(RespawnManager.GetLastSpawnPointPosition());
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if (m_oMovement != null)
        {
            m_oMovement.RestoreLastSpawnState();
        }

        m_bDead = false;
    }

    protected void ActivateCharacter()
    {
        m_bActive = true;
    }

    protected void DeactivateCharacter()
    {
        m_bActive = false;
    }

    #region Fall
    private void FallDeath()
    {
        Die(true);
    }
    #endregion

    #region FSM
    /// <summary>
    /// Registers the three base states with their enter, update and exit handlers. The only
    /// transition declared here is Boot to Idle; the Fall state is reached through GoToState in
    /// Fall().
    /// </summary>
    protected virtual void CreateFSM()
    {
        AddState(m_csFSM_Boot, Boot_Enter, Boot_Update, Boot_Exit);
        AddState(m_csFSM_Idle, Idle_Enter, Idle_Update, Idle_Exit);
        AddState(m_csFSM_Fall, Fall_Enter, Fall_Update, Fall_Exit);

        AddTransition(m_csFSM_Boot, m_csFSM_Idle, null);

        SetEntryState(m_csFSM_Boot);
    }

    protected virtual void Boot_Enter() { }
    protected virtual void Boot_Update() { }
    protected virtual void Boot_Exit() { }

    protected virtual void Fall_Enter()
    {
        if (OnFallEnter != null)
            OnFallEnter();

        // Arms the fall countdown with 1.0; when it completes, FallDeath calls Die(true).
        m_oFallTimer.Start(1.0f, FallDeath);
    }

    protected virtual void Fall_Update() { }

    protected virtual void Fall_Exit() { }

    protected virtual void Idle_Enter()
    {
        if (OnIdleEnter != null)
            OnIdleEnter();
    }

    protected virtual void Idle_Update() { }

    protected virtual void Idle_Exit()
    {
        if (OnIdleExit != null)
            OnIdleExit();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// La pelota tiene informacion extra, asi que se le deja un metodo virtual por si necesitas algo de la forma
    /// </summary>
    public virtual void Die(bool bForHeight = false)
    {          
        // The dead flag and the inactive state are set first, so IsDead and IsActiveCharacter are
        // already updated when OnWillDead handlers run.
        m_bDead = true;

        DeactivateCharacter();
        m_oFallTimer.Discard();
        m_oDeadTimer.Start(m_fTimeDead, FinishDead);

        if (OnWillDead != null)
            OnWillDead();
    }

    /// <summary>
    /// Sends this character into the fall state
    /// </summary>
    public virtual void Fall()
    {
        GoToState(m_csFSM_Fall);
    }

    protected virtual void FinishDead()
    {
        // The flag is cleared before OnDead fires, so handlers see IsDead as false while the
        // character is still inactive.
        m_bDead = false;
       
        if (OnDead != null)
            OnDead();
    }

    /// <summary>
    /// Runs on OnGameStarted and OnUnPause, and from OnEnable when the game is already running.
    /// </summary>
    protected virtual void Activate()
    {       
        ActivateCharacter();

        if (m_oMovement != null)
            m_oMovement.Activate();
    }

    protected virtual void Deactivate()
    {
        DeactivateCharacter();

        if (m_oMovement != null)
            m_oMovement.Deactivate();

    }

    #endregion

    public delegate void CharacterEvent();
}
