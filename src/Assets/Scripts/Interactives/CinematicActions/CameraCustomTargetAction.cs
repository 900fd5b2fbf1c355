/*
 * A cinematic step that hands itself to Camera_Manager, which reads the target point's position
 * and rotation, the transition time, the ease type and the rotate flag through these properties.
 * The step finishes when the manager calls back.
 */
using UnityEngine;

public class CameraCustomTargetAction : BaseCinematicAction {
	[SerializeField]private Camera_Manager m_oCameraManager;
	[SerializeField]private GameObject m_oPoint;
	[SerializeField]private bool m_bRotate;
	[SerializeField]private bool m_bDebug;
	[SerializeField]private float m_fTransitionTime = 1.0f;
	[SerializeField]private iTween.EaseType m_eType = iTween.EaseType.easeInOutSine;
	[SerializeField]private bool m_bDeactivateCustomTarget = true;

	protected override void CinematicActionStarted(){
		// When m_bDeactivateCustomTarget is false the cinematic camera is used; otherwise control
		// returns to the character camera.
		if(!m_bDeactivateCustomTarget) m_oCameraManager.ActivateCinematicCamera(this, CameraCustomTargetFinished);
		else m_oCameraManager.ActivateTrampCamera(this, CameraCustomTargetFinished);
	}

	private void CameraCustomTargetFinished(){
		CinematicActionFinished();
	}

	public Vector3 Target{ get { return m_oPoint.transform.position; } }
	public Vector3 TargetRotation{ get { return m_oPoint.transform.eulerAngles; } }
	public float TransitionTime{ get { return m_fTransitionTime; } }
	public iTween.EaseType Ease{ get { return m_eType; } }
	public bool Rotate{ get { return m_bRotate; } }
}
