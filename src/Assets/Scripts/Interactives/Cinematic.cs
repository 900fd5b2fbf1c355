/*
 * Wraps a CinematicSequence in cinematic mode. Starting shows the black bands, blocks input and
 * puts the character controller and GameManager into cinematic state before running the sequence.
 * Finishing, whether from the sequence's event or from StopCinematic, undoes those steps, and both
 * listener events fire even when no sequence is set.
 */
using UnityEngine;

public class Cinematic : BaseComponent {
	public delegate void CinematicEvent();
	public CinematicEvent OnCinematicStarted;
	public CinematicEvent OnCinematicFinished;

	[SerializeField]protected CinematicSequence m_oCinematicSequence;
	protected GUI_BlackBands m_oBlackBands;

	protected override void Awake(){
		base.Awake();
		m_oBlackBands = FindObjectOfType<GUI_BlackBands>();
	}

	public virtual void StartCinematic(){
		if(m_oCinematicSequence != null){
			BandsOn();
			m_oKeeper.TrampController.StartCinematic();
			GameManager.StartCinematic();
			// Subscribed before starting, because a sequence with no actions and no delays
			// finishes inside StartCinematicSequence.
			m_oCinematicSequence.OnCinematicSequenceFinished += Finished;
			m_oCinematicSequence.StartCinematicSequence();
		}

		if(OnCinematicStarted != null) OnCinematicStarted();
	}

	public virtual void StopCinematic(){
		Finished ();
	}

	public void BandsOn(){
		m_oBlackBands.Show();
		InputSystem.DeactivateInput();
	}

	public void BandsOff(){
		m_oBlackBands.Hide();
		InputSystem.ActivateInput();
	}
	
	protected virtual void Finished(){
		if(m_oCinematicSequence != null){
			BandsOff();
			m_oKeeper.TrampController.StopCinematic();
			GameManager.StopCinematic();
			m_oCinematicSequence.OnCinematicSequenceFinished -= Finished;
		}
		
		if(OnCinematicFinished != null) OnCinematicFinished();
	}

	public CinematicSequence CinematicSequence{get{ return m_oCinematicSequence; }}
	

}
