/*
 * Handles the character's death. On setup it clears motion, parenting and grab, ladder and water
 * links, and hides the mask under the character. It then starts a timer that plays the death sound
 * and hides the mesh mk_fTimeBeforeHide (0.6 s) later. Leaving the state asks GameManager to check
 * for a restart.
 */
using UnityEngine;

namespace PRIRALIX
{
    /// <summary>
    /// State launching when the character has just died
    /// </summary>
    public class CharStateDead : FSMCharState
    {
        //-----------------------------------------------------------------
        #region CONST
        private const float     mk_fTimeBeforeHide  = 0.6f;
        private const string    mk_sState           = "CharDead";
        #endregion

        //-----------------------------------------------------------------
        #region MEMBERS
        [SerializeField]
        private GameManager     m_oGameManager      = null;
        [SerializeField]
        private GameObject      m_oCharMesh         = null;        
        [SerializeField]
        private SFXManager      m_oSFXManager       = null;   
        [SerializeField]
        private GameObject      m_oMask             = null;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_MEMBERS
        private Timer           m_oTimer;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_METHODS
        protected override void SetupStateType()
        {
            m_sState = mk_sState;
            // Adds a Timer component each time SetupStateType runs. The timer is later used for
            // the delayed hide.
            m_oTimer = gameObject.AddComponent<Timer>();
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
		                                           ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {      
            ResetForDeath();   

            // The mesh stays visible for 0.6 s after setup, then PlayFXAndHide runs.
            m_oTimer.Start(mk_fTimeBeforeHide, PlayFXAndHide);
        }

        public override void ExitBegin ()
        {
            base.ExitBegin ();
            m_oGameManager.CheckRestart();
        }

        protected virtual void ResetForDeath()
        {
            Speed           = Vector3.zero;
            Acceleration    = Vector3.zero;
            // Detaching keeps later position writes from being relative to a former parent.
            m_oTargetTransform.parent = null;
            // Point to reach, Position and the transform now agree, so no pending move remains.
            PointToReach    = Position = m_oTargetTransform.position;

            CurrentGrab         = null;
            TargetLadder        = null;
            Water               = null;

            // With float.MinValue, LastGroundedHeight - Position.y is hugely negative. Height
            // checks such as the fall-death and high-sound tests then fail until a new ground
            // height is recorded.
            LastGroundedHeight      = float.MinValue;
            LadderInteractionEnabled = true;

            m_oMask.transform.parent = m_oTargetTransform;
            m_oMask.SetActive(false);
        }

        private void PlayFXAndHide()
        {
            // The sound plays only when m_oCharData is set. The mesh is hidden either way.
            if (m_oCharData != null)
            {
                m_oSFXManager.Play(SFXEnum.TRAMP_DEAD, Position);
            }
            m_oCharMesh.SetActive(false);
        }
        #endregion
    }
}
