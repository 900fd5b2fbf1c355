/*
 * Tells the main camera's CameraWaterEffectManager when this renderer becomes visible or
 * invisible, so the manager can track water planes on screen.
 */
using UnityEngine;

public class WaterPlaneLogic : MonoBehaviour 
{
    private CameraWaterEffectManager m_oEffectManager;

	// Use this for initialization
	void Start () 
    {
        m_oEffectManager = Camera.main.gameObject.GetComponent<CameraWaterEffectManager>();
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    private void OnBecameVisible()
    {
        // Fetched again on every visibility gain instead of relying on the lookup made in Start.
        m_oEffectManager = Camera.main.gameObject.GetComponent<CameraWaterEffectManager>();
        if (m_oEffectManager != null)
        {
            m_oEffectManager.WaterPlaneActivated();
        }
    }

    private void OnBecameInvisible()
    {
        if (m_oEffectManager != null)
        {
            m_oEffectManager.WaterPlaneDeactivated();
        }
    }
}
