/*
 * Base for the steps a CinematicSequence runs. StartCinematicAction marks the step as playing and
 * calls the subclass's CinematicActionStarted, after m_fDelayTime through a Timer when that delay
 * is positive. The subclass later calls CinematicActionFinished to raise
 * OnCinematicActionFinished, and StartWithPrevious lets the step join the group started before it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PRIRALIX;

public abstract class BaseCinematicAction : MonoBehaviour {
	public delegate void CinematicActionEvent();
	public CinematicActionEvent OnCinematicActionFinished;

	[SerializeField]private bool m_bStartWithPrevious;
	[SerializeField]private float m_fDelayTime;
	[SerializeField]protected FSMTrampController m_oTrampController;

	private Timer m_oDelayTimer;
	private bool m_bIsPlaying;

	protected abstract void CinematicActionStarted();

	protected virtual void Awake(){
		m_oDelayTimer = gameObject.AddComponent<Timer>();
	}

	public void StartCinematicAction(){
		m_bIsPlaying = true;
		if(m_fDelayTime > 0) m_oDelayTimer.Start(m_fDelayTime, CinematicActionStarted);
		else CinematicActionStarted();
	}

	public virtual void OnPause(){
	}

	public virtual void OnUnPause(){
	}

	protected void CinematicActionFinished(){
		if(OnCinematicActionFinished != null) OnCinematicActionFinished();
		m_bIsPlaying = false;
	}
	
	/// <summary>
	/// Defers the finish to the next fixed-update step, so it is reported after the start call has
	/// returned and not inside it.
	/// </summary>
	protected IEnumerator CinematicActionFinishedNextFrame(){
		yield return new WaitForFixedUpdate();
		CinematicActionFinished();
	}
	
	public bool StartWithPrevious{ get {return m_bStartWithPrevious;} }
	public bool IsPlaying{ get {return m_bIsPlaying;} }
	
}
