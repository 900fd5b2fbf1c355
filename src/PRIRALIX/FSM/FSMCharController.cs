/*
 * Drives a character through the base state machine and routes move and jump commands into
 * whichever state is current. On each state entry, EnterStateInternal clears both events and lets
 * the new FSMCharState subscribe its own handlers through SetupState. It then replays at most one
 * buffered command. GoToPoint and JumpToDirection store their target in the shared FSMCharData and
 * fire the event at once. When TriggerRequest is set, they only record the command type, so the
 * next entered state receives it. The data component is created in Awake and handed to each state
 * on entry.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class FSMCharController : FSMController
    {
        #region CONST
        /// <summary>
        /// Animator float parameter that receives the rotation component's direction every frame.
        /// </summary>
        private const string mk_sFloatDirection = "Dir";
        #endregion

        #region STRUCT
        /// <summary>
        /// Kind of command held back while TriggerRequest is set; NONE means nothing is replayed on
        /// the next state entry.
        /// </summary>
        protected enum CommandType { NONE, MOVETO, JUMP, COUNT }
        #endregion

        #region DELEGATE
        public delegate void FSMCharControllerMoveEvent(Vector3 vPosition);
        /// <summary>
        /// Reset to null on every state entry, so only handlers added by the current state's setup
        /// are subscribed.
        /// </summary>
        public event FSMCharControllerMoveEvent OnMoveEvent;

        public delegate void FSMCharControllerJumpEvent(JumpDirection eDirection);
        public event FSMCharControllerJumpEvent OnJumpEvent;
        #endregion

        #region ENUM
        public enum JumpDirection { UP, LEFT, RIGHT, DEFAULT }
        #endregion

        #region INSPECTOR
        [SerializeField]
        protected Transform m_oCharTransform = null;
        [SerializeField]
        protected CharRotation m_oRotationComponent = null;
        #endregion

        #region PROTECTED
        protected FSMCharData m_oCharData;

        /// <summary>
        /// Only the latest buffered command is kept. A jump followed by a move before the next
        /// entry replays just the move, and the move's target has already overwritten the jump's
        /// tap position in m_vPointToReach.
        /// </summary>
        protected FSMCharController.CommandType m_eLastCommandType = FSMCharController.CommandType.NONE;
        #endregion

        #region PROTECTED METHODS
        /// <summary>
        /// CreateCharData must run before the position copy, because the copy writes into the
        /// component it creates.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            CreateCharData();

            m_oCharData.m_vPosition = m_oCharTransform.position;
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            // Sits outside the base class's active and pause check, so the direction is pushed
            // every frame even while paused or before the first state entry.
            m_oAnimator.SetFloat(mk_sFloatDirection, m_oRotationComponent.Direction);
        }
        #endregion

        #region PUBLIC METHODS
        public virtual void GoToPoint(Vector3 vPointToReach)
        {
            if (m_bDebug) Dbg.Log("Point requested", eLogType.FSM);
            // With no subscribed handler the request is dropped entirely and the target is not
            // even stored.
            if (OnMoveEvent != null)
            {
                if (m_bDebug) Dbg.Log("Move Event not NULL", eLogType.FSM);
                m_oCharData.m_vPointToReach = vPointToReach;

                // While a trigger request is pending, the target stays stored and
                // EnterStateInternal replays it once the next state has set up its handlers.
                if (!m_oCharData.TriggerRequest)
                {
                    OnMoveEvent(vPointToReach);
                }
                else
                {
                    m_eLastCommandType = FSMCharController.CommandType.MOVETO;
                }
            }
        }

        public virtual void JumpToDirection(JumpDirection eJumpDirection, Vector3 vTapPosition)
        {
            if (OnJumpEvent != null)
            {
                m_oCharData.m_eJumpDirection = eJumpDirection;
                // The tap position shares the move target field, so a later GoToPoint before the
                // replay overwrites it.
                m_oCharData.m_vPointToReach = vTapPosition;

                if (!m_oCharData.TriggerRequest)
                {
                    OnJumpEvent(eJumpDirection);
                }
                else
                {
                    m_eLastCommandType = FSMCharController.CommandType.JUMP;
                }
            }
        }

        /// <summary>
        /// Fires immediately with the last known position as target, without checking
        /// TriggerRequest.
        /// </summary>
        public virtual void StopMovement()
        {
            if (OnMoveEvent != null)
            {
                m_oCharData.m_vPointToReach = m_oCharData.m_vPosition;
                OnMoveEvent(m_oCharData.m_vPosition);
            }
        }

        public void ActivateVirtualStick()
        {
            m_oCharData.m_bUsingVirtualStick = true;
        }

        public void DeactivateVirtualStick()
        {
            m_oCharData.m_bUsingVirtualStick = false;
        }

        public void SetStickDirection(Vector3 vStickDirection)
        {
            m_oCharData.m_vVSDirection = vStickDirection;
        }
        #endregion

        #region PROTECTED METHODS
        /// <summary>
        /// Re-sends whatever target is already stored; callers set m_vPointToReach first.
        /// </summary>
        protected void CallMoveToPoint()
        {
            if (OnMoveEvent != null) OnMoveEvent(m_oCharData.m_vPointToReach);
        }

        protected override void EnterStateInternal()
        {
            OnMoveEvent = null;
            OnJumpEvent = null;

            FSMCharState oCharState = m_oCurrentState as FSMCharState;

            // Copied before SetupState so the state can read whether it is being entered during an
            // animator transition.
            m_oCharData.m_bInTransition = m_bIsInTransition;

            // Every registered state must derive from FSMCharState for this call to reach a state.
            oCharState.SetupState(m_oCharData, ref OnMoveEvent, ref OnJumpEvent);

            // Cleared only after setup, so the replay below reaches the new state's handlers.
            // Example: a jump requested while TriggerRequest was true was recorded as JUMP; here
            // the new jump handler receives m_eJumpDirection.
            m_oCharData.TriggerRequest = false;

            switch (m_eLastCommandType)
            {
                case FSMCharController.CommandType.JUMP:
                    if (OnJumpEvent != null) OnJumpEvent(m_oCharData.m_eJumpDirection);
                    break;
                case FSMCharController.CommandType.MOVETO:
                    if (OnMoveEvent != null) OnMoveEvent(m_oCharData.m_vPointToReach);
                    break;
            }

            m_eLastCommandType = FSMCharController.CommandType.NONE;
        }

        protected override void EixtStateInternal()
        {
            m_oCharData.m_bInTransition = m_bIsInTransition;
        }

        /// <summary>
        /// Overridable factory; an override must assign m_oCharData, since Awake writes to it right
        /// after.
        /// </summary>
        protected virtual void CreateCharData()
        {
            m_oCharData = gameObject.AddComponent<FSMCharData>();
        }


        #endregion
    }
}
