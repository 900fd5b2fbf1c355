/*
 * Calls DontPlaySFX on the character's animation-event audio, then finishes on the next
 * fixed-update step.
 */
using UnityEngine;

using PRIRALIX;

public class CharDontPlaySFXCinematicAction : BaseCinematicAction {
	[SerializeField]private AudioAndFXAnimationEvents m_oAudioAndFXAnimationEvents;

	protected override void CinematicActionStarted(){
		m_oAudioAndFXAnimationEvents.DontPlaySFX();
		StartCoroutine(CinematicActionFinishedNextFrame());
	}
}
