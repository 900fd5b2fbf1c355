/*
 * Walks the character through the final boss door as a scripted state. On entry it opens the door,
 * plays the end-game effect, and starts a 0-to-1 iTween value tween that moves the character along
 * the path points. The tween finishes the win cinematic when it completes. In parallel, a timer
 * plays the optional sound after a delay. Timer and AudioFade are added in SetupStateType, so that
 * setup must run before EnterBegin uses them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRALIX
{
	public class CharStateWalkThroughFinalDoor : FSMCharState 
	{
		private const string mk_sState = "CharWalkThroughFinalDoor";
		
		[SerializeField]
		[Header( "Necessary links" )]
		private CharRotation m_oCharRotation;
		[SerializeField]
		private CharGoToFinalWinCinematicAction m_oCharGoToFinalWinCinematicAction;
		[SerializeField]
		private FinalBoss_Animation m_oFinalBoss_Animation;
		[SerializeField]
		private ActivateAndPlayObjFXAnim m_oFX_EndGame;
		
		[SerializeField]
		[Header( "Sound" )]
		[Tooltip("Sound to play")]
		private string m_sSound;
		[Tooltip("Delay time for playing sound")]
		[SerializeField]
		private float m_fDelayTime;
		[SerializeField]
		[Tooltip("Is music or sfx sound?")]
		private bool m_bIsMusic;
		[Tooltip("If left empty it's played as a 2D sound")]
		[SerializeField]
		private Transform m_trPosition;
		/// <summary>
		/// Timer and AudioFade are created at setup rather than assigned in the inspector.
		/// </summary>
		private Timer m_oDelayTimer;
		private AudioFade m_oAudioFade;
		
		[SerializeField]
		[Header( "Move to final door" )]
		private Transform[] m_aoPathPoints = new Transform[ 0 ];
		[SerializeField]
		private float m_fMoveToTime = 7.0f;
		[SerializeField]
		private iTween.EaseType m_eEaseType = iTween.EaseType.easeOutSine;
		[SerializeField]
		[Tooltip("Fade in time")]
		private float m_fFadeInTime = 1.0f;
		
		protected override void SetupStateType()
		{
			m_sState = mk_sState;
			m_oDelayTimer = gameObject.AddComponent<Timer>();
			m_oAudioFade = gameObject.AddComponent<AudioFade>();
		}
		
		protected override void SetupStateInternal( ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent )
		{

		}

		/// <summary>
		/// Rotation keeps updating during the transition as well as the state itself, so turning
		/// does not freeze while entering.
		/// </summary>
		public override void UpdateTransitionIn()
		{
			base.UpdateTransitionIn();
			m_oCharRotation.UpdateComponent( Time.deltaTime );
		}
		
		public override void UpdateState()
		{
			base.UpdateState();
			m_oCharRotation.UpdateComponent( Time.deltaTime );
		}

		public override void EnterBegin( Dictionary<string, string> dicData )
		{
			base.EnterBegin( dicData );
			m_oFinalBoss_Animation.OpenDoor();
			m_oFX_EndGame.Play();

			// iTween calls the update and complete callbacks by method name, so renaming
			// UpdateTrampPos or MoveFinished silently breaks the move.
			iTween.ValueTo( gameObject, iTween.Hash( "from", 0.0f,
			                                         "to", 1.0f,
			                                         "time", m_fMoveToTime,
			                                         "easeType", m_eEaseType,
			                                         "onupdate", "UpdateTrampPos",
			                                         "onupdatetarget", gameObject,
			                                         "oncomplete", "MoveFinished",
			                                         "oncompletetarget", gameObject ) );

			m_oDelayTimer.Start( m_fDelayTime, PlaySoundWalkThroughFinalDoor );
		}

		private void PlaySoundWalkThroughFinalDoor()
		{
			// Nothing plays when the sound name is empty. Without a position transform, the sound
			// is placed at the AudioListener.
			if( m_sSound != string.Empty )
				m_oAudioFade.PlayAndFadeIn( m_sSound, m_trPosition != null ? m_trPosition.position : FindObjectOfType<AudioListener>().transform.position, m_fFadeInTime, 0.0f, m_bIsMusic );
		}

		private void UpdateTrampPos( float fValue )
		{
			// fValue 0 gives the first path point and 1 the last.
			Vector3 v3Pos = iTween.PointOnPath( m_aoPathPoints, fValue );
			m_oTargetTransform.position = v3Pos;
			// The transform and Position both receive the same point, so they stay in step.
			Position = v3Pos;
		}

		private void MoveFinished()
		{
			m_oCharGoToFinalWinCinematicAction.FinishCinematic();
		}

		/// <summary>
		/// Fades over a fixed 1 second, not m_fFadeInTime.
		/// </summary>
		public void FadeOutAndStopAudioFade()
		{
			m_oAudioFade.FadeOutAndStop( 1.0f );
		}
	}
}
