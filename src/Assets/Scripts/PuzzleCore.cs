/*
 * Runs the core of a pipe puzzle. The sun ray must stay on it for a warm-up time; then it starts
 * the initial pipe paths and the flow sound, and keeps them running for a fixed window in which
 * taps rotate waypoints. Path elements report arrivals through PathFinished, and reaching the
 * required count fades the core out and blocks input. It then chains timers through a completion
 * sound, a story event and, if enabled, an ascension effect on the FSMTrampController. The
 * animator's fade-out end calls Deactivate, which resets the network unless the puzzle was just
 * solved, and a saved flag restores the solved state at start.
 */
using LantaRa;
using LantaRa.InputSystem;
using System;
using PRIRALIX;
using UnityEngine;

public class PuzzleCore : SunReactiveElement
{
    #region Const
    /// <summary>
    /// Number of PathFinished calls needed to solve the puzzle; IsPuzzleSolved compares the counter
    /// against it exactly.
    /// </summary>
    private const int mk_iTotalPathToComplete = 4;
    /// <summary>
    /// SaveLoad key also read by WayPoint; a stored value of 1 means the puzzle was solved in an
    /// earlier session.
    /// </summary>
    private const string m_ksFinalPuzzle = "FinalPuzzle";
    private const String mk_sPuzzleCompleteSound = "sfx_objects_pipePuzzle_complete";
    private const String mk_sCrystalHitSound = "sfx_objects_pipePuzzle_crystalHit";
    private const String mk_sPuzzleFlowSound = "sfx_objects_pipePuzzle_waterFlow";
    #endregion

    #region Inspector
    /// <summary>
    /// Delays in seconds for the three timer steps after solving: before the story starts, after it
    /// ends, and between the ascension SFX and the ascension itself.
    /// </summary>
    [Header("Puzzle solved tuning")]
    [SerializeField]
    private float m_fWaitAfterPuzzleSolved			= 5f;
    [SerializeField]
    private float m_fWaitAfterStory					  = 5f;
    [SerializeField]
    private float m_fWaitAfterStartSFX				  = 2f;

    [Header("Puzzle Links")]
    [SerializeField]
    private LayerMask m_iWayPointLayer				  = default(LayerMask);
    [SerializeField]
    private SunRay m_oSunRay							      = null;
    [SerializeField]
    private StoryEvent m_oStoryEvent					  = null;
    [SerializeField]
    private Animator m_oAnimator						    = null;
    [SerializeField]
    private WayPoint[] m_aoWaypoints					  = null;
    [SerializeField]
    private PathElement[] m_aoInitialPaths			  = null;
    /// <summary>
    /// Index-matched with m_aoInitialPaths: entry i gives the direction of path i, so it must be at
    /// least as long.
    /// </summary>
    [SerializeField]
    private bool[] m_abInitialPathsForward			  = null;
    [SerializeField]
    private WayPointSpeedChanger[] m_aoWaypointsSpeedChanger = null;

    [Header("Tuning")]
    [SerializeField]
    private float m_fInitialSpeed 					    = 1f;
    /// <summary>
    /// Seconds of continuous sun contact needed before the paths start.
    /// </summary>
    [SerializeField]
    private float m_fTimeBeforeActivate				  = 1f;
    /// <summary>
    /// Seconds the flow runs after activation before the core fades out on its own.
    /// </summary>
    [SerializeField]
    private float m_fActivationTime 				    = 5f;

    [Header("Ascension")]
    [SerializeField]
    private bool m_bAscensionToFinalBossArea		   = false;
    [SerializeField]
    private FSMTrampController m_oTrampController		 = null;
    [SerializeField]
    private SFXManager m_oSFXManager				       = null;
    [SerializeField]
    private SpawnPoint m_oLastSpawnPointInFinalBossArea = null;
    [SerializeField]
    private SpawnPoint m_oSpawnPointInTreeOfLife	   = null;

    [SerializeField]
    private GUI_BlackBands m_oBlackBands			      = null;
    #endregion

    #region Public Events
    /// <summary>
    /// Raised from CheckAscension, both at the end of the solve sequence and on respawn at the
    /// final boss area, and only when m_bAscensionToFinalBossArea is set.
    /// </summary>
    public Action OnAscensionToFinalBossArea		= null;
    public Action OnPuzzleFinished					= null;
    #endregion
    #region Private Attributes
    private Timer m_oTimer							        = null;

    private AudioFade m_oFlowAudioFade				      = null;

    /// <summary>
    /// One timer for two phases: it counts sun contact up to m_fTimeBeforeActivate, is zeroed on
    /// activation, then counts the activation window up to m_fActivationTime.
    /// </summary>
    private float m_fTimeElpsed						        = 0f;
    private int m_iTotalPathFinished				      = 0;
    private bool m_bHit								          = false;
    private bool m_bActivated						        = false;
    private bool m_bFinished						        = false;
    private bool m_bFadeOutTriggered				      = false;

    /// <summary>
    /// When false, the next Deactivate leaves the paths running and keeps the finished-path count;
    /// PathFinished clears it on solve and Deactivate sets it back.
    /// </summary>
    private bool m_bStopOrResetFinished 		      = true;

    /// <summary>
    /// The first OnFadeOutFinished callback is ignored; Deactivate clears this flag on that call
    /// and returns.
    /// </summary>
    private bool m_bDiscardDeactivateFirstTime = true;

    private int m_iFadeInTriggerHash				= Animator.StringToHash( "FadeIn" );
    private int m_iFadeOutTriggerHash				= Animator.StringToHash( "FadeOut" );
    private int m_iLoopTriggerHash					= Animator.StringToHash( "Loop" );

    /// <summary>
    /// OnEnable and OnDisable subscribe through it without a null check, so the animator's
    /// controller must contain this state behaviour.
    /// </summary>
    private BootPuzzleCoreMachineState m_oBootPuzzleCoreMachineState = null;
    #endregion

    #region MonoBehaviour Implementation
    protected override void Awake ()
    {
        base.Awake();
			
        m_oFlowAudioFade							          = gameObject.AddComponent<AudioFade>();
        m_oTimer									              = gameObject.AddComponent<Timer>();
        m_oBootPuzzleCoreMachineState				  = m_oAnimator.GetBehaviour<BootPuzzleCoreMachineState>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        m_oBootPuzzleCoreMachineState.OnFadeOutFinished	  += Deactivate;
        // Tap-up touches in GODSTATE go to SelectWayPoint for as long as the core is enabled.
        InputSystem.InputDispatcher.RegisterTo( eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.TOUCH, SelectWayPoint );
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        m_oBootPuzzleCoreMachineState.OnFadeOutFinished	  -= Deactivate;
        InputSystem.InputDispatcher.DeregisterTo( eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.TOUCH, SelectWayPoint );
    }
        
    protected override void Start ()
    {
        base.Start();
			
        // Restoring a solved puzzle. Setting the counter to the total makes IsPuzzleSolved true,
        // so HitBySun ignores the sun, and restarting the initial paths lights the network;
        // WayPoint skips its delays under the same flag.
        if ( SaveLoad.GetInt( m_ksFinalPuzzle, 0 ) == 1 )
        {
            m_iTotalPathFinished = mk_iTotalPathToComplete;
            InitializePaths();
        }
    }
        
    protected override void Update ()
    {
        // After the solve, or while a fade-out is pending, nothing is polled; Deactivate clears
        // both flags.
        if ( m_bFinished == true || m_bFadeOutTriggered == true )
        {
            return;
        }

        // Example with defaults: after 1 s of contact the core activates, and 5 s of Update time
        // later it fades out unless four paths finished first.
        if ( m_bActivated == true )
        {
            m_fTimeElpsed							    += Time.deltaTime;
            if ( m_fTimeElpsed >= m_fActivationTime )
            {
                m_bFadeOutTriggered					= true;

                m_oAnimator.SetTrigger( m_iFadeOutTriggerHash );
            }
        }
        else if ( m_bHit == true )
        {
            // Still warming up: HitBySun only ever sets m_bHit, so each frame re-polls the ray and
            // fades out as soon as contact is lost, abandoning the warm-up.
            m_bHit									        = m_oSunRay.IsObjectHitBySun( gameObject );
            if ( m_bHit == false )
            {
                m_bFadeOutTriggered					= true;

                m_oAnimator.SetTrigger( m_iFadeOutTriggerHash );
            }
        }
    }
    #endregion

    /// <summary>
    /// Called once per path that delivers flow to its end. Because of the equality test, only the
    /// call that makes the count exactly four starts the completion sequence.
    /// </summary>
    public void PathFinished()
    {
        m_iTotalPathFinished						    += 1;
        if (m_iTotalPathFinished == mk_iTotalPathToComplete)
        {
            if (m_bFadeOutTriggered == false)
            {
                m_bFadeOutTriggered					= true;
                m_oAnimator.SetTrigger( m_iFadeOutTriggerHash );
            }

            // Keeps the Deactivate fired at the end of this fade-out from stopping the paths and
            // zeroing the counter, so the solved network stays lit and IsPuzzleSolved stays true.
            m_bStopOrResetFinished					= false;

            m_oSun.ForceDeselection();
            m_oSunRay.DiscardRay();
            InputSystem.DeactivateInput();

            // First link of a timer chain: PuzzleFinished, story, StoryFinished,
            // ExecuteSFXAscension, ExecuteAscension.
            m_oTimer.Start( m_fWaitAfterPuzzleSolved, PuzzleFinished );
            if ( OnPuzzleFinished != null )
            {
                OnPuzzleFinished();
            }
        }
    }

    private void PuzzleFinished()
    {
        m_bFinished									        = true;

        AudioManager.Play3DSoundAtPosition( mk_sPuzzleCompleteSound, transform.position );

        MaskManager.HumanState();
        // Subscribed for one story only; StoryFinished removes the handler before starting the
        // next timer.
        m_oStoryEvent.OnStoryFinished			  += StoryFinished;
        m_oStoryEvent.StartSotry();
    }

    private void StoryFinished()
    {
        m_oStoryEvent.OnStoryFinished		  -= StoryFinished;
        m_oTimer.Start( m_fWaitAfterStory, ExecuteSFXAscension );
    }

    private void ExecuteSFXAscension()
    {
        // Without the ascension flag the chain ends here, after the story.
        if ( m_bAscensionToFinalBossArea == true )
        {
            if ( m_oBlackBands != null )
            {
                m_oBlackBands.Show();
            }

            if ( m_oSFXManager != null )
            {
                m_oSFXManager.Play( SFXEnum.ASCENSION, m_oTrampController.transform.position, m_oTrampController.transform, false );
            }

            CheckAscension();

            if ( m_oTrampController != null )
            {
                m_oTrampController.StopMove();
            }


            // ExecuteAscension follows after m_fWaitAfterStartSFX seconds on the same Timer
            // component.
            m_oTimer.Start( m_fWaitAfterStartSFX, ExecuteAscension );
        }
    }

    private void CheckAscension()
    {
        if ( m_bAscensionToFinalBossArea == true && OnAscensionToFinalBossArea != null )
        {
            OnAscensionToFinalBossArea();
        }
    }

    private void ExecuteAscension()
    {
        if ( m_oTrampController != null )
        {
            m_oTrampController.ExecuteAscension();
        }
    }
        
    private void SelectWayPoint(Vector3 v3Point, int iID)
    {
        // Raycast from the tap point up to 100 units against m_iWayPointLayer only; a miss gives
        // null and the tap is ignored.
        WayPoint oWayPoint						        = Misc.GetSelectedObject<WayPoint>(v3Point, m_iWayPointLayer, 100f);
        if ( oWayPoint != null )
        {
            oWayPoint.Rotate();
        }
    }

    #region SunReactiveElement Implementation
    /// <summary>
    /// Meant to be called once per frame while the ray touches the core, since the warm-up adds
    /// Time.deltaTime per call. It is ignored while flowing, once solved, or while a fade-out is
    /// pending.
    /// </summary>
    public override void HitBySun( Vector3 vHitPoint )
    {
        if ( m_bActivated == true || IsPuzzleSolved == true || m_bFadeOutTriggered == true )
        {
            return;
        }

        // Only the first contact after a reset starts the fade-in animation.
        if ( m_bHit == false )
        {
            m_oAnimator.SetTrigger( m_iFadeInTriggerHash );
        }

        if ( m_fTimeElpsed < m_fTimeBeforeActivate )
        {
            m_fTimeElpsed							    += Time.deltaTime;
            if ( m_fTimeElpsed >= m_fTimeBeforeActivate  )
            {
                InitializePaths();

                // Zeroing here lets the same field count the activation window in Update.
                m_fTimeElpsed						    = 0f;

                // A fresh activation counts finished paths from zero.
                m_iTotalPathFinished					= 0;
                m_bActivated							  = true;

                AudioManager.Play3DSoundAtPosition( mk_sCrystalHitSound, transform.position );
                m_oFlowAudioFade.PlayAndFadeIn( mk_sPuzzleFlowSound, transform.position, false );

                m_oAnimator.SetTrigger( m_iLoopTriggerHash );
            }
        }

        // Set after the checks so that the first call still sees false and fires FadeIn.
        m_bHit									  = true;
    }
    #endregion

    private void InitializePaths()
    {
        // Each initial path i starts at m_fInitialSpeed in the direction
        // m_abInitialPathsForward[i].
        for (int i = 0; i < m_aoInitialPaths.Length; ++i)
        {
            m_aoInitialPaths[i].Execute( m_fInitialSpeed, m_abInitialPathsForward[i] );
        }
    }

    protected override void GameRestarted ()
    {
        base.GameRestarted();

        // A restart while flowing fades the core out; Deactivate then resets the network when the
        // animation ends.
        if ( m_bActivated == true && m_bFadeOutTriggered == false )
        {
            m_bFadeOutTriggered						= true;
            m_oAnimator.SetTrigger( m_iFadeOutTriggerHash );
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        // Respawning at the final boss area replays only the ascension event, not the timer chain.
        if ( m_oLastSpawnPointInFinalBossArea != null && RespawnManager.IsLastSpawnPoint( m_oLastSpawnPointInFinalBossArea ) == true )
        {
            CheckAscension();
        }

        // Respawning at m_oSpawnPointInTreeOfLife with the puzzle saved as solved blocks input and
        // goes straight to the ascension step, skipping the story.
        if ( m_oSpawnPointInTreeOfLife != null && RespawnManager.IsLastSpawnPoint( m_oSpawnPointInTreeOfLife ) == true && SaveLoad.GetInt( m_ksFinalPuzzle, 0 ) == 1 )
        {
            InputSystem.DeactivateInput();
            ExecuteSFXAscension();
        }
    }

    protected override void SpawnPointFired ()
    {
        base.SpawnPointFired ();

        // Same check as in RestoreLastSpawnPointState, run when a spawn point fires.
        if ( m_oSpawnPointInTreeOfLife != null && RespawnManager.IsLastSpawnPoint( m_oSpawnPointInTreeOfLife ) == true && SaveLoad.GetInt( m_ksFinalPuzzle, 0 ) == 1 )
        {
            InputSystem.DeactivateInput();
            ExecuteSFXAscension();
        }
    }

    /// <summary>
    /// Handler for the animator's fade-out end; after the first call it returns the core to idle so
    /// the sun can start it again. Waypoints are stopped with StopFromCore, which does not cascade,
    /// because this loop reaches every waypoint itself.
    /// </summary>
    private void Deactivate()
    {
        if ( m_bDiscardDeactivateFirstTime == true )
        {
            m_bDiscardDeactivateFirstTime			= false;
            return;
        }
		
        Debug.Log( "Deactivate " + m_bStopOrResetFinished );
        if ( m_bStopOrResetFinished == true )
        {
            for (int i = 0; i < m_aoWaypoints.Length; ++i)
            {
                m_aoWaypoints[i].StopFromCore();
            }

            for (int i = 0; i < m_aoWaypointsSpeedChanger.Length; ++i)
            {
                m_aoWaypointsSpeedChanger[i].Stop();
            }

            for (int i = 0; i < m_aoInitialPaths.Length; ++i)
            {
                m_aoInitialPaths[i].StopAndReset();
            }
        }

        m_fTimeElpsed								  = 0f;
        m_bActivated								  = false;
        if ( m_bStopOrResetFinished == true )
        {
            m_iTotalPathFinished					= 0;
        }
        m_bFinished									  = false;
        m_bHit										    = false;
        m_bFadeOutTriggered							= false;

        m_oFlowAudioFade.FadeOutAndStop();

        // Re-armed so that the next fade-out, for example the activation window expiring, does a
        // full reset.
        m_bStopOrResetFinished						= true;
    }

    public override bool CanManipulateCollider()
    {
        return false;
    }

    #region Properties
    /// <summary>
    /// True only when the counter equals four exactly, set either by PathFinished or by Start from
    /// the save.
    /// </summary>
    public bool IsPuzzleSolved
    {
        get
        {
            return m_iTotalPathFinished == mk_iTotalPathToComplete;
        }
    }
    #endregion
}
