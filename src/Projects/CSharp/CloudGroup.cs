/*
 * Coordinates a set of clouds. At start it gives each cloud the whole list to build its
 * neighbours. It turns every cloud on as soon as any cloud reports Active, and off again when none
 * do. The Play and Stop audio methods keep per-state reference counts, so each storm loop plays
 * once while at least one cloud is in that state. While active, it adds up rain for the statistics
 * in batches.
 */
using UnityEngine;

public class CloudGroup : MonoBehaviour
{
	private const float			mk_fStatsRainPerSecond_Rain = 1f;
	private const float			mk_fStatsRainPerSecond_Storm = 1.5f;
	private const float			mk_fStatsRainPerSecond_ThunderStorm = 2.25f;
	private const float			mk_fStatsRainPartialBeforeUpdateStats = 7f;

	[SerializeField]
	protected	Cloud[]			m_aoClouds;
	[SerializeField]
	private		Statistics		m_oStats;
	[SerializeField]
	private		string			m_sPowers_storm_rain = "sfx_powers_storm_rain";
	[SerializeField]
	private		string			m_sPowers_storm_dark = "sfx_powers_storm_dark";
	[SerializeField]
	private		string			m_sPowers_storm_thunder = "sfx_powers_storm_thunder";

	private		AudioFade		m_oRainAudio;
	private		AudioFade		m_oStormAudio;
	private		AudioFade		m_oThunderStormAudio;
	private		int				m_iRainAudioCount = 0;
	private		int				m_iStormAudioCount = 0;
	private		int				m_iThunderStormAudioCount = 0;

	private		float			m_fPartialRainHeight = 0f;			// Partial group rain before updating statistcs.

	private		bool			m_bActive;					// True if the group has one cloud active.

	protected void Start()
	{
		// Store cloud adjacents
		for (int i = 0; i < m_aoClouds.Length; ++i)
		{
			// Every cloud receives the same array, which includes itself; CreateAdjs skips self
			// and relies on that.
			m_aoClouds[i].CreateAdjs(m_aoClouds);
		}

		// Audio
		m_bActive = false;

		m_oRainAudio = gameObject.AddComponent<AudioFade>();
		m_oStormAudio = gameObject.AddComponent<AudioFade>();
		m_oThunderStormAudio = gameObject.AddComponent<AudioFade>();
	}

	protected void Update()
	{
		if (m_bActive)
		{
			// Rain statistics accumulate only while the group is active, and a group that has just
			// gone inactive still counts this frame.
			if (IsGroupInactive())
			{
				m_bActive = false;
				// Disable all clouds.
				for (int i = 0; i < m_aoClouds.Length; ++i)
				{
					m_aoClouds[i].Active = false;
				}
			}

			ComputeRainStats();
		}
		else if (!IsGroupInactive())
		{
			m_bActive = true;
			for (int i = 0; i < m_aoClouds.Length; ++i)
			{
				m_aoClouds[i].Active = true;
			}
		}
	}

	private bool IsGroupInactive()
	{
		for (int i = 0; i < m_aoClouds.Length; ++i)
		{
			if (m_aoClouds[i].Active)
			{
				return false;
			}
		}

		return true;
	}
	
	private void ComputeRainStats()
	{
		if(m_iRainAudioCount > 0)
		{
			m_fPartialRainHeight += mk_fStatsRainPerSecond_Rain * Time.deltaTime;
		}
		
		if(m_iStormAudioCount > 0)
		{
			m_fPartialRainHeight += mk_fStatsRainPerSecond_Storm * Time.deltaTime;
		}
		
		if(m_iThunderStormAudioCount > 0)
		{
			m_fPartialRainHeight += mk_fStatsRainPerSecond_ThunderStorm * Time.deltaTime;
		}

		// The partial amount is flushed once it reaches 7. Rain alone flushes after about 7 s, and
		// rain plus storm, at 2.5 per second, after about 2.8 s.
		if (m_fPartialRainHeight >= mk_fStatsRainPartialBeforeUpdateStats)
		{
			m_oStats.AddRain(m_fPartialRainHeight);
			m_fPartialRainHeight = 0f;
		}
	}

	public void PlayRainAudio()
	{
		++m_iRainAudioCount;
		// Only the first cloud to enter this state starts the loop; the matching Stop fades it out
		// when the count falls back to 0.
		if(m_iRainAudioCount == 1)
		{
			m_oRainAudio.PlayAndFadeIn(m_sPowers_storm_rain, transform.position, false);
		}
	}

	public void StopRainAudio()
	{
		--m_iRainAudioCount;
		if(m_iRainAudioCount == 0)
		{
			m_oRainAudio.FadeOutAndStop();
		}
	}

	public void PlayStormAudio()
	{
		++m_iStormAudioCount;
		if(m_iStormAudioCount == 1)
		{
			m_oStormAudio.PlayAndFadeIn(m_sPowers_storm_dark, transform.position, false);
		}
	}

	public void StopStormAudio()
	{
		--m_iStormAudioCount;
		if(m_iStormAudioCount == 0)
		{
			m_oStormAudio.FadeOutAndStop();
		}
	}

	public void PlayTSAudio()
	{
		++m_iThunderStormAudioCount;
		if(m_iThunderStormAudioCount == 1)
		{
			m_oThunderStormAudio.PlayAndFadeIn(m_sPowers_storm_thunder, transform.position, false);
		}
	}

	public void StopTSAudio()
	{
		--m_iThunderStormAudioCount;
		if(m_iThunderStormAudioCount == 0)
		{
			m_oThunderStormAudio.FadeOutAndStop();
		}
	}
}
