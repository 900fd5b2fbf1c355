/*
 * While a collider on the configured layer is inside this trigger, the right and left offsets are
 * applied to the player input's point y position, and leaving sets both back to zero. Awake adds
 * the layer trigger and moves this object onto z = 0, and the events are subscribed only while
 * enabled.
 */
using UnityEngine;

public class InputPointOffset : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    [SerializeField]
    private PRIRALIX.TrampPlayerInput m_oTrampInput;
    [SerializeField]
    private float m_fRightDirectionOffset;
    [SerializeField]
    private float m_fLeftDirectionOffset;

    private TriggeredByLayerNoStay m_oTriggeredByTramp;

    protected void Awake()
    {
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
        m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);
        Vector3 v3Pos = transform.position;
        v3Pos.z = 0;
        transform.position = v3Pos;
    }

    protected void OnEnable()
    {
        m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
        m_oTriggeredByTramp.OnTriggerLayerExit += TriggerTrampExit;
    }

    protected void OnDisable()
    {
        m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
        m_oTriggeredByTramp.OnTriggerLayerExit -= TriggerTrampExit;
    }


    private void TriggerTrampEnter(GameObject oTramp)
    {
        m_oTrampInput.SetPointPositionYOffset(m_fRightDirectionOffset, m_fLeftDirectionOffset);
    }

    private void TriggerTrampExit(GameObject oTramp)
    {
        // Sets zero rather than restoring a previous value, so an offset set elsewhere is lost on
        // exit.
        m_oTrampInput.SetPointPositionYOffset(0, 0);
    }
}
