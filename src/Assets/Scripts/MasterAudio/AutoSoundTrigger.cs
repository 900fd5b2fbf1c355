/*
 * Plays a sound while this object moves or rotates, as selected, and stops it on the first frame
 * in which neither tracked value changed.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AutoSoundTrigger : MonoBehaviour 
{
	[SerializeField]
	private string m_sSound = string.Empty;
	[Range(0.0f, 1.0f)]
	[SerializeField]
    private float m_fVolume = 0.5f;
    [SerializeField]
    private bool m_bRotate;
    [SerializeField]
    private bool m_bMove;

    private Quaternion m_qPreviousRot;
    private Vector3 m_v3PreviousPos;
    private PlaySoundResult m_oPSR;

	private void Awake()
	{
		// Only the tracked values get a starting value; for the others the check in Update is
		// skipped.
		if(m_bRotate)
		{
			m_qPreviousRot = transform.rotation;
		}
		if (m_bMove)
		{
			m_v3PreviousPos = transform.position;
		}
	}

	private void Update()
	{
		if (m_sSound != string.Empty)
		{
			bool bStop1 = true;
			bool bStop2 = true;

			if (m_bRotate && m_qPreviousRot != transform.rotation)
			{
				m_qPreviousRot = transform.rotation;
				PlaySound();
				bStop1 = false;
			}
			if (m_bMove && m_v3PreviousPos != transform.position)
			{
				m_v3PreviousPos = transform.position;
				PlaySound();
				bStop2 = false;
			}

			// Both flags stay true only when nothing tracked changed this frame.
			if(bStop1 && bStop2)
			{
				StopSound();
			}
		}
	}

	private void PlaySound()
	{
		// Continuous motion keeps a single sound playing, since a new one starts only when no
		// handle is held.
		if(m_oPSR == null)
		{
			m_oPSR = AudioManager.PlaySound(m_sSound, transform.position);
			if(m_oPSR != null)
			{
				m_oPSR.ActingVariation.AdjustVolume(m_fVolume);
			}
		}
	}

	private void StopSound()
	{
		if(m_oPSR != null)
		{
			m_oPSR.ActingVariation.Stop(false);
			AudioManager.Stop3DSound(m_sSound, transform);
			// Clearing the handle lets the next movement start a fresh sound.
			m_oPSR = null;
		}
	}
}
