/*
 * Measures frames per second, recomputed once more than 0.25 s of frame time has gathered, and
 * draws the value as a label; the component persists across scene loads.
 */
using UnityEngine;

public class FrameDebugger : MonoBehaviour 
{
	private float m_fFrameCount = 0;
	private float m_fDeltaTime = 0;
	private float m_fFPS;
	private float m_fUpdateRate = 4.0f; // 4 updates per sec.

	void Start ()
	{
		DontDestroyOnLoad (this);
	}

	void Update ()
	{
		m_fFrameCount++;
		m_fDeltaTime += Time.deltaTime;
		if (m_fDeltaTime > 1.0f / m_fUpdateRate)
		{
			m_fFPS = m_fFrameCount / m_fDeltaTime;
			m_fFrameCount = 0;
			// Subtracting the period instead of zeroing keeps the overshoot: 16 frames over 0.26 s
			// give about 61.5 FPS and leave 0.01 s for the next window.
			m_fDeltaTime -= 1.0f / m_fUpdateRate;
		}
	}

	void OnGUI ()
	{
		GUI.Label(new Rect(50, 50, 500, 20), " FPS = " + m_fFPS);
	}
}
