/*
 * Plain component holding one actor's position, speed, acceleration, target point and transition
 * flags, shared by reference among FSMActorState instances.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class FSMBaseData : MonoBehaviour
    {
        public Vector3 m_vPosition;
        public Vector3 m_vSpeed;
        public Vector3 m_vAcceleration;
        public Vector3 m_vPointToReach;

        public bool m_bInTransition;
        private bool m_bTriggerRequest = false;
        public bool TriggerRequest { get { return m_bTriggerRequest; } set { m_bTriggerRequest = value; } }
    }
}
