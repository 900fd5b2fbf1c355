/*
 * Extends the collectable with a closing effect. If it is already caught on load, its text fade is
 * jumped to the end and its particles play. If it is caught during play, the fade starts normally
 * after the base catch hides it.
 */
using UnityEngine;

public class FinalCollectable : BaseCollectable
{
	[SerializeField]
	private ParticleSystem[] m_aoParticleSystem;

	[SerializeField]
	private FadeTextTrigger m_oTextFaderCollectable_03;

	protected override void Start()
	{
		base.Start ();

		if (Catched)
		{
			m_oTextFaderCollectable_03.Fade();
			m_oTextFaderCollectable_03.FadeToEnd();

			FinalCollectableSFX();
		}
	}

	protected override void Catch()
	{
		base.Catch();

		m_oTextFaderCollectable_03.Fade();

		FinalCollectableSFX();
	}

	private void FinalCollectableSFX()
	{
		for (int i = 0; i < m_aoParticleSystem.Length; ++i)
		{
			m_aoParticleSystem[i].Play (true);
		}
	}
}
