using UnityEngine;

public class RotateCinematicAction : BaseCinematicAction
{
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
	}
	
	private void RotationFinished()
	{
		CinematicActionFinished();
	}
}
