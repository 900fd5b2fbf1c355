/*
 * Gate that opens the first time an object on m_lmTriggerLayer enters its trigger.
 */
using UnityEngine;

public class GateLayer : Gate {
    [SerializeField]
    private LayerMask m_lmTriggerLayer;

    private TriggeredByLayerNoStay m_oTriggeredByLayer;

    protected override void Awake() {
        base.Awake();
        m_oTriggeredByLayer = gameObject.AddComponent<TriggeredByLayerNoStay>();
        m_oTriggeredByLayer.SetLayer(m_lmTriggerLayer);
    }

    protected override void OnEnable() {
        base.OnEnable();
        // The null check keeps subscription from failing if the trigger component was not created.
        if(m_oTriggeredByLayer != null)
            m_oTriggeredByLayer.OnTriggerLayerEnter += TriggerLayerEnter;
    }

    protected override void OnDisable() {
        base.OnDisable();
        if(m_oTriggeredByLayer != null)
            m_oTriggeredByLayer.OnTriggerLayerEnter -= TriggerLayerEnter;
    }

    private void TriggerLayerEnter(GameObject oFruit) {
        // Entries after the gate is open are ignored.
        if(!m_bOpenGate)
            OpenGate();
    }
}
