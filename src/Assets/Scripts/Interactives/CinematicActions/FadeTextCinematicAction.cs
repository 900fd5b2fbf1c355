/*
 * Fades text triggers paired by index. For each slot it fades the main trigger if that trigger is
 * active in the hierarchy, otherwise the alternative at the same index if that one is active. It
 * finishes after a 0.1 s pausable Timer.
 */
using UnityEngine;

public class FadeTextCinematicAction : BaseCinematicAction {
	[SerializeField]private FadeTextTrigger[] m_aoTextFader;
	[SerializeField]private FadeTextTrigger[] m_aoAlternativeTextFader;
	
	private Timer m_oTimer;
	
	protected override void Awake(){
		base.Awake();
		m_oTimer = gameObject.AddComponent<Timer>();
	}
	
	protected override void CinematicActionStarted(){
		for (int i = 0; i < m_aoTextFader.Length; ++i) {
			if(m_aoTextFader[i].gameObject.activeInHierarchy){
				m_aoTextFader[i].Fade();
			}else if(m_aoAlternativeTextFader[i].gameObject.activeInHierarchy){
				m_aoAlternativeTextFader[i].Fade();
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
