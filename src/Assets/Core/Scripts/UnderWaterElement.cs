/*
 * Moves this object onto layer 26 while a CameraWaterEffectManager reports the water effect on,
 * and puts back the layer recorded in Start when it turns off. The manager is found in Awake if
 * none is assigned; handlers are subscribed in OnEnable and removed in OnDisable so a disabled
 * object ignores the events.
 */
using UnityEngine;

public class UnderWaterElement : MonoBehaviour 
{
    private const int mc_iWaterObjectLayer = 26;

    [SerializeField]
    private CameraWaterEffectManager m_oCWEM;

    private int m_iOriginalObjectLayer;

    protected void Awake()
    {
        if (m_oCWEM == null)
        {
            m_oCWEM = FindObjectOfType<CameraWaterEffectManager>();
        }
    }

	// Use this for initialization
	protected void Start() 
    {
        // Recorded once, so later layer changes made by other code are not restored by
        // ResetElementLayer.
        m_iOriginalObjectLayer = gameObject.layer;
	}
	
    protected void OnEnable()
    {
        if (m_oCWEM != null)
        {
            m_oCWEM.OnWaterEffectEnabled += SetToWaterElementLayer;
            m_oCWEM.OnWaterEffectDisabled += ResetElementLayer;
        }
    }

    protected void OnDisable()
    {
        if (m_oCWEM != null)
        {
            m_oCWEM.OnWaterEffectEnabled -= SetToWaterElementLayer;
            m_oCWEM.OnWaterEffectDisabled -= ResetElementLayer;
        }
    }

    private void SetToWaterElementLayer()
    {
        gameObject.layer = mc_iWaterObjectLayer;
    }

    private void ResetElementLayer()
    {
        gameObject.layer = m_iOriginalObjectLayer;
    }

}
