/*
 * String-keyed finite state machine for MonoBehaviours: a subclass registers states with optional
 * enter, update and exit handlers, then the allowed transitions between them, then picks an entry
 * state. Update runs the current state's update handler each frame. GoToState moves only along a
 * registered transition, calling the old state's exit, the transition handler and the new state's
 * enter in that order; ResetAndGoToState jumps to any registered state without exit or transition
 * handlers. Unknown names and duplicate registrations are logged and the call returns with the
 * machine unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class FSM : MonoBehaviour
{
    #region Attributes, properties

    protected FSM_State m_oCurrentState = null;
    /// <summary>
    /// State names are unique because AddState refuses duplicates.
    /// </summary>
    private Dictionary<string, FSM_State> m_oaFSMStates = new Dictionary<string, FSM_State>();
    #endregion

    #region Private funcitons

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {
        // No handler runs until SetEntryState or ResetAndGoToState has chosen a state.
        if (m_oCurrentState != null)
        {
            m_oCurrentState.Update();
        }
    }

    /// <summary>
    /// Enters the named state without exiting any current one, so if a state is already current its
    /// exit handler is skipped.
    /// </summary>
    protected void SetEntryState(string sEntryState)
    {
        if (!m_oaFSMStates.ContainsKey(sEntryState))
        {
            Debug.LogError("FSM SetEntryState Error - Missing state " + sEntryState);
            return;
        }

        m_oCurrentState = m_oaFSMStates[sEntryState];
        m_oCurrentState.Enter();
    }

    protected void GoToState(string sNextSate)
    {
        if (!m_oaFSMStates.ContainsKey(sNextSate))
        {
            Debug.LogError("FSM GoToState Error - Missing state " + sNextSate);
            return;
        }

        // m_oCurrentState is used without a null check, so GoToState requires a current state set
        // by SetEntryState or ResetAndGoToState.
        if (!m_oCurrentState.m_aoTransition.ContainsKey(sNextSate))
        {
            Debug.LogError("FSM GoToState Error - Missing transition from state " + m_oCurrentState.m_sStateName + " to state " + sNextSate);
            return;
        }

        // Exit runs while the old state is still current, so IsInState inside an exit or
        // transition handler reports the old state; only the enter handler sees the new one.
        m_oCurrentState.Exit();
        m_oCurrentState.m_aoTransition[sNextSate].ExecuteTransition();
        m_oCurrentState = m_oaFSMStates[sNextSate];
        m_oCurrentState.Enter();
    }

    /// <summary>
    /// Needs no transition from the current state and works with no current state at all; the
    /// current state's exit and any transition handler are skipped.
    /// </summary>
    protected void ResetAndGoToState(string sNextState)
    {
        if (!m_oaFSMStates.ContainsKey(sNextState))
        {
            Debug.LogError("FSM GoToState Error - Missing state " + sNextState);
            return;
        }

        m_oCurrentState = m_oaFSMStates[sNextState];
        m_oCurrentState.Enter();
    }

    /// <summary>
    /// Applies the same checks as GoToState but returns false instead of logging, including when no
    /// state is current.
    /// </summary>
    protected bool IsTransitionPermitted(string sNextSate)
    {
        if (m_oCurrentState != null &&
            m_oaFSMStates.ContainsKey(sNextSate) &&
            m_oCurrentState.m_aoTransition.ContainsKey(sNextSate))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handlers default to null; adding null to an event leaves it empty, and Enter, Update and
    /// Exit check for that before invoking.
    /// </summary>
    protected void AddState(string sStateName, FSMStateEvent oOnEnter = null, FSMStateEvent oOnUpdate = null, FSMStateEvent oOnExit = null)
    {
        if (m_oaFSMStates.ContainsKey(sStateName))
        {
            Debug.LogError("FSM AddState Error - Duplicated state " + sStateName + " added to the same class");
            return;
        }

        FSM_State oFSMState = new FSM_State();
        oFSMState.OnStateEnter += oOnEnter;
        oFSMState.OnStateUpdate += oOnUpdate;
        oFSMState.OnStateExit += oOnExit;
        oFSMState.m_aoTransition = new Dictionary<string, FSM_Transition>();
        oFSMState.m_sStateName = sStateName;

        m_oaFSMStates.Add(sStateName, oFSMState);
    }

    /// <summary>
    /// Both states must already exist, so all AddState calls must come before the AddTransition
    /// calls that use them. A state may transition to itself, in which case GoToState runs its
    /// exit, the transition and its enter again.
    /// </summary>
    protected void AddTransition(string sFromState, string sToState, FSMTransitionEvent oOnTransition = null)
    {
        if (!m_oaFSMStates.ContainsKey(sFromState) ||
            !m_oaFSMStates.ContainsKey(sToState))
        {
            Debug.LogError("FSM AddTransition Error - FromState or ToState doesn't exist");
            return;
        }

        m_oaFSMStates[sFromState].AddTransition(sToState, m_oaFSMStates[sToState], oOnTransition);
    }

    /// <summary>
    /// Compares the stored state with the current one by reference; an unknown name gives false.
    /// </summary>
    protected bool IsInState(string sStateName)
    {
        if (m_oaFSMStates.ContainsKey(sStateName) && (m_oaFSMStates[sStateName] == m_oCurrentState))
        {
            return true;
        }

        return false;
    }

    #endregion

    #region Public functions
    public delegate void FSMStateEvent();
    public delegate void FSMTransitionEvent();
    #endregion

    #region Events
    public class FSM_State
    {
        public event FSMStateEvent OnStateEnter;
        public event FSMStateEvent OnStateUpdate;
        public event FSMStateEvent OnStateExit;
        public Dictionary<string, FSM_Transition> m_aoTransition;
        public string m_sStateName;
        /// <summary>
        /// A second transition to the same target is logged and ignored, keeping the first handler.
        /// </summary>
        public void AddTransition(string sToState, FSM_State oToState, FSMTransitionEvent oOnTransition)
        {
            if (m_aoTransition.ContainsKey(sToState))
            {
                Debug.LogError("FSM AddTransition Error - Duplicated transition " + sToState);
                return;
            }

            FSM_Transition oTransition = new FSM_Transition();
            oTransition.m_oNextState = oToState;
            oTransition.OnTrasition += oOnTransition;

            m_aoTransition.Add(sToState, oTransition);
        }

        public void Enter() { if (OnStateEnter != null) { OnStateEnter(); } }

        public void Exit() { if (OnStateExit != null) { OnStateExit(); } }

        public void Update() { if (OnStateUpdate != null) { OnStateUpdate(); } }
    }

    public class FSM_Transition
    {
        public FSM_State m_oNextState;
        public event FSMTransitionEvent OnTrasition;
        public void ExecuteTransition() { if (OnTrasition != null) { OnTrasition(); } }
    }
    #endregion
}
