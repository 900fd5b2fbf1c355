/*
 * Shows two frame-rate readings in a UI Text: one measured from real time since startup and one
 * from scaled frame time, each averaged over half-second windows. The text turns red below 30 FPS.
 * Start applies the activate flag to the listed objects, and Update measures only while that flag
 * is set.
 */
using UnityEngine;

using UnityEngine.UI;

namespace UnityStandardAssets.Utility
{
    public class FPSCounter : MonoBehaviour
    {
        private bool m_bAudioDebug;

        private float m_FpsAccumulator = 0;
        private float m_FpsNextPeriod = 0;
        private float m_FpsLastRealTime = 0;

        private const float fpsMeasurePeriod = 0.5f;
        private float m_CurrentFps;

        private const string display = "Real: {0:F2} FPS";
        private const string display1 = "- Unity: {0:F2} FPS";


        private float m_fFrameCount = 0;
        private float m_fDeltaTime = 0;
        private float m_fFPS;
        private float m_fUpdateRate = 2.0f; // 2 updates per sec.

        private bool m_bActivate = true;

        [SerializeField]
        private Text m_Text;     // to show the result.

        [SerializeField]
        private GameObject[] m_aoObjects;

        private void Start()
        {
            for(int i = 0; i < m_aoObjects.Length; i++)
            {
                m_aoObjects[i].SetActive(m_bActivate);
            }
        }

        private void Update ()
        {
            if(m_bActivate)
            {
                m_FpsAccumulator++;
                // Real time ignores Time.timeScale. On the first frame the last time is 0, so the
                // whole time since startup joins the first window, which closes at once.
                m_FpsNextPeriod += Time.realtimeSinceStartup - m_FpsLastRealTime;
                m_FpsLastRealTime = Time.realtimeSinceStartup;

                if(m_FpsNextPeriod > fpsMeasurePeriod)
                {
                    // For example, 40 frames over 0.52 s give about 76.9 FPS; this window then
                    // restarts from zero.
                    m_CurrentFps = m_FpsAccumulator / m_FpsNextPeriod;
                    m_FpsAccumulator = 0;
                    m_FpsNextPeriod = 0;
                    // Both windows rewrite the same text and color, so whichever window closes
                    // last decides the color, judged by its own reading.
                    m_Text.text = string.Format(display, m_CurrentFps) + string.Format(display1, m_fFPS) + " Audio: " + !m_bAudioDebug;

                    if (m_CurrentFps < 30)
                    {
                        m_Text.color = Color.red;
                    }
                    else
                    {
                        m_Text.color = Color.black;
                    }
                }


                m_fFrameCount++;
                m_fDeltaTime += Time.deltaTime;
                if (m_fDeltaTime > 1.0f / m_fUpdateRate)
                {
                    m_fFPS = m_fFrameCount / m_fDeltaTime;
                    m_fFrameCount = 0;
                    // This window subtracts its period and carries the overshoot forward, unlike
                    // the real-time window.
                    m_fDeltaTime -= 1.0f / m_fUpdateRate;
                    
                    m_Text.text = string.Format(display, m_CurrentFps) + string.Format(display1, m_fFPS) + " Audio: " + !m_bAudioDebug;

                    if (m_fFPS < 30)
                    {
                        m_Text.color = Color.red;
                    }
                    else
                    {
                        m_Text.color = Color.black;
                    }
                }
            }
        }
    }
}
