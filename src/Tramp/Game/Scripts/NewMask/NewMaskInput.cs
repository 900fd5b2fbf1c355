using LantaRa;
using LantaRa.InputSystem;
using UnityEngine;

/// <summary>
/// The player's switch into and out of God mode. On foot, pressing the Tramp (finger or mouse) starts the
/// transition to God mode, which releasing on the Tramp completes; the MASK command does it at once. In God mode,
/// a tap on the Tramp or the MASK command goes back to the human state. The switch works once the mask is caught,
/// while the Tramp's state allows it (TransitionToFromGodEnabled) and no story overrides it.
/// </summary>
public class NewMaskInput : GameComponent
{
    #region Attributes, properties
    /// <summary>
    /// How far from the camera the Tramp can be pressed.
    /// </summary>
    [SerializeField]
    private float m_fMaxSelectionDistance = 300.0f;

    private bool m_bMaskInputActive = false;
    private bool m_bTransitionToFromGodEnabled = false;
    private bool m_bOverrideTransitionToFromGodEnabled = true;
    private bool m_bInTransitionToGodState = false;
    private int m_iSelectionID = -1;

    /// <summary>
    /// Whether the Tramp's state allows going into or out of God mode (set by the states that allow it).
    /// </summary>
    public bool TransitionToFromGodEnabled
    {
        get { return m_bTransitionToFromGodEnabled; }
        set
        {
            m_bTransitionToFromGodEnabled = value;
            if (!value)
            {
                CancelTransition();
            }
        }
    }

    /// <summary>
    /// False forbids the switch whatever the Tramp's state (a story being told).
    /// </summary>
    public bool OverrideTransitionToFromGodEnabled
    {
        set
        {
            m_bOverrideTransitionToFromGodEnabled = value;
            if (!value)
            {
                CancelTransition();
            }
        }
    }

    /// <summary>
    /// True while the player presses the Tramp to put the mask on: the Tramp neither moves nor jumps.
    /// </summary>
    public bool IsInTransitionToGodState
    {
        get { return m_bInTransitionToGodState; }
    }

    private bool CanSwitch
    {
        get { return m_bMaskInputActive && m_bTransitionToFromGodEnabled && m_bOverrideTransitionToFromGodEnabled && !Paused; }
    }
    #endregion

    #region Unity functions
    protected override void Start()
    {
        base.Start();

        if (SaveLoad.GetInt(Savenames.FirstMaskCatched, 0) == 1)
        {
            m_bMaskInputActive = true;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        InputSystem.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.TOUCH, TrampPressed);
        InputSystem.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.UP, eInputCommand.TOUCH, TrampReleased);
        InputSystem.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.MASK, MaskOnCommand);
        InputSystem.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.TOUCH, TrampTapped);
        InputSystem.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.MASK, MaskOffCommand);

        InputSystem.OnStateChanged += CancelTransition;
        InputSystem.OnInputDeactivate += CancelTransition;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        InputSystem.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.TOUCH, TrampPressed);
        InputSystem.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.UP, eInputCommand.TOUCH, TrampReleased);
        InputSystem.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.MASK, MaskOnCommand);
        InputSystem.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.TOUCH, TrampTapped);
        InputSystem.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.MASK, MaskOffCommand);

        InputSystem.OnStateChanged -= CancelTransition;
        InputSystem.OnInputDeactivate -= CancelTransition;

        CancelTransition();
    }
    #endregion

    #region Public functions
    /// <summary>
    /// The mask is caught: the player may switch to God mode from now on.
    /// </summary>
    public void ActivateMaskInput()
    {
        m_bMaskInputActive = true;
    }

    /// <summary>
    /// Leaves God mode.
    /// </summary>
    public void GoToHumanState()
    {
        CancelTransition();

        if (MaskManager.IsInGodState)
        {
            MaskManager.HumanState();
        }
    }

    /// <summary>
    /// Whether a screen position points at the Tramp.
    /// </summary>
    public bool IsTrampSelected(Vector3 v3ScreenPosition)
    {
        Camera oCamera = Camera.main;
        Transform oTramp = TrampTransform;
        if (oCamera == null || oTramp == null)
        {
            return false;
        }

        Ray oRay = oCamera.ScreenPointToRay(v3ScreenPosition);
        RaycastHit[] aoHits = Physics.RaycastAll(oRay.origin, oRay.direction, m_fMaxSelectionDistance);
        for (int i = 0; i < aoHits.Length; i++)
        {
            Transform oHit = aoHits[i].collider.transform;
            if (oHit == oTramp || oHit.IsChildOf(oTramp))
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Private functions
    private void GoToGodState()
    {
        CancelTransition();

        if (!MaskManager.IsInGodState)
        {
            MaskManager.GodState();
        }
    }

    private void CancelTransition()
    {
        m_bInTransitionToGodState = false;
        m_iSelectionID = -1;
    }

    private void TrampPressed(Vector3 v3ScreenPosition, int iID)
    {
        if (m_iSelectionID == -1 && CanSwitch && IsTrampSelected(v3ScreenPosition))
        {
            m_iSelectionID = iID;
            m_bInTransitionToGodState = true;
        }
    }

    private void TrampReleased(Vector3 v3ScreenPosition, int iID)
    {
        if (m_bInTransitionToGodState && iID == m_iSelectionID)
        {
            if (CanSwitch && IsTrampSelected(v3ScreenPosition))
            {
                GoToGodState();
            }
            else
            {
                CancelTransition();
            }
        }
    }

    private void MaskOnCommand(Vector3 v3Position, int iID)
    {
        if (CanSwitch)
        {
            GoToGodState();
        }
    }

    private void TrampTapped(Vector3 v3ScreenPosition, int iID)
    {
        if (CanSwitch && IsTrampSelected(v3ScreenPosition))
        {
            GoToHumanState();
        }
    }

    private void MaskOffCommand(Vector3 v3Position, int iID)
    {
        if (CanSwitch)
        {
            GoToHumanState();
        }
    }
    #endregion
}
