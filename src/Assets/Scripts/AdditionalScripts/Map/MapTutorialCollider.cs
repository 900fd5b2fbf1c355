/*
 * Unlocks the map the first time something on the configured tramp layer sets off this object's
 * TriggeredByLayer. While enabled, it subscribes to OnTriggerLayerUpdate. On the first trigger it
 * sets the saved unlock flag to 1 and starts the map button tutorial effect.
 */
using UnityEngine;

public class MapTutorialCollider : MonoBehaviour
{
    [SerializeField]
    private GUI_MapButtonEffect m_scpMapTutorialEffect;
    [SerializeField]
    private GUI_MapButtonEffect m_scpAndroidTVMapTutorialEffect;
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    private TriggeredByLayer m_oTriggeredByTramp;

    private void Awake()
    {
        m_oTriggeredByTramp = gameObject.GetComponent<TriggeredByLayer>();
    }

    private void OnEnable()
    {
        // The component is looked up again if Awake found none, so enabling later still gets a
        // subscription.
        if (m_oTriggeredByTramp == null)
        {
            m_oTriggeredByTramp = gameObject.GetComponent<TriggeredByLayer>();
        }

        if (m_oTriggeredByTramp != null)
        {
            m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);
            // Each subscription here is matched by the removal in OnDisable, so repeated enable
            // cycles keep a single handler.
            m_oTriggeredByTramp.OnTriggerLayerUpdate += TriggerTramp;
        }
    }

    private void OnDisable()
    {
        if (m_oTriggeredByTramp == null)
        {
            m_oTriggeredByTramp = gameObject.GetComponent<TriggeredByLayer>();
        }

        if (m_oTriggeredByTramp != null)
        {
            m_oTriggeredByTramp.OnTriggerLayerUpdate -= TriggerTramp;
        }
    }

    private void TriggerTramp(GameObject oTramp)
    {
        // Once the flag is 1, later triggers do nothing, so this method starts the tutorial only
        // on the first trigger per save.
        if (LantaRa.SaveLoad.GetInt(GUI_Map.MapUnlockedKey, 0) == 0)
        {
            LantaRa.SaveLoad.SetInt(GUI_Map.MapUnlockedKey, 1);
            m_scpMapTutorialEffect.ActivateMapTutorial();
        }
    }
}
