/*
 * Gate that opens when the scene's Moon object shows and closes when it hides.
 */
using UnityEngine;

public class MoonGate : Gate {
    private Moon m_oMoon;

    protected override void Start(){
        base.Start();
        GameObject oMoonGO= GameObject.Find("Moon");
        if (oMoonGO != null) {
            m_oMoon = oMoonGO.GetComponent<Moon>();
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        // Unity runs OnEnable before Start, so the lookup is repeated here for the first enable.
        // Without a Moon an error is logged and the gate never reacts.
        if (m_oMoon == null) {
            GameObject oMoonGO = GameObject.Find("Moon");
            if (oMoonGO != null) {
                m_oMoon = oMoonGO.GetComponent<Moon>();
            }
        }

        if (m_oMoon != null) {
            m_oMoon.OnMoonShow += MoonShowed;
            m_oMoon.OnMoonHide += MoonHided;
        }
        else {
            Debug.LogError("No moon in the level, needed for MoonMovingPlatform");
        }
    }

    protected override void OnDisable(){
        base.OnDisable();
        if(m_oMoon != null){
            m_oMoon.OnMoonShow -= MoonShowed;
            m_oMoon.OnMoonHide -= MoonHided;
        }
    }

    private void MoonShowed() {
        // The m_bOpenGate checks keep repeated events from reopening or reclosing the gate.
        if(!m_bOpenGate){
            OpenGate();
        }
    }

    private void MoonHided() {
        if(m_bOpenGate){
            CloseGate();
        }
    }
}
