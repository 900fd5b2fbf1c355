/*
 * Wraps an Animator, querying and driving layer 0 through hashed state and parameter IDs. Before
 * most parameter changes it clears the tracked triggers and bools, so that a leftover trigger or
 * bool cannot fire a later transition. Subclasses fill m_aiTriggers and m_aiBools with parameter
 * hashes; both are empty after Awake. Pausing the game freezes the animator by setting its speed
 * to 0 and unpausing sets it back to 1. Game restart and respawn call ResetAnimations, which is
 * empty here for subclasses to override.
 */
using UnityEngine;

public class BaseAnimation : GameComponent
{
	public delegate void AnimationEvent(int iState);
	
	public event AnimationEvent OnForcedState;
	
	[SerializeField]
	private Animator m_oAnimator;
	
	[SerializeField]
	protected bool m_bAnimationDebug;

	protected int[] m_aiTriggers;
	protected int[] m_aiBools;

	protected override void OnEnable()
	{
		GameManager.OnPause += new GameManager.GameEvent(Pause);
		GameManager.OnUnPause += new GameManager.GameEvent(UnPause);

		GameManager.OnGameRestarted += new GameManager.GameEvent(ResetAnimations);
		RespawnManager.OnRespawn += new RespawnManager.RespawnEvent(ResetAnimations);
	}

	protected override void OnDisable()
	{
		// A new delegate with the same target and method compares equal, so it removes the handler
		// added in OnEnable.
		GameManager.OnPause -= new GameManager.GameEvent(Pause);
		GameManager.OnUnPause -= new GameManager.GameEvent(UnPause);

		GameManager.OnGameRestarted -= new GameManager.GameEvent(ResetAnimations);
		RespawnManager.OnRespawn -= new RespawnManager.RespawnEvent(ResetAnimations);
	}

	protected override void Awake()
	{
		base.Awake();

		m_aiTriggers = new int[0];
		m_aiBools = new int[0];
	}

	/// <summary>
	/// Clears the tracked parameters, jumps to the state by hash, then advances the animator by
	/// fTime seconds at once so the pose reflects the new state immediately. Listeners then receive
	/// the state hash.
	/// </summary>
	public void ForceState(int iStateHash, float fTime)
	{
		ResetParameters();
		
		m_oAnimator.Play(iStateHash);
		m_oAnimator.Update(fTime);
		
		if (OnForcedState != null)
		{
			OnForcedState(iStateHash);
		}
	}

	public float GetActualAnimationLength()
	{
		return m_oAnimator.GetCurrentAnimatorStateInfo(0).length;
	}

	public float GetActualAnimationNormalizedTime()
	{
		// The integer part counts completed loops; 2.25 means a quarter of the way into the third
		// loop.
		return m_oAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	public int GetActualAnimationStateHash()
	{
		return m_oAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
	}

	public int GetNextAnimationStateHash()
	{
		return m_oAnimator.GetNextAnimatorStateInfo(0).fullPathHash;
	}

	public bool IsInTransition()
	{
		return m_oAnimator.IsInTransition(0);
	}

	protected virtual void ResetAnimations()
	{
    }
    
    /// <summary>
    /// Resets only the trigger hashes listed in m_aiTriggers; triggers not listed stay set.
    /// </summary>
    private void ResetTriggers()
    {
		if (m_aiTriggers != null)
		{
			for (int a = 0; a < m_aiTriggers.Length; a++)
			{
				m_oAnimator.ResetTrigger(m_aiTriggers[a]);
			}
		}
    }

	/// <summary>
	/// Also sets every listed bool to false; parameters that are not listed keep their values.
	/// </summary>
	protected void ResetParameters()
	{
		ResetTriggers();

		if (m_aiBools != null)
		{
			for (int a = 0; a < m_aiBools.Length; a++)
			{
				m_oAnimator.SetBool(m_aiBools[a], false);
			}
		}
	}

	public virtual bool IsInAnimState(int iState)
	{
		return m_oAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == iState;
	}
    
    public virtual bool IsInTransition(int iTransition)
    {
		return m_oAnimator.GetAnimatorTransitionInfo(0).nameHash == iTransition;
    }
    
    /// <summary>
    /// Resets the tracked parameters first by default, so setting one trigger cancels the other
    /// tracked ones.
    /// </summary>
    public void SetTrigger(int iTrigger, bool bReset = true)
    {
		if (bReset)
		{
			ResetParameters();
		}
	    
		m_oAnimator.SetTrigger(iTrigger);
    }
    
    /// <summary>
    /// With bReset false it still clears the triggers but keeps the other bools.
    /// </summary>
    public void SetBoolResetT(int iBool, bool bValue, bool bReset = true)
    {
		if (bReset)
		{
			ResetParameters();
		}
		else
		{
			ResetTriggers();
		}
	    
		m_oAnimator.SetBool(iBool, bValue);
    }
    
    public void SetBool(int iBool, bool bValue, bool bReset = true)
    {
	    // With bReset true the triggers are reset twice, so the end result matches SetBoolResetT
	    // with the same arguments.
	    ResetTriggers();

		if (bReset)
		{
			ResetParameters();
		}
	    
		m_oAnimator.SetBool(iBool, bValue);
    }
    
    public void SetFloat(int iFloat, float fValue)
    {
		m_oAnimator.SetFloat(iFloat, fValue);
    }

	public void SetInt(int iInt, int fValue)
	{
		m_oAnimator.SetInteger(iInt, fValue);
	}
    
    public float GetFloat(int iFloat)
    {
		return m_oAnimator.GetFloat(iFloat);
    }

	public int GetInt(int iInt)
	{
		return m_oAnimator.GetInteger(iInt);
	}

	public bool GetBool(int iBool)
	{
		return m_oAnimator.GetBool(iBool);
	}
    
    public T GetBehaviour<T>() where T : StateMachineBehaviour
    {
	    return m_oAnimator.GetBehaviour<T>();
    }
    
    /// <summary>
    /// Unlike SetTrigger and SetBool, it keeps the parameters unless asked to reset them.
    /// </summary>
    public void CrossFadeTo(int iState, float fTransitionTime, bool bReset = false)
    {
	    if (bReset)
	    {
		    ResetParameters();
	    }
	    
	    m_oAnimator.CrossFade(iState, fTransitionTime);
    }
	
	protected override void Pause()
	{
		base.Pause();
		
		m_oAnimator.speed = 0f;
	}

	protected override void UnPause()
	{
		base.UnPause();

		// Always restores speed 1, overwriting any other speed set on the animator.
		m_oAnimator.speed = 1f;
	}

	public bool AnimationDebug
	{
		get
		{
			return m_bAnimationDebug;
		}
	}
}
