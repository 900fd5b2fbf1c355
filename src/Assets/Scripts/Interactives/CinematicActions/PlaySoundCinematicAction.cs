/*
 * Plays a named sound, as music or as an effect, at a position with a fade-in, then finishes on
 * the next fixed-update step without waiting for the sound.
 */
using UnityEngine;

public class PlaySoundCinematicAction : BaseCinematicAction {
	[SerializeField][Tooltip("Sound to play")]private string m_sSound;
	[Tooltip("Is music or sfx sound?")][SerializeField]private bool m_bIsMusic;
	[SerializeField][Tooltip("Where to play the sound")]private Transform m_trPosition;
	[SerializeField][Tooltip("Fade in time")]private float m_fFadeInTime = 1.0f;

	private AudioFade m_oAudioFade;
	
	protected override void Awake() {
		base.Awake();

		m_oAudioFade = gameObject.AddComponent<AudioFade>();
	}

	protected override void CinematicActionStarted(){
		// Playback is skipped when the position or the name is missing, but the step still
		// finishes.
		if(m_trPosition != null && m_sSound != string.Empty){
			m_oAudioFade.PlayAndFadeIn(m_sSound, m_trPosition.position, m_fFadeInTime, 0, m_bIsMusic);
		}
		
		StartCoroutine(CinematicActionFinishedNextFrame());
	}
}
