using UnityEngine;

public class CameraWaterEffectManager : MonoBehaviour
{
    public delegate void CameraWaterEffectEvent();

    public event CameraWaterEffectEvent OnWaterEffectEnabled, OnWaterEffectDisabled;

    /// <summary>
    /// Reference to the water image effect
    /// </summary>
    private WaterImageEffect m_oWaterEffect;

    /// <summary>
    /// Count of active water planes; the effect is on while it is above zero.
    /// </summary>
    private int m_iActiveWaterPlane;
    
    private void Start()
    {
        // Fetched in Start. A plane activated before then is counted but cannot enable the effect.
        m_oWaterEffect = gameObject.GetComponent<WaterImageEffect>();
    }

    /// <summary>
    /// Callback to be called when a water plane has been activated
    /// </summary>
    public void WaterPlaneActivated()
    {
        m_iActiveWaterPlane++;

        //we only activates the effect with the first one
        if (m_iActiveWaterPlane == 1 && m_oWaterEffect != null)
        {
            // Only the step from 0 to 1 enables, so overlapping planes do not re-enable it.
            m_oWaterEffect.EnableEffect();
            if(OnWaterEffectEnabled != null)
            {
                OnWaterEffectEnabled();
            }
        }
    }

    /// <summary>
    /// Callback to be called when a water plane has been deactivated
    /// </summary>
    public void WaterPlaneDeactivated()
    {
        m_iActiveWaterPlane--;

        // Clamped so an extra deactivation cannot push the count below zero. Such a call at zero
        // still disables the effect and raises the event again.
        if (m_iActiveWaterPlane < 0)
        {
            m_iActiveWaterPlane = 0;
        }

        //we only deactivate the effect when the last one gets closed
        if (m_iActiveWaterPlane == 0 && m_oWaterEffect != null )
        {
            m_oWaterEffect.DisableEffect();
            if (OnWaterEffectDisabled != null)
            {
                OnWaterEffectDisabled();
            }
        }
    }
}
