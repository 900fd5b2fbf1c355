/*
 * Turns the character held by m_oTrampController toward a preset direction or a custom target over
 * 0.1 seconds, and reports this cinematic action as finished only when CharRotation raises
 * OnRotationFinished.
 */
using UnityEngine;

using PRIRALIX;

public class RotateCinematicAction : BaseCinematicAction
{
	private const float mk_fRotationTime = 0.1f;
	
	[SerializeField]
	private BaseRotation.eRotationState m_eRotation = BaseRotation.eRotationState.NONE;
	[SerializeField]
	private GameObject m_oCustomTarget = null;
	
	protected override void CinematicActionStarted()
	{
		if(m_oCustomTarget == null)
		{
			if(m_eRotation == BaseRotation.eRotationState.NONE)
			{
				Debug.LogError(gameObject.name + " No custom target assigned and NONE rotation set");
				return;
			}
		}
		// A custom target overrides m_eRotation; otherwise the BaseRotation state maps to the
		// CharRotation state with the same name, so both enums must share member names.
		CharRotation.eRotationState eRotation = m_oCustomTarget != null ? CharRotation.eRotationState.CUSTOM
			: (CharRotation.eRotationState)System.Enum.Parse(typeof(CharRotation.eRotationState), m_eRotation.ToString());
		CharRotation oRotation = m_oTrampController.GetComponent<CharRotation>();
		oRotation.OnRotationFinished += RotationFinished;
		oRotation.RotateTo(eRotation, mk_fRotationTime, true, m_oCustomTarget);
	}
	
	private void RotationFinished()
	{
		// Unsubscribing first stops a later rotation of the same component from finishing this
		// action again.
		m_oTrampController.GetComponent<CharRotation>().OnRotationFinished -= RotationFinished;
		CinematicActionFinished();
	}
}
