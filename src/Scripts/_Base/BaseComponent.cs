/*
 * Base class for scene behaviours that reach the shared managers through a Keeper reference and
 * react to their events. Each manager property forwards to the matching Keeper property, so it
 * throws NullReferenceException when no Keeper is assigned or found. OnEnable subscribes the
 * virtual handlers to mask, game and respawn events and OnDisable removes the same set, so
 * subclasses receive these events by overriding the handlers. An override of Awake, OnEnable or
 * OnDisable that skips the base call loses the Keeper fallback or the subscriptions.
 */
using UnityEngine;

using PRIRALIX;

public class BaseComponent : MonoBehaviour
{
    #region Structs and enumerations
    #endregion

    #region Attributes, properties

    protected RespawnManager RespawnManager
    {
        get { return m_oKeeper.RespawnManager; }
    }

    protected GameManager GameManager
    {
        get { return m_oKeeper.GameManager; }
    }

    protected MaskManager MaskManager
    {
        get { return m_oKeeper.MaskManager; }
    }

    protected GPowerManager GPManager
    {
        get { return m_oKeeper.GPManager; }
    }

    protected SFXManager SFXManager
    {
        get { return m_oKeeper.SFXManager; }
    }

    public FSMTrampController TrampController    
    {
        get { return m_oKeeper.TrampController; }
    }

    public Transform TrampTransform
    {
        get { return m_oKeeper.TrampTransform; }
    }

    public LantaRa.InputSystem.InputManager InputSystem
    {
        get { return m_oKeeper.InputSystem; }
    }

    public JoystickNavigation JoystickNavigation
    {
        get { return m_oKeeper.JoystickNavigation; }
    }

    [SerializeField]
    protected Keeper m_oKeeper;

    protected bool Paused
    {
        get { return m_bPaused; }
    }
    private bool m_bPaused = false;
    #endregion
    #region Private funcitons
    /// <summary>
    /// Falls back to the first Keeper in the scene, with a warning, when the Inspector field is
    /// empty. Unity calls Awake before OnEnable on the same object, so the Keeper is resolved
    /// before the subscriptions need it.
    /// </summary>
    protected virtual void Awake()
    {
        if (m_oKeeper == null)
        {
            Debug.LogWarning("GameObject: " + name + " has no Keeper");
            m_oKeeper = FindObjectOfType<Keeper>();
        }
    }

    protected virtual void Start()
    {

    }

    /// <summary>
    /// Needs every manager referenced by the Keeper; a null one throws here and skips the remaining
    /// subscriptions.
    /// </summary>
    protected virtual void OnEnable()
    {
        MaskManager.OnGodModeStarted += GodModeStarted;
        MaskManager.OnGodModeFinished += GodModeFinished;

        GameManager.OnGameStarted += GameStarted;
        GameManager.OnGameFinished += GameFinished;
        GameManager.OnGameStopped += GameStopped;
        GameManager.OnGameRestarted += GameRestarted;
        GameManager.OnPause += Pause;
        GameManager.OnUnPause += UnPause;

        RespawnManager.OnRespawn += RestoreLastSpawnPointState;
        RespawnManager.OnSpawnPointFired += SpawnPointFired;
    }

    /// <summary>
    /// Removes exactly the handlers OnEnable added, so managers stop calling a disabled or
    /// destroyed component.
    /// </summary>
    protected virtual void OnDisable()
    {
        MaskManager.OnGodModeStarted -= GodModeStarted;
        MaskManager.OnGodModeFinished -= GodModeFinished;

        GameManager.OnGameStarted -= GameStarted;
        GameManager.OnGameFinished -= GameFinished;
        GameManager.OnGameStopped -= GameStopped;
        GameManager.OnGameRestarted -= GameRestarted;
        GameManager.OnPause -= Pause;
        GameManager.OnUnPause -= UnPause;

        RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
        RespawnManager.OnSpawnPointFired -= SpawnPointFired;
    }
    #endregion
    #region Public functions
    #endregion
    #region Events
    protected virtual void GameStarted() { }

    protected virtual void GameFinished() { }

    protected virtual void GameStopped() { }

    protected virtual void GameRestarted() { }

    /// <summary>
    /// Overrides should call the base so Paused stays in step with the game manager.
    /// </summary>
    protected virtual void Pause()
    {
        m_bPaused = true;
    }

    protected virtual void UnPause()
    {
        m_bPaused = false;
    }

    protected virtual void GodModeStarted() { }

    protected virtual void GodModeFinished() { }

    protected virtual void SpawnPointFired() { }

    protected virtual void RestoreLastSpawnPointState() { }

    
    /// <summary>
    /// Empty by default; GameComponentReset overrides it to restore its starting pose.
    /// </summary>
    public virtual void ResetComponent() { }
    #endregion
}
