/*
 * When the tramp enters this zone, tells the scene's EarthRotatePower whether camera shake is
 * allowed, using this zone's own flag.
 */
using UnityEngine;

public class CameraShakeZone : MonoBehaviour
{
    private EarthRotatePower m_oRotationPower;

    private TriggeredByTramp m_oTriggeredByTramp;

    [SerializeField]
    private bool m_bAllowCameraShake = true;

    protected void Awake()
    {
        m_oRotationPower = GameObject.FindObjectOfType<EarthRotatePower>();
        // Added in Awake so the trigger exists before OnEnable subscribes to it.
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
    }

    protected void OnEnable()
    {
        m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
    }

    protected void OnDisable()
    {
        m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
    }

    private void TrampEnter()
    {
        m_oRotationPower.AllowCameraShake(m_bAllowCameraShake);
    }
}
