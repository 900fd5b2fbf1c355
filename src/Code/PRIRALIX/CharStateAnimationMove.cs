/*
 * Base state for animation-driven moves that settle the character under its hips when the state
 * ends. On entry it reads an optional snap rotation and an optional sound from the data
 * dictionary. ExitBegin first repositions through the overridable InternalStateExit, then applies
 * the snap rotation instantly, then runs the base exit. Water entry and exit are passed to the
 * floating component.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRALIX
{
    /// <summary>
    /// This class correct the position of the character using the hips of the charracter.
    /// It can use a rotation to use, useful for e.g. spawning when a camera can only see the back of the pyramid.
    /// </summary>
    public class CharStateAnimationMove : CharStateWaterInteraction
    {
        //-----------------------------------------------------------------
        #region CONST
        private const string mk_sDataField_SnapRotation = "snapRotation";
        private const string mk_sDataField_AnimSound    = "sound";
        /// <summary>
        /// Name written into m_sState by SetupStateType.
        /// </summary>
        private const string mk_sState                  = "CharAnimationMove";
        #endregion

        //-----------------------------------------------------------------
        #region MEMBERS
        [SerializeField]
        protected CharRotation              m_oCharRotation     = null;
        [SerializeField]
        protected Transform                 m_oHeapTransform    = null;
        [SerializeField]
        protected Vector3                   m_vHipsOffset       = Vector3.zero;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_MEMBERS
        private CharRotation.eRotationState m_eSnapRotation     = CharRotation.eRotationState.NONE;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_METHODS
        protected override void SetupStateType()
        {
            m_sState = mk_sState;
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);          
        }

        public override void EnterBegin(Dictionary<string, string> dicData)
        {
            // Reset on every entry so that a rotation from an earlier entry is not reapplied. The
            // parsed integer is cast straight to the enum.
            m_eSnapRotation = CharRotation.eRotationState.NONE;
            if (dicData.ContainsKey(mk_sDataField_SnapRotation))
            {
                int iRotationState  = int.Parse(dicData[mk_sDataField_SnapRotation]);
                m_eSnapRotation     = (CharRotation.eRotationState)iRotationState;
            }

            if (dicData.ContainsKey(mk_sDataField_AnimSound))
            {
                string sSound = dicData[mk_sDataField_AnimSound];
                // The sound is attached to the target transform, so it follows the character.
                AudioManager.Play3DSound(sSound, m_oTargetTransform);
            }
        }

        public override void ExitBegin()
        {
            // Position is fixed before the rotation snap. Subclasses can override this step; the
            // correction state skips it when gravity is on.
            InternalStateExit();

            if (m_eSnapRotation != CharRotation.eRotationState.NONE)
            {
                // A duration of 0.0f makes the turn instant at exit.
                m_oCharRotation.RotateTo(m_eSnapRotation, 0.0f);
            }

            base.ExitBegin();
        }

        protected override void WaterEnter()
        {
            // Passes the current water volume's transform to the floating component.
            m_oCharFloating.EnterInWater(Water.transform);
        }

        protected override void WaterExit()
        {
            m_oCharFloating.ExitFromWater();
        }

        #region PROTECTED
        protected virtual void InternalStateExit()
        {
            // For example, hips at (2,1.5,0.3) with offset (0,1,0) give (2,0.5,0). Zeroing z keeps
            // the character on the z = 0 plane.
            Vector3 vHeapPosition = m_oHeapTransform.position - m_vHipsOffset;
            vHeapPosition.z = 0f;

            m_oTargetTransform.position = vHeapPosition;
            Position = vHeapPosition;
        }
        #endregion
        #endregion
    }
}
