/*
 * Sends the character to the point with the final-win behaviour. This step finishes only when
 * something calls FinishCinematic.
 */
using UnityEngine;

public class CharGoToFinalWinCinematicAction : BaseCinematicAction {
	[SerializeField]private Transform m_oPointToReach;

	protected override void CinematicActionStarted(){
		if(m_oPointToReach != null){
			m_oTrampController.GoToPointAndFinalWin(m_oPointToReach.position);
		}
	}
	
	public void FinishCinematic(){
		CinematicActionFinished();
	}
}
