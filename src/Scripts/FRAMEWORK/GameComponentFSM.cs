/*
 * A string-keyed finite state machine for GameComponent subclasses. A subclass first registers
 * states with optional enter, update and exit callbacks, then registers the allowed transitions
 * between them, and finally picks a start state. A state change runs the old state's exit and the
 * transition callback at once, but defers the new state's enter to the next Update, leaving the
 * machine "in transition" for that frame. A second change requested in that window is stored and
 * applied on a later Update. Otherwise Update calls the current state's update callback once per
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameComponentFSM : GameComponent
{
	public class FSM_Transition
	{
		/// <summary>
		/// Filled by AddTransition, although GoToState looks up the target by name in the machine's
		/// state table instead.
		/// </summary>
		public GameComponentFSM.FSM_State m_oNextState;
		
		public event GameComponentFSM.FSMTransitionEvent OnTrasition;
		
		public void ExecuteTransition()
		{
			if (OnTrasition != null)
			{
				OnTrasition();
			}
		}
	}
	
	public class FSM_State
	{
		public event GameComponentFSM.FSMStateEvent OnStateEnter;
		
		public event GameComponentFSM.FSMStateEvent OnStateUpdate;
		
		public event GameComponentFSM.FSMStateEvent OnStateExit;
		
		/// <summary>
		/// Keyed by destination state name, so each state has at most one transition to a given
		/// destination.
		/// </summary>
		public Dictionary<string, GameComponentFSM.FSM_Transition> m_aoTransition;
		
		public string m_sStateName;
		
		public void AddTransition(string sToState, GameComponentFSM.FSM_State oToState, GameComponentFSM.FSMTransitionEvent oOnTransition)
		{
			// A duplicate destination is logged and the first transition and its callback are
			// kept.
			if (m_aoTransition.ContainsKey(sToState))
			{
				Debug.LogError("FSM AddTransition Error - Duplicated transition " + sToState);
				return;
			}

			GameComponentFSM.FSM_Transition nTransition = new GameComponentFSM.FSM_Transition();
			nTransition.m_oNextState = oToState;
			// Adding a null callback leaves the event empty, so ExecuteTransition then does
			// nothing.
			nTransition.OnTrasition += oOnTransition;
			
			m_aoTransition.Add(sToState, nTransition);
		}
		
		public void Enter()
		{
			if (OnStateEnter != null)
			{
				OnStateEnter();
			}
		}
		
		public void Exit()
		{
			if (OnStateExit != null)
			{
				OnStateExit();
			}
		}

		public void Update()
		{
			if (OnStateUpdate != null)
			{
				OnStateUpdate();
			}
		}
	}
	
	/// <summary>
	/// Null until SetEntryState or ResetAndGoToState runs; Update does nothing while it is null,
	/// and GoToState reads it, so a start state must be set first.
	/// </summary>
	protected GameComponentFSM.FSM_State m_oCurrentState;

	/// <summary>
	/// True from the moment GoToState switches m_oCurrentState until the next Update calls its
	/// Enter.
	/// </summary>
	private bool m_bNeedToCallStateEnter = false;
	
	[SerializeField]
	protected bool m_bDebugFSM = false;
	
	private Dictionary<string, GameComponentFSM.FSM_State> m_oaFSMStates = new Dictionary<string, GameComponentFSM.FSM_State>();
	
	/// <summary>
	/// Empty when no deferred state change is pending.
	/// </summary>
	private string m_sNextStateToForce = string.Empty;
	
	/// <summary>
	/// Name of the state left by the last immediate change, used in warnings and to drop a request
	/// that would bounce straight back.
	/// </summary>
	private string m_sPrevoiusState = string.Empty;

	public delegate void FSMStateEvent();
	
	public delegate void FSMTransitionEvent();

	protected override void Update()
	{
		base.Update();

		if (m_oCurrentState != null)
		{
			// Steps are spread across frames. If GoToState("B") from A and then GoToState("C") run
			// in frame N, frame N+1 enters B, frame N+2 changes from B to C, and frame N+3 enters
			// C. B's update callback does not run in between.
			if (m_bNeedToCallStateEnter == true)
			{
				m_oCurrentState.Enter();
				m_bNeedToCallStateEnter = false;
			}
			else if (m_sNextStateToForce != string.Empty)
			{
				// Re-validated against the now-current state's transitions; if the transition is
				// missing, the error is logged and the pending request is still cleared.
				GoToState(m_sNextStateToForce);
				m_sNextStateToForce = string.Empty;
			}
			else
			{
				m_oCurrentState.Update();
			}
		}
	}

	/// <summary>
	/// Enters immediately without calling any exit or transition callback, and leaves any stored
	/// forced state untouched.
	/// </summary>
	protected void SetEntryState(string sEntryState)
	{
		if (m_oaFSMStates.ContainsKey(sEntryState) == false)
		{
			Debug.LogError("FSM SetEntryState Error - Missing state " + sEntryState);
			return;
		}

		m_oCurrentState = m_oaFSMStates[sEntryState];
		m_bNeedToCallStateEnter = false;
		m_oCurrentState.Enter();	
	}
	
	protected void GoToState(string sNextSate)
	{
		if (m_oaFSMStates.ContainsKey(sNextSate) == false)
		{
			Debug.LogError("FSM GoToState Error - Missing state " + sNextSate);
			return;
		}

		// The transition must be registered on the current state; the target state existing is not
		// enough.
		if (m_oCurrentState.m_aoTransition.ContainsKey(sNextSate) == false)
		{
			Debug.LogError("FSM GoToState Error - Missing transition from state " + m_oCurrentState.m_sStateName + " to state " + sNextSate);
			return;
		}

		if (m_bNeedToCallStateEnter == true)
		{
			Debug.LogWarning("Changing two time state in the same frame! from " + m_oCurrentState.m_sStateName + " to " + sNextSate + " and previous " + m_sPrevoiusState);

			if (m_sNextStateToForce != string.Empty)
			{
				Debug.LogWarning("Changing state but m_sNextStateToForce is not null + current state " + m_oCurrentState.m_sStateName + " m_sNextStateToForce = " + m_sNextStateToForce + " next state = " + sNextSate);
			}

			// For example, A to B followed by B to A in the same frame is dropped, leaving B
			// current with its enter still pending.
			if (m_sPrevoiusState == sNextSate)
			{
				Debug.LogWarning("Previous state is the same as requested next state. m_sPrevoiusState = " + m_sPrevoiusState + " current state = " + m_oCurrentState.m_sStateName + " sNextSate = " + sNextSate);
				return;
			}

			// A later request in the same window overwrites an earlier stored one.
			m_sNextStateToForce = sNextSate;
		}
		else
		{
			// Order is: exit the old state, run the transition callback, switch the current state,
			// then defer the new state's enter.
			m_sPrevoiusState = m_oCurrentState.m_sStateName;
			m_oCurrentState.Exit();
			m_oCurrentState.m_aoTransition[sNextSate].ExecuteTransition();
			m_oCurrentState = m_oaFSMStates[sNextSate];
			m_bNeedToCallStateEnter = true;
		}
	}

	/// <summary>
	/// Same effect as SetEntryState, ignoring transitions and exit callbacks, so it can jump from
	/// any state.
	/// </summary>
	protected void ResetAndGoToState(string sNextState)
	{
		if (m_oaFSMStates.ContainsKey(sNextState) == false)
		{
			Debug.LogError("FSM GoToState Error - Missing state " + sNextState);
			return;
		}

		m_oCurrentState = m_oaFSMStates[sNextState];
		m_bNeedToCallStateEnter = false;
		m_oCurrentState.Enter();
	}

	/// <summary>
	/// False during the pending-enter frame even if the transition exists.
	/// </summary>
	protected bool IsTransitionPermitted(string sNextSate)
	{
		if (m_oCurrentState != null)
			if (m_oaFSMStates.ContainsKey(sNextSate) == true)
				if (m_oCurrentState.m_aoTransition.ContainsKey(sNextSate) == true)
					if (m_bNeedToCallStateEnter == false)
						return true;

		return false;
	}
		
	/// <summary>
	/// Any callback may be null; the transition table starts empty and is filled by AddTransition.
	/// </summary>
	protected void AddState(string sStateName, GameComponentFSM.FSMStateEvent oOnEnter = null, GameComponentFSM.FSMStateEvent oOnUpdate = null, GameComponentFSM.FSMStateEvent oOnExit = null)
	{
		if (m_oaFSMStates.ContainsKey(sStateName) == true)
		{
			Debug.LogError("FSM AddState Error - Duplicated state " + sStateName + " added to the same class");
			return;
		}

		GameComponentFSM.FSM_State nState = new GameComponentFSM.FSM_State();
		nState.OnStateEnter += oOnEnter;
		nState.OnStateUpdate += oOnUpdate;
		nState.OnStateExit += oOnExit;
		nState.m_aoTransition = new Dictionary<string, GameComponentFSM.FSM_Transition>();
		nState.m_sStateName = sStateName;

		m_oaFSMStates.Add(sStateName, nState);
	}
	
	/// <summary>
	/// Both states must already be added, so register all states before their transitions.
	/// </summary>
	protected void AddTransition(string sFromState, string sToState, GameComponentFSM.FSMTransitionEvent oOnTransition = null)
	{
		if (m_oaFSMStates.ContainsKey(sFromState) == false || m_oaFSMStates.ContainsKey(sToState) == false)
		{
			Debug.LogError("FSM AddTransition Error - FromState or ToState doesn't exist");
			return;
		}
		
		m_oaFSMStates[sFromState].AddTransition(sToState, m_oaFSMStates[sToState], oOnTransition);
	}

	protected bool IsInState(string sStateName)
	{
		// False during the pending-enter frame even though m_oCurrentState already points to the
		// new state.
		if (m_oaFSMStates.ContainsKey(sStateName) && m_oaFSMStates[sStateName] == m_oCurrentState && m_bNeedToCallStateEnter == false)
		{
			return true;
		}

		return false;
	}

	protected bool IsInTransition()
	{
		return m_bNeedToCallStateEnter;
	}

	protected override void GodModeStarted()
	{
		base.GodModeStarted();
	}

	protected override void GodModeFinished()
	{
		base.GodModeFinished();
	}
}
