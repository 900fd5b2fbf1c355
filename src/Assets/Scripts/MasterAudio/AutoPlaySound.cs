/*
 * Plays the named sound once at Start, at this position and with the set volume. Depending on two
 * flags, it then pauses and resumes the sound around god mode or around game pause.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AutoPlaySound : GameComponent
{
	[SerializeField]
	private string m_sSound = string.Empty;
	[SerializeField]
    [Range(0.0f, 1.0f)]
	private float m_fVolume = 0.5f;
	[SerializeField]
	private bool m_bPlayOnlyInNormalMode;
	[SerializeField]
	private bool m_bPlayOnlyInGame;

	private PlaySoundResult m_oPSR;

	protected override void Start()
	{
		base.Start();

		// An empty name plays nothing; if AudioManager returns null, no handle is kept and the
		// volume is not adjusted.
		if(m_sSound != string.Empty)
		{
			m_oPSR = AudioManager.PlaySound(m_sSound, transform.position);
			if(m_oPSR != null)
			{
				m_oPSR.ActingVariation.AdjustVolume(m_fVolume);
			}
		}
	}

	protected override void GodModeStarted()
    {
    	base.GodModeStarted();
    	// Only sounds marked for normal mode are paused while god mode runs; GodModeFinished
    	// resumes them the same way.
    	if(m_bPlayOnlyInNormalMode)
		{
			m_oPSR.ActingVariation.VarAudio.Pause();
		}
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();
        if(m_bPlayOnlyInNormalMode)
		{
			m_oPSR.ActingVariation.VarAudio.UnPause();
		}
    }

    protected override void Pause()
    {
    	base.Pause();
    	if(m_bPlayOnlyInGame)
    	{
    		m_oPSR.ActingVariation.VarAudio.Pause();
    	}
    }

    protected override void UnPause()
    {
    	base.UnPause();
    	if(m_bPlayOnlyInGame)
    	{
    		m_oPSR.ActingVariation.VarAudio.UnPause();
    	}
    }
}
