/*
 * Moves the character along an animation toward a target point, easing the move with a per-index
 * curve sampled at the animator's normalized time. EnterBegin first runs the base entry (snap
 * rotation and sound), then reads the curve index and the gravity and rotation flags from the data
 * dictionary, and fixes the start and end points. UpdateState and UpdateTransitionIn can turn the
 * character, and UpdateState runs the interpolation only when an index was given.
 * InterpolatedUpdate either lerps the whole position or lerps only x while CharGravity supplies y.
 * On exit, the character snaps to its hips only when gravity was off.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRALIX
{
    /// <summary>
    /// Added interpolation for the animation
    /// </summary>
    public class CharStateAnimationCorrection : CharStateAnimationMove
    {
        //-----------------------------------------------------------------
        #region CONST
        private const string	mk_sAnimCorrectionIndexData = "animCorrection";
        /// <summary>
        /// Key for the flag that hands vertical motion to CharGravity.
        /// </summary>
        private const string	mk_sUseGravity_Data			= "useGravity";
        private const string	mk_sResetParent_Data		= "resetParent";
        /// <summary>
        /// Key for the flag that lets CharRotation run during this state.
        /// </summary>
        private const string	mk_sUpdateRotation_Data		= "updateRotation";
        private const string	mk_sState					= "CharAnimationCorrection";
        #endregion

        //-----------------------------------------------------------------
        #region MEMBERS
        private int						m_iAnimationCorrectionIndex = -1;

        [SerializeField]
        private AnimationCorrectionData[]	m_aoAnimationCorrections	= null;
        [SerializeField]
        private CharGravity				m_oCharGravity				= null;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_MEMBERS
        private Vector3					m_vInitialPosition;
        /// <summary>
        /// Start and end of the lerp. In world space when unparented, relative to the parent's
        /// position when parented.
        /// </summary>
        private Vector3					m_vEndPosition;

        private bool                    m_bUseGravity               = false;
        /// <summary>
        /// Set at entry when the target has a parent, so the lerp works in parent-relative
        /// coordinates.
        /// </summary>
        private bool                    m_bUseLocalPosition         = false;
        private bool                    m_bUpdateRotation           = false;
        #endregion

        //-----------------------------------------------------------------
        #region PUBLIC_TYPE
        [System.Serializable]
        public struct AnimationCorrectionData
        {
            public AnimationCurve	m_acCorrectionCurve;
            public Vector3			m_vPosOffset;
        }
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
            base.EnterBegin(dicData);

            // Reset on every entry so that an index left by an earlier entry does not carry over
            // when the key is absent. int.Parse throws on non-numeric text, and an index outside
            // the array throws on the lookups below.
            m_iAnimationCorrectionIndex = -1;
            if (dicData.ContainsKey(mk_sAnimCorrectionIndexData))
            {
                m_iAnimationCorrectionIndex = int.Parse(dicData[mk_sAnimCorrectionIndexData]);
            }     

            m_bUseLocalPosition = m_oTargetTransform.parent != null;

            if (m_iAnimationCorrectionIndex == -1)
            {
                m_vInitialPosition = m_vEndPosition = Position;
            }
            else if (!m_bUseLocalPosition)
            {
                m_vInitialPosition = Position;
                // Example: AnimationPointToReach (5,2,0) and offset (1,0,0) give an end point of
                // (4,2,0).
                m_vEndPosition = AnimationPointToReach - m_aoAnimationCorrections[m_iAnimationCorrectionIndex].m_vPosOffset;
            }
            else
            {
                m_vInitialPosition = m_oTargetTransform.localPosition;
                // Same end point, but shifted by the parent's world position: with the parent at
                // (10,0,0), (4,2,0) becomes (-6,2,0).
                m_vEndPosition = AnimationPointToReach - m_aoAnimationCorrections[m_iAnimationCorrectionIndex].m_vPosOffset - m_oTargetTransform.parent.position;
            }

            m_bUseGravity = false;
            if (dicData.ContainsKey(mk_sUseGravity_Data))
            {
                // System.Boolean.Parse accepts "true" or "false" in any case and throws on any
                // other text.
                m_bUseGravity = System.Boolean.Parse(dicData[mk_sUseGravity_Data]);
            }

            m_bUpdateRotation = false;
            if (dicData.ContainsKey(mk_sUpdateRotation_Data))
            {
                m_bUpdateRotation = System.Boolean.Parse(dicData[mk_sUpdateRotation_Data]);
            }
        }


        public override void UpdateState()
        {
            // Only turns the character when the entry data asked for it.
            if (m_bUpdateRotation)
            {
                m_oCharRotation.UpdateComponent(Time.deltaTime);
            }

            // Without a correction index the character is not moved here.
            if (m_iAnimationCorrectionIndex != -1)
            {
                UpdateInterpolation(mk_fMaxDT);
            }
        }

        public override void UpdateTransitionIn()
        {
            if (m_bUpdateRotation)
            {
                m_oCharRotation.UpdateComponent(Time.deltaTime);
            }
        }

        protected override void InterpolatedUpdate(float fDeltaTime)
        {
            AnimatorStateInfo stateInfo = m_oAnimator.GetCurrentAnimatorStateInfo(0);

            // Curve weight at the current normalized time of layer 0. For example, a curve value
            // of 0.5 puts the character halfway between the start and end points.
            float fTime = m_aoAnimationCorrections[m_iAnimationCorrectionIndex].m_acCorrectionCurve.Evaluate(stateInfo.normalizedTime);
            if (!m_bUseGravity)
            {
                Vector3 vNewPosition = Vector3.Lerp(m_vInitialPosition, m_vEndPosition, fTime);

                // The same lerped vector goes to both localPosition and Position.
                m_oTargetTransform.localPosition = vNewPosition;
                Position = vNewPosition;
            }
            else
            {
                Vector3 vNewPosition = Position;
                // Only x is lerped. When parented, the parent's world x is added back, because
                // this branch writes a world position.
                vNewPosition.x = Mathf.Lerp(m_vInitialPosition.x, m_vEndPosition.x, fTime) + (m_bUseLocalPosition ? m_oTargetTransform.parent.position.x : 0f);

                // Gravity is centred on the current world position before it steps, so it works
                // from where the character actually is.
                m_oCharGravity.Center = m_oTargetTransform.position;

                m_oCharGravity.UpdateComponent(fDeltaTime);

                vNewPosition.y = m_oCharGravity.Position;
                m_oTargetTransform.position = vNewPosition;
                Position = vNewPosition;
            }           
        }

        protected override void InternalStateExit()
        {
            // Avoids useless interpoled updated by forcing position to be correct
            if (!m_bUseGravity)
            {
                // Hips position minus the configured offset, flattened to z = 0. For example, hips
                // at (3,1.2,0.4) with offset (0,1,0) give (3,0.2,0). With gravity on, the
                // gravity-driven position is kept instead.
                Vector3 vHeapPosition = m_oHeapTransform.position - m_vHipsOffset;
                vHeapPosition.z = 0f;

                m_oTargetTransform.position = vHeapPosition;
                Position = vHeapPosition;
            }
        }
        #endregion
    }
}
