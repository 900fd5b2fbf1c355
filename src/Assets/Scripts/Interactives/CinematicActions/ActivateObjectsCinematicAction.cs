/*
 * A cinematic step that turns a set of objects on or off, following m_bActivate. It then reports
 * finished through a 0.1 s Timer that can be paused.
 */
using UnityEngine;

public class ActivateObjectsCinematicAction : BaseCinematicAction {
	[SerializeField]private bool m_bActivate = true;
	[SerializeField]private GameObject[] m_aoObjectsToActivate;
	[SerializeField]private GameObject[] m_aoObjectsToActivate_Android;
	
	private Timer m_oTimer;

	protected override void Awake(){
		base.Awake();
		m_oTimer = gameObject.AddComponent<Timer>();
	}

	protected override void CinematicActionStarted(){
		// The Android list wins whenever it has entries; otherwise the default list is used, and
		// that list must then be assigned.
		if(m_aoObjectsToActivate_Android != null && m_aoObjectsToActivate_Android.Length > 0){
			for (int i = 0; i < m_aoObjectsToActivate_Android.Length; ++i) {
				m_aoObjectsToActivate_Android[i].SetActive(m_bActivate);
			}
		} else {
			for (int i = 0; i < m_aoObjectsToActivate.Length; ++i) {
				m_aoObjectsToActivate[i].SetActive(m_bActivate);
			}
		}
		
		m_oTimer.Start(0.1f, CinematicActionFinished);
	}
	
	public override void OnPause(){
		m_oTimer.Pause();
	}
	
	public override void OnUnPause(){
		m_oTimer.UnPause();
	}
}
