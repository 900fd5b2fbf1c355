/*
 * Per-character fields added to the base data component and shared by the controller and the
 * active FSMCharState, which reaches them through its properties.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class FSMCharData : FSMBaseData
    {
        public Vector3 m_vAnimationPointToReach;

        public Grab m_oCurrentGrab;

        public Ladder m_oLadder;
        public bool m_bLadderInteractionEnabled;

        public FSMCharController.JumpDirection m_eJumpDirection;

        public float m_fLastGroundedHeight;

        public GFWaterBase m_oWater;

        public bool m_bUsingVirtualStick;
        public Vector3 m_vVSDirection;
    }
}
