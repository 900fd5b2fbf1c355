/*
 * Player-only fields for key use, power unlock, portal and final win, shared with the active state
 * through the character data component.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class FSMTrampData : FSMCharData
    {
        // Key gestiton
        public Transform m_oKeyPointTarget;
        public Key m_oKey;
        public GateKey m_oGateKey;

        // PowerUnlock
        public BasePowerUnlock m_oPowerUnlock;

        // Portal
        public Portal m_oTargetPortal;

        //Final
        public bool m_bFinalWin;
        public bool m_bAscension;
    }
}
