using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Fades the volume of one MasterAudio sound held in m_oSoundResult. A fade in ends at 1. A fade
/// out stops the sound and puts its volume back to 1.
/// </summary>
public class AudioFade : MonoBehaviour
{
	public delegate void FadeEvent();
	/// <summary>
	/// Evento que se lanza cuando este sonido ha acabado su fade out
	/// </summary>
	public event FadeEvent OnAudioFadedOut;

	/// <summary>
	/// Evento que se lanza cuando este sonido ha acabado su fade in
	/// </summary>
	public event FadeEvent OnAudioFadedIn;

	/// <summary>
	/// Hacemos debug del sonido?
	/// </summary>
	public bool m_bDebug = false;

	private PlaySoundResult m_oSoundResult;

	private bool m_bFadingInSound;

	private bool m_bFadingOutSound;

	private float m_fStartVolume;

	private float m_fEndVolume;

	private float m_fElapsedTime;

	private float m_fTotalTime;

	private float m_fCurrentVolume;

	// Use this for initialization
	void Start()
    {
	
	}
	
	// Update is called once per frame
	void Update()
    {
		// Update FadeIn
		if (m_bFadingInSound)
		{
			// The shown code never sets both flags at once, and a fade in takes precedence.
			UpdateFadeIn();
		}
		// Update FadeOut
		else if(m_bFadingOutSound)
		{
			UpdateFadeOut();
		}
	}

	private void UpdateFadeIn()
	{
		// Actualizamos el tiempo que llevamos
		m_fElapsedTime += Time.deltaTime;

		// Comprobamos si ya hemos acabado
		if (m_fElapsedTime >= m_fTotalTime)
		{
			m_bFadingInSound = false;
			m_fCurrentVolume = m_fEndVolume;

			if (OnAudioFadedIn != null)
			{
				OnAudioFadedIn();
			}
		}
		// Seguimos haciendo Fade In del sonido
		else
		{
			// Linear fade. With 0.5 s of a 2 s fade from 0 to 1 elapsed, the volume is 0.25.
			m_fCurrentVolume = Mathf.Lerp(m_fStartVolume, m_fEndVolume, m_fElapsedTime / m_fTotalTime);
		}

		// Update the sound
		m_oSoundResult.ActingVariation.AdjustVolume(m_fCurrentVolume);
		m_oSoundResult.ActingVariation.VarAudio.volume = m_fCurrentVolume;
	}

	private void UpdateFadeOut()
	{
		// Actualizamos el tiempo que llevamos
		m_fElapsedTime += Time.deltaTime;


		// Comprobamos si ya hemos acabado
		if (m_fElapsedTime >= m_fTotalTime)
		{
			m_bFadingOutSound = false;
			m_fCurrentVolume = m_fEndVolume;

			// The volume goes back to 1 after stopping so the next play of the variation does not
			// start silent.
			m_oSoundResult.ActingVariation.Stop();
			m_oSoundResult.ActingVariation.AdjustVolume(1f);
			m_oSoundResult.ActingVariation.VarAudio.volume = 1f;

			// Cleared before the event so a handler can start a new sound.
			m_oSoundResult = null;

			if (OnAudioFadedOut != null)
			{
				OnAudioFadedOut();
			}
		}
		// Seguimos haciendo Fade Out del sonido
		else
		{
			m_fCurrentVolume = Mathf.Lerp(m_fStartVolume, m_fEndVolume, m_fElapsedTime / m_fTotalTime);

			m_oSoundResult.ActingVariation.AdjustVolume(m_fCurrentVolume);
			m_oSoundResult.ActingVariation.VarAudio.volume = m_fCurrentVolume;
		}
	}

	public void PlayAndFadeIn(string sSound, Vector3 vPosition, bool bMusic = false)
	{
		// Starts a sound only if none is held, then uses the variation's own fadeInTime. If no
		// sound can be played, nothing happens.
		if (m_oSoundResult == null)
		{
			m_oSoundResult = AudioManager.PlaySound(sSound, vPosition, bMusic);
		}

		if (m_oSoundResult != null)
		{
			PlayAndFadeIn(sSound, vPosition, m_oSoundResult.ActingVariation.fadeInTime, 0, bMusic);
		}
	}

	public void PlayAndFadeIn(string sSound, Vector3 vPosition, float fFadeInTime, float fMaxDistance = 0.0f, bool bMusic = false)
	{
		// We play the sound
		if (m_oSoundResult == null || !m_oSoundResult.ActingVariation.IsPlaying)
		{
			m_oSoundResult = AudioManager.PlaySound(sSound, vPosition, bMusic);
		}

		PlayAndFadeInInternal(sSound, fFadeInTime, fMaxDistance);
	}

	public void PlayFollowAndFadeIn(string sSound, Transform vTransform, float fFadeInTime, float fMaxDistance)
	{
		// We play the sound
		if (m_oSoundResult == null || !m_oSoundResult.ActingVariation.IsPlaying)
		{
			m_oSoundResult = AudioManager.PlaySoundAndFollow(sSound, vTransform);
		}

		PlayAndFadeInInternal(sSound, fFadeInTime, fMaxDistance);
	}

	private void PlayAndFadeInInternal(string sSound, float fFadeInTime, float fMaxDistance)
	{
		if (m_oSoundResult != null)
		{
			// A time of zero or less jumps straight to full volume and raises OnAudioFadedIn at
			// once.
			if (fFadeInTime <= 0)
			{
				m_bFadingOutSound = false;
				m_bFadingInSound = false;
				m_fElapsedTime = 0;
				m_fCurrentVolume = 1;
			
				if (OnAudioFadedIn != null)
				{
					OnAudioFadedIn();
				}
			}
			// Fade out was still on, change the values to create a smoother turnaround
			else if (m_bFadingOutSound)
			{
				m_fStartVolume = m_fCurrentVolume;
				m_fEndVolume = 1f;
				// The remaining time keeps the full-fade rate. At volume 0.4 with a 2 s fade, the
				// sound rises from 0.4 to 1 in 1.2 s.
				m_fTotalTime = fFadeInTime * (1f - m_fCurrentVolume);
				m_fElapsedTime = 0f;

				m_bFadingOutSound = false;
				m_bFadingInSound = true;
			}
			// Se lo primero que se reproduce
			else if (!m_bFadingInSound)
			{
				m_bFadingInSound = true;
				m_fCurrentVolume = 0f;
				m_fStartVolume = 0f;
				m_fEndVolume = 1f;
				m_fElapsedTime = 0f;
				m_fTotalTime = fFadeInTime;
			}

			// Update the sound
			m_oSoundResult.ActingVariation.AdjustVolume(m_fCurrentVolume);
			m_oSoundResult.ActingVariation.VarAudio.volume = m_fCurrentVolume;

			if (fMaxDistance != 0)
			{
				m_oSoundResult.ActingVariation.VarAudio.maxDistance = fMaxDistance;
			}
		}
		else
		{
			// Without a sound, both fades are dropped.
			m_bFadingInSound = false;
			m_bFadingOutSound = false;
		}
	}

	public void ChangePosition(Vector3 vNewPosition)
	{
		if (m_oSoundResult != null)
		{
			m_oSoundResult.ActingVariation.Trans.position = vNewPosition;
		}
	}
	//----------------------------------------------------------------------------------//
	public void SetPitch(float fPitch)
	{
		if (m_oSoundResult != null)
		{
			m_oSoundResult.ActingVariation.VarAudio.pitch = fPitch;
		}
	}
	//----------------------------------------------------------------------------------//
	public void FadeOutAndStop()
	{
		if (m_oSoundResult != null)
		{
			FadeOutAndStop(m_oSoundResult.ActingVariation.fadeOutTime);
		}
	}

	public void FadeOutAndStop(float fFadeOutTime)
	{
		if (m_oSoundResult != null)
		{
			if (fFadeOutTime <= 0)
			{
				m_oSoundResult.ActingVariation.Stop();
				m_oSoundResult.ActingVariation.AdjustVolume(1f);
				m_oSoundResult.ActingVariation.VarAudio.volume = 1f;

				m_oSoundResult = null;
			
				m_bFadingOutSound = false;
				m_bFadingInSound = false;
				m_fElapsedTime = 0;
				m_fCurrentVolume = 0;

				if (OnAudioFadedOut != null)
				{
					OnAudioFadedOut();
				}
			}
			// Fade in was still on, change the values to create a smoother turnaround
			else if (m_bFadingInSound)
			{
				m_fStartVolume = m_fCurrentVolume;
				m_fEndVolume = 0f;
				m_fElapsedTime = 0f;
				// At volume 0.4 with a 2 s fade, the sound falls to 0 in 0.8 s.
				m_fTotalTime = fFadeOutTime * m_fCurrentVolume;

				m_bFadingInSound = false;
				m_bFadingOutSound = true;

				// Update the sound
				m_oSoundResult.ActingVariation.AdjustVolume(m_fCurrentVolume);
				m_oSoundResult.ActingVariation.VarAudio.volume = m_fCurrentVolume;
			}
			// Es la primera vez que hacemos fade out
			else if (!m_bFadingOutSound)
			{
				m_bFadingOutSound = true;
				m_fCurrentVolume = 1f;
				m_fStartVolume = 1f;
				m_fEndVolume = 0f;
				m_fElapsedTime = 0f;
				m_fTotalTime = fFadeOutTime;

				// Update the sound
				m_oSoundResult.ActingVariation.AdjustVolume(m_fCurrentVolume);
				m_oSoundResult.ActingVariation.VarAudio.volume = m_fCurrentVolume;
			}
		}
	}

	public bool IsPlaying()
	{
		// A sound that has just started a fade in reads as not playing, because its volume is
		// still 0 until the first Update.
		return m_oSoundResult != null && m_fCurrentVolume != 0f;
	}

	public bool FadingOut
	{
		get { return m_bFadingOutSound; }
	}
}
