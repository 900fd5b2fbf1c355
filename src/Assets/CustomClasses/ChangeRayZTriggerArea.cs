/*
 * Moves a SunRay's ray plane to m_fZToSet while an object on the tramp layer is inside this
 * object's trigger, and back to 0 when it leaves or the game restarts. Awake adds the
 * TriggeredByLayerNoStay, and OnEnable and OnDisable attach and detach both handlers.
 */
using System;
using UnityEngine;

public class ChangeRayZTriggerArea : BaseComponent
{
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    [SerializeField]
    private SunRay m_oSunRay = null;
    [SerializeField]
    private float m_fZToSet = 0;

    private TriggeredByLayerNoStay m_oTriggeredByTramp;

    protected override void Awake()
    {
        base.Awake();

        // trigger
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
        m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);

        // need before the next script test
        Vector3 v = transform.position;
        v.z = 0;
        transform.position = v;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // tramp enter trigger
        m_oTriggeredByTramp.OnTriggerLayerEnter += new Action<GameObject>(TriggerTrampEnter);
        m_oTriggeredByTramp.OnTriggerLayerExit += new Action<GameObject>(TriggerTrampExit);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // tramp enter trigger
        m_oTriggeredByTramp.OnTriggerLayerEnter -= new Action<GameObject>(TriggerTrampEnter);
        m_oTriggeredByTramp.OnTriggerLayerExit -= new Action<GameObject>(TriggerTrampExit);
    }

    private void TriggerTrampEnter(GameObject oTramp)
    {
        m_oSunRay.ChangeRayPlaneZ(m_fZToSet);
    }

    private void TriggerTrampExit(GameObject oTramp)
    {
        // Exit returns to 0 rather than to a saved value, so the plane's z from before entry is
        // not kept.
        m_oSunRay.ChangeRayPlaneZ(0);
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        m_oSunRay.ChangeRayPlaneZ(0);
    }
}
