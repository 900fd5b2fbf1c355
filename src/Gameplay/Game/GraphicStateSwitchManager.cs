/*
 * Relays god-mode changes from one assigned MaskManager instance to every listed
 * GraphicStateSwitch. When god mode starts, each switch's renderer gets the god material set, and
 * when it finishes, each gets the human set. The handlers are subscribed only while the component
 * is enabled and only in play mode, so enabling it in the editor leaves the events untouched.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GraphicStateSwitchManager : MonoBehaviour
{
    [SerializeField]
    private MaskManager                          m_oMaskManager;
    [SerializeField]
    private GraphicStateSwitch[]                m_aoSwitches;

    private void OnEnable()
    {
        if (Application.isPlaying == true)
        {
            m_oMaskManager.OnGodModeStarted += GodModeStarted;
            m_oMaskManager.OnGodModeFinished += GodModeFinished;
        }
    }

    private void OnDisable()
    {
        if (Application.isPlaying == true)
        {
            m_oMaskManager.OnGodModeStarted -= GodModeStarted;
            m_oMaskManager.OnGodModeFinished -= GodModeFinished;
        }
    }

    private void GodModeStarted()
    {
        for(int c = 0; c < m_aoSwitches.Length; c++)
        {
            m_aoSwitches[c].SwitchToGodMaterial();
        }
    }

    private void GodModeFinished()
    {
        for(int c = 0; c < m_aoSwitches.Length; c++)
        {
            m_aoSwitches[c].SwitchToHumanMaterial();
        }
    }
} 
