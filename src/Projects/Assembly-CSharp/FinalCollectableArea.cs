/*
 * Controls the gate to the final collectable. On start, if the saved count has reached the total,
 * it opens the gate at once, fades the secret area, clears the particles and jumps both texts to
 * the end. Otherwise it opens when the tramp enters the trigger while the gate is shut and exactly
 * one collectable is still missing. In that case it fades the secret area, stops the particles and
 * starts the first text fade.
 */
using UnityEngine;

public class FinalCollectableArea : MonoBehaviour
{
	[SerializeField]
	private	Gate					m_oFinalCollectableGate;

	[SerializeField]
	private	SecretArea				m_oFinalCollectableSecretArea;

	[SerializeField]
	private ParticleSystem  		m_oParticleSystem;

	private TriggeredByTramp		m_oTriggeredByTramp;

	[SerializeField]
	private FadeTextTrigger m_oTextFaderCollectable_01;

	[SerializeField]
	private FadeTextTrigger m_oTextFaderCollectable_02;

	private void Awake()
	{
		m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
	}

	private void Start()
	{
		if (AreCollectedAllCollectables())
		{
			m_oFinalCollectableGate.ImmediateOpenGate();
			m_oFinalCollectableSecretArea.FadeOut();
			m_oParticleSystem.Stop();
			m_oParticleSystem.Clear();

			m_oTextFaderCollectable_01.Fade();
			m_oTextFaderCollectable_01.FadeToEnd();
			
			m_oTextFaderCollectable_02.Fade();
			m_oTextFaderCollectable_02.FadeToEnd();
			m_oTextFaderCollectable_02.gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEntered;
	}

	private void OnDisable()
	{
		m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEntered;
	}

	private void TrampEntered()
	{
		// Needs exactly all but one collected; e.g. a total of 10 opens with 9 saved, but not with
		// 8 or 10.
		if (m_oFinalCollectableGate.GateOpen == false && LantaRa.SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) == CollectableManager.TotalCollectableCount - 1)
		{
			m_oFinalCollectableGate.OpenGate();
			m_oFinalCollectableSecretArea.FadeOut();
			m_oParticleSystem.Stop();

			m_oTextFaderCollectable_01.Fade();
		}
	}

	public bool AreCollectedAllCollectables()
	{
		return LantaRa.SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) >= CollectableManager.TotalCollectableCount;
	}
}
