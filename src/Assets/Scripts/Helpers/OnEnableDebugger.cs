/*
 * Calls ToPrint at Start, then again every m_fPrintTime seconds, because Check restarts the added
 * Timer with itself as the callback.
 */
using UnityEngine;

public class OnEnableDebugger : MonoBehaviour 
{
	[SerializeField]
	MeshCollider m_oCollider;

	void OnEnable () 
	{
	
	}

	bool m_bCheckedEnable = false;
	bool m_bCheckedDisable = false;
	Timer m_oTimer;

	[SerializeField]
	float m_fPrintTime = 10;

	void Start()
	{
		ToPrint();

		m_oTimer = gameObject.AddComponent<Timer>();
		m_oTimer.Start(m_fPrintTime, Check);
	}

	void Check()
	{
		ToPrint();
		m_oTimer.Start(m_fPrintTime, Check);
	}
	
	void ToPrint()
	{
	}
}
