/*
 * Hanging state entered after the character catches a grab point: on setup it snaps the character
 * against the current grab's collider and listens for move and jump commands. Commands only record
 * a pending request (drop, jump away or climb), and the animator trigger for it fires when
 * ExitBegin runs. While hanging, each update just advances the character's rotation component.
 */
namespace PRIRALIX
{
    using UnityEngine;

    public class CharStateGrabLanding : FSMCharState
    {
        const string mk_sGoToClimbUp = "ClimbUp";
        const string mk_sGoToJump = "JumpFromGrab";
        const string mk_sGoToDrop = "Drop";
        const string mk_sState = "CharGrabLanding";

        [SerializeField]
        CharRotation m_oCharRotation;
        [SerializeField]
        Collider m_oCharGrabCollider;

        /// <summary>
        /// Pending exit request; a later command overwrites an earlier one, and NONE makes
        /// ExitBegin fire no trigger.
        /// </summary>
        NextCommandRequest m_eNextCommand;

        enum NextCommandRequest 
        {
            NONE,
            DROP,
            JUMP,
            CLIMB
        }


        public CharStateGrabLanding()
        {
        }

        #region implemented abstract members of FSMCharState

        protected override void SetupStateType()
        {
            m_sState = mk_sState;
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            // These handlers record the request that ExitBegin later turns into a trigger.
            OnMoveEvent += MoveCommand;
            OnJumpEvent += JumpCommand;

            Vector3 vPosReached = GetSnapPosForGrab();
            Position = vPosReached;
            m_oTargetTransform.position = Position;

            // Cleared on every entry so a request left from a previous hang is not replayed.
            m_eNextCommand = NextCommandRequest.NONE;
        }

        public override void ExitBegin()
        {
            switch (m_eNextCommand)
            {
                case NextCommandRequest.CLIMB:
                    SetTrigger(mk_sGoToClimbUp);
                    break;
                case NextCommandRequest.DROP:
                    SetTrigger(mk_sGoToDrop);
                    break;
                case NextCommandRequest.JUMP:
                    SetTrigger(mk_sGoToJump);
                    break;
            }
            base.ExitBegin();
        }

        public override void UpdateTransitionIn()
        {
            InternalUpdateState();
        }

        public override void UpdateState()
        {
            InternalUpdateState();
        }

        void MoveCommand(Vector3 vPosition)
        {
            // Any move command while not using the virtual stick requests a drop.
            if(!UsingVS)
                m_eNextCommand = NextCommandRequest.DROP;
        }

        void JumpCommand(FSMCharController.JumpDirection eDirection)
        {
            if (!UsingVS)
            {
                // A jump pointing away from the grab (LEFT while the grab lies to the right of the
                // character, or RIGHT while it lies to the left) requests a jump; any other
                // direction climbs only if the grab allows climbing, otherwise it is ignored.
                if ((eDirection == FSMCharController.JumpDirection.LEFT && CurrentGrab.transform.position.x > Position.x) || (eDirection == FSMCharController.JumpDirection.RIGHT && CurrentGrab.transform.position.x < Position.x))
                {
                    m_eNextCommand = NextCommandRequest.JUMP;
                }
                else if (CurrentGrab.ClimbAllowed) 
                {
                    m_eNextCommand = NextCommandRequest.CLIMB;
                }
            }
        }

        void InternalUpdateState()
        {
            m_oCharRotation.UpdateComponent(Time.deltaTime);
        }

        Vector3 GetSnapPosForGrab()
        {
            Vector3 vTempPosition = Position;

            Collider oGrabCollider = CurrentGrab.GetComponent<Collider>();

            // The two grab y terms cancel, leaving the grab's half height minus the character grab
            // collider's half height.
            float fDesiredYGrabSnapPos = CurrentGrab.transform.position.y + oGrabCollider.bounds.extents.y - (CurrentGrab.transform.position.y + m_oCharGrabCollider.bounds.extents.y);
            float fDesiredXGrabSnapPos;

            // Puts the character grab collider's top level with the grab's top; e.g. grab y 5,
            // grab half height 0.5, char half height 0.2, local y offset 1.5 gives y = 3.8.
            vTempPosition.y = CurrentGrab.transform.position.y + fDesiredYGrabSnapPos - m_oCharGrabCollider.transform.localPosition.y;
            // Hangs on the side the character came from; e.g. grab x 10, local z 0.3, grab half
            // width 0.5, char z extent 0.2 gives x = 9.0 when the grab is to the right.
            if (CurrentGrab.transform.position.x > Position.x)
                fDesiredXGrabSnapPos = CurrentGrab.transform.position.x - m_oCharGrabCollider.transform.localPosition.z - oGrabCollider.bounds.extents.x - m_oCharGrabCollider.bounds.extents.z;
            else
                fDesiredXGrabSnapPos = CurrentGrab.transform.position.x + m_oCharGrabCollider.transform.localPosition.z + oGrabCollider.bounds.extents.x + m_oCharGrabCollider.bounds.extents.z;

            vTempPosition.x = fDesiredXGrabSnapPos;

            return (vTempPosition);
        }

        #endregion
    }
}
