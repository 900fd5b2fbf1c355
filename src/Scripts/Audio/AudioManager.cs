using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;

/// <summary>
/// Static front for Master Audio playback that applies the sound and music options on every call
/// and ducks the mixer for VO. The state is static; the instance only feeds it in Awake and on
/// scene loads. The mixer keys must match parameters exposed on the assigned mixer, because
/// AudioMixer.SetFloat returns false and changes nothing for an unknown name.
/// </summary>
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Key used for muting and unmuting the music
	/// </summary>
	private const string mk_sMusicVol = "MusicVol";

	/// <summary>
	/// Key used for muting and unmuting the sfx
	/// </summary>
	private const string mk_sSFXVol = "SFXVol";

	/// <summary>
	/// Key used for muting and unmuting the VO
	/// </summary>
	private const string mk_sVOVol = "VOVol";

	/// <summary>
	/// Value for the music volume when no VO 
	/// </summary>
	private const float mk_fMusicVol = 0.0f;

	/// <summary>
	/// Value for the music volume when playing VO 
	/// </summary>
	private const float mk_fMusicVol_VO = -80.0f;

	/// <summary>
	/// Value for the SFX volume when no VO 
	/// </summary>
	private const float mk_fSFXVol = -5.0f;

	/// <summary>
	/// Value for the SFX volume when playing VO 
	/// </summary>
	private const float mk_fSFXVol_VO = -41.0f;

	/// <summary>
	/// Value for the VO volume when not playing VO
	/// </summary>
	private const float mk_fVOVol = -80.0f;

	/// <summary>
	/// Value for the VO volume when playing VO 
	/// </summary>
	private const float mk_fVOVol_VO = 0.0f;

	/// <summary>
	/// Main audio mixer
	/// </summary>
	[SerializeField]
	private AudioMixer m_oMainAudioMixer;

	/// <summary>
	/// Controls if the sound is on or off
	/// </summary>
	private static bool s_bSoundOn = false;

	/// <summary>
	/// Controls if the music is on or off
	/// </summary>
	private static bool s_bMusicOn;

    /// <summary>
    /// Main audio mixer shared by the static methods
    /// </summary>
    private static AudioMixer s_oMainAudioMixer;

	/// <summary>
	/// Transform of the active audio listener
	/// </summary>
	private static Transform s_oListener;

	void Awake()
	{
		// StopVO, PlayVO and PlayVOChangeVolumeTransition use this copy, so an AudioManager must
		// have woken before they run.
		s_oMainAudioMixer = m_oMainAudioMixer;
		
        // Options are read once here. Later changes reach playback only through SetSoundOn and
        // SetMusicOn. Until this runs, both flags are false and every play call mutes its group.
        SetSoundOn(Options.IsSoundOn());
		SetMusicOn(Options.IsMusicOn());
	}

	void OnEnable()
	{
		// Paired with the removal in OnDisable, so a disabled or destroyed instance stops
		// receiving scene events.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void OnSceneLoaded(Scene oScene, LoadSceneMode eSceneMode)
	{
		// Only the first listener found is kept. If the new scene has none, the previous transform
		// stays in place. The distance checks and PlayVO read it, so a scene with a listener must
		// have loaded first.
		AudioListener audioListener = FindObjectOfType<AudioListener>();

		if (audioListener != null)
		{
			s_oListener = audioListener.transform;
		}
	}

	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	/// <param name="vPosition">The worldspace position where the sound should be played</param>
	/// <param name="bMusic">Whether the sound is music and follows the music option</param>
	public static PlaySoundResult PlaySound(string sSoundName, Vector3 vPosition, bool bMusic)
	{
		// First we unmute the audio group
		MasterAudio.UnmuteGroup(sSoundName);

		// Unmuting before the play means a mute left by an earlier call with the option off never
		// carries over. Muting again afterwards leaves the group muted whenever the option for
		// this call is off. The mute acts on the whole group name, so voices of that group already
		// playing follow it too.
		PlaySoundResult oResult = MasterAudio.PlaySound3DAtVector3(sSoundName, vPosition);

		// Check if the audio group should be muted according to the user options
		if ((bMusic && !s_bMusicOn) || (!bMusic && !s_bSoundOn))
		{
			MasterAudio.MuteGroup(sSoundName);
		}

		return oResult;
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	/// <param name="vPosition">The worldspace position where the sound should be played</param>
	public static PlaySoundResult PlaySound(string sSoundName, Vector3 vPosition)
	{
		// First we unmute the audio group
		MasterAudio.UnmuteGroup(sSoundName);

		// Same unmute, play, re-mute order, but only the sound option applies here, even to music
		// groups.
		PlaySoundResult oResult = MasterAudio.PlaySound3DAtVector3(sSoundName, vPosition);

		// Check if the audio group should be muted according to the user options
		if (!s_bSoundOn)
		{
			MasterAudio.MuteGroup(sSoundName);
		}

		return oResult;
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	/// <param name="vPosition">The worldspace position where the sound should be played</param>
	/// <param name="fVolume">How loud the sound should be</param>
	/// <param name="fPitch">A multiplier for the source pitch.</param>
	public static PlaySoundResult PlaySound(string sSoundName, Vector3 vPosition, float fVolume, float fPitch)
	{
		// First we unmute the audio group
		MasterAudio.UnmuteGroup(sSoundName);

		PlaySoundResult oResult = MasterAudio.PlaySound3DAtVector3(sSoundName, vPosition, fVolume, fPitch);

		// Check if the audio group should be muted according to the user options
		if (!s_bSoundOn)
		{
			MasterAudio.MuteGroup(sSoundName);
		}

		return oResult;
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	public static void Play3DSound(string sSoundName)
	{
		MasterAudio.UnmuteGroup(sSoundName);
		MasterAudio.PlaySound3DAndForget(sSoundName);

		if (!s_bSoundOn)
		{
			MasterAudio.MuteGroup(sSoundName);
		}
	}

	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	public static void Play3DSound(string sSoundName, Transform oTransform)
	{
		MasterAudio.UnmuteGroup(sSoundName);
		MasterAudio.PlaySound3DAtTransformAndForget(sSoundName, oTransform);

		if (!s_bSoundOn)
		{
			MasterAudio.MuteGroup(sSoundName);
		}
	}

	/// <summary>
	/// Playing the sound with the Master Audio controller only if the sound is at a certain minimum distance
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	public static void Play3DSoundAtMinDistance(string sSoundName, Transform oTransform, Vector2 vMinDistance)
	{
		// Plays only when the listener is closer than vMinDistance.x on x and closer than
		// vMinDistance.y on y, both strictly; z is ignored. Example: with the listener at (0,0)
		// and vMinDistance (5,2), a transform at (3,1) plays, while one at (6,1) or (3,2) is
		// skipped.
		if (Mathf.Abs(s_oListener.position.x - oTransform.position.x) < vMinDistance.x)
		{
			if (Mathf.Abs(s_oListener.position.y - oTransform.position.y) < vMinDistance.y)
			{
				MasterAudio.UnmuteGroup(sSoundName);
				MasterAudio.PlaySound3DAtTransformAndForget(sSoundName, oTransform);

				// Check if the audio group should be muted according to the user options
				if (!s_bSoundOn)
				{
					MasterAudio.MuteGroup(sSoundName);
				}
			}
		}
	}

	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	public static void Play3DSoundAtMinDistanceAndFollow(string sSoundName, Transform oTransform, Vector2 vMinDistance)
	{
		// Same per-axis window as Play3DSoundAtMinDistance, but the voice follows the transform.
		if (Mathf.Abs(s_oListener.position.x - oTransform.position.x) < vMinDistance.x)
		{
			if (Mathf.Abs(s_oListener.position.y - oTransform.position.y) < vMinDistance.y)
			{
				MasterAudio.UnmuteGroup(sSoundName);
				MasterAudio.PlaySound3DFollowTransformAndForget(sSoundName, oTransform);

				// Check if the audio group should be muted according to the user options
				if (!s_bSoundOn)
				{
					MasterAudio.MuteGroup(sSoundName);
				}
			}
		}
	}

	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	public static void Play3DSoundAndFollow(string sSoundName, Transform oTransform)
	{
		MasterAudio.UnmuteGroup(sSoundName);
		MasterAudio.PlaySound3DFollowTransformAndForget(sSoundName, oTransform);

		if (!s_bSoundOn)
		{
			MasterAudio.MuteGroup(sSoundName);
		}
	}

	public static PlaySoundResult PlaySoundAndFollow(string sSoundName, Transform oTransform)
	{
		MasterAudio.UnmuteGroup(sSoundName);
		PlaySoundResult oResult = MasterAudio.PlaySound3DFollowTransform(sSoundName, oTransform);

		// Check if the audio group should be muted according to the user options
		if (!s_bSoundOn)
		{
			MasterAudio.MuteGroup(sSoundName);
		}

		return oResult;
	}

	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	/// <param name="oTransform">The audio location</param>
	public static PlaySoundResult PlaySoundAndFollow(string sSoundName, Transform oTransform, float fVolume, float fPitch, bool bMusic = false)
	{
		MasterAudio.UnmuteGroup(sSoundName);
		// bMusic defaults to false, so callers that omit it follow the sound option.
		PlaySoundResult oResult = MasterAudio.PlaySound3DFollowTransform(sSoundName, oTransform, fVolume, fPitch);

		// Check if the audio group should be muted according to the user options
		if ((!bMusic && !s_bSoundOn) || (bMusic && !s_bMusicOn))
		{
			MasterAudio.MuteGroup(sSoundName);
		}

		return oResult;
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Playing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to play</param>
	/// <param name="vPosition">The worldspace position where the sound should be played</param>
	public static void Play3DSoundAtPosition(string sSoundName, Vector3 vPosition)
	{
		MasterAudio.UnmuteGroup(sSoundName);
		MasterAudio.PlaySound3DAtVector3AndForget(sSoundName, vPosition);

		if (!s_bSoundOn)
		{
			MasterAudio.MuteGroup(sSoundName);
		}
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Pausing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to pause</param>
	public static void Pause3DSound(string sSoundName)
	{
		MasterAudio.PauseSoundGroup(sSoundName);
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Pausing the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group to pause</param>
	/// <param name="oTransform">The transform of the sound to pause</param>
	public static void Pause3DSound(string sSoundName, Transform oTransform)
	{
		MasterAudio.PauseSoundGroupOfTransform(oTransform, sSoundName);
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Stopping the sound with the Master Audio controller
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group</param>
	/// <param name="oTransform">The transform of the sound to stop</param>
	public static void Stop3DSound(string sSoundName, Transform oTransform)
	{
		MasterAudio.StopSoundGroupOfTransform(oTransform, sSoundName);
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Gradually decrease the audio volume
	/// </summary>
	/// <param name="sSoundName">The Master Audio sound group</param>
	/// <param name="oTransform">The transform of the sound to stop</param>
	/// <param name="fFadeTime">Time to stop the sound completely</param>
	public static void FadeOut(string sSoundName, Transform oTransform, float fFadeTime)
	{
		MasterAudio.FadeOutSoundGroupOfTransform(oTransform, sSoundName, fFadeTime);
	}
	//----------------------------------------------------------------------------------//
	public static void FadeToVolume(string sSoundName, float fNewVolume, float fFadeTime)
	{
		MasterAudio.FadeSoundGroupToVolume(sSoundName, fNewVolume, fFadeTime);
	}
	//----------------------------------------------------------------------------------//
	public static void SetBusPitch(string sBusName, float fPitch)
	{
		MasterAudio.ChangeBusPitch(sBusName, fPitch);
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Fire custom right away
	/// </summary>
	/// <param name="sMusicName">Name of the music.</param>
	public static void FireCustomEvents(string sMusicName, Vector3 vPosition)
	{
		// Check if the music group is muted to fire custom events
		if (s_bMusicOn)
		{
			// Events fire only while music is on; nothing is queued for later.
			MasterAudio.FireCustomEvent(sMusicName, vPosition);
		}
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Plays the VO.
	/// </summary>
	public static void PlayVO(string sVO)
	{
		// Check if the music is on
		if (s_bMusicOn)
		{
			// Needed if the VO is muted in the options
			MasterAudio.UnmuteGroup(sVO);

			// Ducking is applied before the VO starts, and only StopVO undoes it, not the VO
			// ending on its own. The VO plays at the listener position, so its distance to the
			// listener is zero.
			PlayVOChangeVolumeTransition();

			// Play the VO specified
			PlaySound(sVO, s_oListener.position, true);
		}
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Stop the current VO.
	/// </summary>
	public static void StopVO()
	{
		// Change the respective groups
		s_oMainAudioMixer.SetFloat(mk_sMusicVol, mk_fMusicVol);
		// With the line above and below, restores the no-VO levels (music 0, SFX -5, VO -80)
		// before the VO bus stops. The levels switch at once, with no fade.
		s_oMainAudioMixer.SetFloat(mk_sSFXVol, mk_fSFXVol);
		s_oMainAudioMixer.SetFloat(mk_sVOVol, mk_fVOVol);

		// Stop sound in the bus group
		MasterAudio.StopBus("VO");
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Music and the SFX lower only when VO is performed.
	/// </summary>
	public static void PlayVOChangeVolumeTransition()
	{
		// Change the respective groups
		s_oMainAudioMixer.SetFloat(mk_sMusicVol, mk_fMusicVol_VO);
		// With the line above and below, ducks for VO: music from 0 to -80, SFX from -5 to -41, VO
		// from -80 to 0.
		s_oMainAudioMixer.SetFloat(mk_sSFXVol, mk_fSFXVol_VO);
		s_oMainAudioMixer.SetFloat(mk_sVOVol, mk_fVOVol_VO);
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Mute all the audio groups
	/// </summary>
	public static void MuteAll()
	{
		// Ignores the options. A later play call unmutes its own group again.
		MasterAudio.MuteEverything();
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Unmute all the audio groups
	/// </summary>
	public static void UnmuteAll()
	{
		MasterAudio.UnmuteEverything();
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Mute a specific audio groups
	/// </summary>
	public static void MuteSound(string sSound)
	{
		MasterAudio.MuteGroup(sSound);
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Unmute a specific audio groups
	/// </summary>
	public static void UnMuteSound(string sSound)
	{
		MasterAudio.UnmuteGroup(sSound);
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Sets the sound to on or off
	/// </summary>
	/// <param name="bSoundOn">Desired sound option.</param>
	public static void SetSoundOn(bool bSoundOn)
	{
		// Only the flag changes. Groups muted by earlier plays stay muted until their next play
		// call unmutes them.
		s_bSoundOn = bSoundOn;
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Sets the music to on or off
	/// </summary>
	/// <param name="bMusicOn">Desired music option.</param>
	public static void SetMusicOn(bool bMusicOn)
	{
		s_bMusicOn = bMusicOn;
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Checks if a sound is playing.
	/// </summary>
	/// <param name="bSound">Checks if this group of sound is playing.</param>
	public static bool IsPlaying(string bSound)
	{
		return MasterAudio.IsPlayingASourceInGroup(bSound);
	} 
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Gets the sound flag
	/// </summary>
	/// <value>The sound flag.</value>
	public static bool SoundOn
	{
		get { return s_bSoundOn; }
	}
	//----------------------------------------------------------------------------------//
	/// <summary>
	/// Gets the music flag
	/// </summary>
	/// <value>The music flag.</value>
	public static bool MusicOn
	{
		get { return s_bMusicOn; }
	}
}
