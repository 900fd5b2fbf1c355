/*
 * Runs an ordered list of BaseCinematicAction steps in groups. A step starts alone unless it is
 * flagged StartWithPrevious, in which case it joins the running group, and the next group starts
 * only after every step in the current group has reported finished. The optional start and finish
 * delays share one Timer, and ListenerOffset targets the main camera for the duration and is
 * restored at the end. GameManager pause events are forwarded to the delay timer and to each step
 * that is playing.
 */
using UnityEngine;

public class CinematicSequence : MonoBehaviour {
	public delegate void CinematicSequenceEvent();
	public CinematicSequenceEvent OnCinematicSequenceStarted;
	public CinematicSequenceEvent OnCinematicSequenceFinished;

	[SerializeField]private float m_fStartDelayTime;
	[SerializeField]private float m_fFinishDelayTime;
	[SerializeField]private BaseCinematicAction[] m_aoCinematicActions;
	[SerializeField]private ListenerOffset m_oListenerOffset;
	[SerializeField]private GameManager m_oGameManager;
	
	private Timer m_oDelayTimer;
	private int m_iIndex;
	private int m_iConcurrentSteps;
	
	#region UnityMethods
	private void Awake(){
		m_oDelayTimer = gameObject.AddComponent<Timer>();
	}

	private void OnEnable(){
		m_oGameManager.OnPause += OnPause;
		m_oGameManager.OnUnPause += OnUnPause;
		for (int i = 0; i < m_aoCinematicActions.Length; ++i) {
			m_aoCinematicActions[i].OnCinematicActionFinished += OnStepDone;
		}
	}

	private void OnDisable(){
		m_oGameManager.OnPause -= OnPause;
		m_oGameManager.OnUnPause -= OnUnPause;
		for (int i = 0; i < m_aoCinematicActions.Length; ++i) {
			m_aoCinematicActions[i].OnCinematicActionFinished -= OnStepDone;
		}
	}
	#endregion

	public void StartCinematicSequence(){
		if(m_oListenerOffset != null){
			m_oListenerOffset.SetTarget(Camera.main.transform);
		}
		
		m_iIndex = 0;
		m_iConcurrentSteps = 0;
		if(m_fStartDelayTime > 0) m_oDelayTimer.Start(m_fStartDelayTime, ExecuteCinematicSequence);
		else ExecuteCinematicSequence();
	}
	
	/// <summary>
	/// Starts steps from m_iIndex while none are running or the next step starts with the previous
	/// one. Example with A, B (StartWithPrevious) and C: the first call starts A and B, and C waits
	/// until both report done. The call after C finishes finds the index past the end and closes
	/// the sequence.
	/// </summary>
	private void ExecuteCinematicSequence(){
		if(m_iIndex == 0 && OnCinematicSequenceStarted != null) OnCinematicSequenceStarted();
		
		if(m_iIndex < m_aoCinematicActions.Length){
			while(m_iIndex < m_aoCinematicActions.Length && (m_iConcurrentSteps == 0 || m_aoCinematicActions[m_iIndex].StartWithPrevious)){
				m_aoCinematicActions[m_iIndex].StartCinematicAction();
				++m_iIndex;
				++m_iConcurrentSteps;
			}
		}else{
			FinishCinematicSequence();
		}
	}

	private void OnStepDone(){
		--m_iConcurrentSteps;
		// The counter is clamped at zero, so an extra finish report cannot leave it negative.
		if(m_iConcurrentSteps <= 0){
			m_iConcurrentSteps = 0;
			ExecuteCinematicSequence();
		}
	}
	
	private void FinishCinematicSequence(){
		if(m_fFinishDelayTime > 0) m_oDelayTimer.Start(m_fFinishDelayTime, CinematicSequenceFinished);
		else CinematicSequenceFinished();
	}
	
	private void CinematicSequenceFinished(){
		if(m_oListenerOffset != null){
			m_oListenerOffset.RestoreTarget();
		}

		if(OnCinematicSequenceFinished != null) OnCinematicSequenceFinished();
	}

	private void OnPause(){
		m_oDelayTimer.Pause();
		for (int i = 0; i < m_aoCinematicActions.Length; ++i) {
			if(m_aoCinematicActions[i].IsPlaying) m_aoCinematicActions[i].OnPause();
		}
	}
	
	private void OnUnPause(){
		for (int i = 0; i < m_aoCinematicActions.Length; ++i) {
			if(m_aoCinematicActions[i].IsPlaying) m_aoCinematicActions[i].OnUnPause();
		}
		m_oDelayTimer.UnPause();
	}
}
