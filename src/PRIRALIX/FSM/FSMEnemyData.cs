/*
 * Per-enemy fields shared by the enemy controller and the active FSMEnemyState, mostly filled in
 * Awake.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class FSMEnemyData : FSMBaseData
    {
        public bool m_bDontWalk;
        public Transform[] m_aoPathPoints;

        public int m_iNextPoint;

        public bool m_bDead = false;
        public SFXManager m_oSFXManager;
    }
}
