/*
 * Opens its gate when every linked switch is on and closes it only when every switch is off; mixed
 * states leave the gate as it is. The on count is saved when a spawn point fires, restored on
 * respawn and zeroed on game restart.
 */
using UnityEngine;

public class GateSwitch : Gate {
    [SerializeField] private Switch[] m_aoSwitch;
    private int m_iSwitches;
    private int m_iLastSpawnSwitches;


    protected override void OnEnable() {
        base.OnEnable();
        // Handlers are added here and removed in OnDisable, so the count changes only while this
        // component is enabled.
        for(int i=0;i< m_aoSwitch.Length;i++){
            m_aoSwitch[i].On += SwitchOn;
            m_aoSwitch[i].Off += SwitchOff;
        }
    }

    protected override void OnDisable() {
        base.OnDisable();
        for (int i = 0; i < m_aoSwitch.Length; i++) {
            m_aoSwitch[i].On -= SwitchOn;
            m_aoSwitch[i].Off -= SwitchOff;
        }
    }

    protected override void GameRestarted() {
        base.GameRestarted();
        m_iLastSpawnSwitches= m_iSwitches = 0;
    }

    protected override void SpawnPointFired() {
        base.SpawnPointFired();
        m_iLastSpawnSwitches = m_iSwitches;
    }

    protected override void RestoreLastSpawnPointState() {
        base.RestoreLastSpawnPointState();
        m_iSwitches = m_iLastSpawnSwitches;
    }

    private void SwitchOn() {
        m_iSwitches++;
        CheckGateSwitch();
    }

    private void SwitchOff() {
        m_iSwitches--;
        CheckGateSwitch();
    }

    private void CheckGateSwitch() {
        if (m_iSwitches == m_aoSwitch.Length) {
            OpenGate();
        }
        else if(m_iSwitches == 0){
            CloseGate();
        }
    }
}
