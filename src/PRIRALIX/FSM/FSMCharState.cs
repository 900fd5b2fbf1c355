/*
 * Base for character states that read and write the controller's shared FSMCharData through
 * properties. SetupState is called by the controller on each entry. It binds the data and lets the
 * subclass subscribe to the move and jump events. ExitBegin drops the reference, so the properties
 * work only between setup and exit begin. Of these, only TargetLadder, UsingVS and VSDirection
 * check for a missing reference and log an error instead of throwing.
 */
using UnityEngine;

namespace PRIRALIX
{
    public abstract class FSMCharState : FSMActorState
    {
        #region INSPECTOR
        [Header("Base char state")]
        #endregion

        #region PROTECTED FIELDS
        protected FSMCharData m_oCharData;
        #endregion

        #region PUBLIC PROPERTIES
        public Vector3 AnimationPointToReach
        {
            get { return m_oCharData.m_vAnimationPointToReach; }
            set { m_oCharData.m_vAnimationPointToReach = value; }
        }

        public FSMCharController.JumpDirection JumpDirection
        {
            get { return m_oCharData.m_eJumpDirection; }
            set { m_oCharData.m_eJumpDirection = value; }
        }

        public Grab CurrentGrab
        {
            get { return m_oCharData.m_oCurrentGrab; }
            set { m_oCharData.m_oCurrentGrab = value; }
        }

        public Ladder TargetLadder
        {
            get
            {
                // After ExitBegin this logs an error and returns null, so code running in exit end
                // or transition out gets null.
                if (m_oCharData != null) return m_oCharData.m_oLadder;

                Debug.LogError("TargetLadder - Try to access m_oCharData after ExitBegin");
                return null;
            }

            set
            {
                // Writes made after ExitBegin are ignored without any log.
                if (m_oCharData != null)
                {
                    if (m_oCharData.m_oLadder != value) m_oCharData.m_oLadder = value;
                }
            }
        }

        public bool LadderInteractionEnabled
        {
            get { return m_oCharData.m_bLadderInteractionEnabled; }
            set { m_oCharData.m_bLadderInteractionEnabled = value; }
        }

        public float LastGroundedHeight
        {
            get { return m_oCharData.m_fLastGroundedHeight; }
            set
            {
                if (m_oCharData.m_fLastGroundedHeight != value)
                {
                    m_oCharData.m_fLastGroundedHeight = value;
                }
            }
        }

        public GFWaterBase Water
        {
            get { return m_oCharData.m_oWater; }
            set { m_oCharData.m_oWater = value; }
        }

        public bool UsingVS
        {
            get
            {
                if (m_oCharData != null) return m_oCharData.m_bUsingVirtualStick;

                Debug.LogError("UsingVS - Try to access m_oCharData after ExitBegin");
                return false;
            }
        }

        public Vector3 VSDirection
        {
            get
            {
                if (m_oCharData != null) return m_oCharData.m_vVSDirection;

                Debug.LogError("VSDirection - Try to access m_oCharData after ExitBegin");
                return Vector3.zero;
            }
        }
        #endregion

        /// <summary>
        /// Gets the controller's own event fields by ref, so handlers added here land on the events
        /// the controller has just cleared.
        /// </summary>
        protected abstract void SetupStateInternal(
            ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent,
            ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent);

        public void SetupState(
            FSMCharData oCharData,
            ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent,
            ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            // The base setup binds m_oBaseData; the cast below yields the same object typed as
            // FSMCharData, or null for any other data type.
            SetupBaseState(oCharData);

            m_oCharData = m_oBaseData as FSMCharData;

            SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);
        }

        /// <summary>
        /// The reference is dropped after the base exit logic; from then on, the unguarded
        /// properties throw NullReferenceException.
        /// </summary>
        public override void ExitBegin()
        {
            base.ExitBegin();

            m_oCharData = null;
        }
    }
}
