/*
 * Plays the default clip of every listed legacy Animation each time a collider on the configured
 * layer enters this trigger. Awake adds the layer trigger and puts this object on z = 0, and the
 * event is subscribed only while enabled.
 */
using UnityEngine;

public class PlayLegacyAnimationTrigger : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    [SerializeField]
    private Animation[] m_aoAnimation;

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
    }

    protected void OnDisable()
    {
        m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
    }

    private void TriggerTrampEnter(GameObject oTramp)
    {
        for (int i = 0; i < m_aoAnimation.Length; i++)
        {
            m_aoAnimation[i].Play();
        }
    }
}
