/*
 * Standing state for a character on the ground or briefly in the air: it turns move commands into
 * walking or ladder entry, and jump commands into jumps or ladder entry. Each interpolated step
 * applies gravity (or water floating), writes the resulting height to the target transform and
 * checks side collisions. It then either records the last grounded height, requests a drop fall
 * after a large enough drop, or switches to swimming on water contact. Gravity and collision
 * events are subscribed on setup and removed in ExitBegin. A timer turns the character toward the
 * camera after a pause. With the virtual stick, ladder entry and facing are polled every update
 * instead of coming from commands.
 */
namespace PRIRALIX
{
    using UnityEngine;

    public class CharStateIdle : CharStateWaterInteraction
    {
        const string mk_sState = "CharIdle";
        const string mk_sLadderIdleDirection = @"StairsIdleDirection";
        protected const string mk_sGoToWalk = "WalkFromIdle";
        const string mk_sGoToJump = "JumpFromIdle";
        const string mk_sGoToLadderEnterDown = "StairsIn_Down_FromIdle";
        const string mk_sEnterLadderFromUp_Left = "StairsIn_Up_FromLateral_Left";
        const string mk_sEnterLadderFromUp_Right = "StairsIn_Up_FromLateral_Right";
        const string mk_sEnterLadderFromUp_Left_Idle = "StairsIn_Up_FromIdle_Left";
        const string mk_sEnterLadderFromUp_Right_Idle = "StairsIn_Up_FromIdle_Right";
        const string mk_sGoToSwimIdle = "SwimIdleFromIdle";
        const string mk_sGoToFallDrop = "FallDropFromIdle";

        /// <summary>
        /// Minimum horizontal gap, in world units, before a command starts a walk or walking to a
        /// ladder.
        /// </summary>
        [Header("Tuning")]
        [SerializeField]
        float m_fMinDistanceForMove = 0.5f;
        /// <summary>
        /// A walk is only started if the nearest forward obstacle is at least this far away.
        /// </summary>
        [SerializeField]
        float m_fMinDistanceForMoveCollision = 0.8f;
        [SerializeField]
        protected float m_fRotateToCameraTime = 0.1f;
        [SerializeField]
        float m_fTimeBeforeRotateToFront = 0.5f;
        /// <summary>
        /// Height below the last grounded height beyond which this state requests a drop fall.
        /// </summary>
        [SerializeField]
        float m_fMinYDistanceForGoToDropFall = 1.0f;
        /// <summary>
        /// Height below the last grounded height up to which a jump is still allowed while
        /// airborne.
        /// </summary>
        [SerializeField]
        float m_fMinYDistanceForAllowAirJump = 1.0f;
        /// <summary>
        /// Scales gravity's speed into the floating component's starting speed when the character
        /// lands in water.
        /// </summary>
        [SerializeField]
        float m_fImpactSpeedRatio = 0.1f;
        /// <summary>
        /// Stick y value needed to enter the ladder the character currently overlaps.
        /// </summary>
        [SerializeField]
        float m_fMinYStickValueToEnterLadderBottom = 0.6f;
        /// <summary>
        /// Dead zone for stick x: at or under it counts as centred, above it turns the character
        /// left or right.
        /// </summary>
        [SerializeField]
        float m_fMinXStickValueForChangeRotation = 0.05f;

        [Header("Components")]
        [SerializeField]
        protected CharRotation m_oCharRotation;
        [SerializeField]
        protected CharGravity m_oCharGravity;
        [SerializeField]
        CharCollision m_oCharCollision;
        [SerializeField]
        Collider m_oCharCollider;
        [SerializeField]
        LaddersManager m_oLaddersManager;
        
        [Header ("Ladder Virtual Stick")]
        [SerializeField]
        TriggeredByLayer m_oLedderTrigger;
        [SerializeField]
        LayerMask m_lmLadderLayer;

        /// <summary>
        /// Runs the delayed RotateToFront call; any command or stick input that leads to movement
        /// or turning discards it.
        /// </summary>
        protected Timer m_oTimer;

        /// <summary>
        /// Ladder whose trigger the character is inside, kept by the ladder trigger callbacks for
        /// virtual stick entry.
        /// </summary>
        Ladder m_oInsideLadder;

        /// <summary>
        /// Set while rotating to enter a ladder from the top, so commands cannot start anything
        /// else mid-turn.
        /// </summary>
        bool m_bIgnoreCommands;
        /// <summary>
        /// True while airborne; switches InterpolatedUpdate from recording grounded height to drop
        /// fall checks and limits jumping.
        /// </summary>
        bool m_bCheckFallHeight;
        /// <summary>
        /// True during the animator transition into this state, false once UpdateState runs.
        /// </summary>
        bool m_bStillInTransition;
        /// <summary>
        /// Once true, the floating component, not gravity, drives height until the state is left.
        /// </summary>
        bool m_bStartFloating;

        public CharStateIdle()
        {
        }

        #region implemented abstract members of CharStateWaterInteraction
        protected override void SetupStateType()
        {
            base.SetupStateType();

            m_sState = mk_sState;

            // Creates the timer component this state uses for delayed rotation.
            m_oTimer = gameObject.AddComponent<Timer>();

            m_oLedderTrigger.SetLayer(m_lmLadderLayer);

            InitLadderStuff();
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);

            OnMoveEvent += MoveCommand;
            OnJumpEvent += JumpCommand;

            if (!UsingVS)
            {
                // Without the stick, a character not already facing the camera turns to it after
                // m_fTimeBeforeRotateToFront seconds.
                if (m_oCharRotation.CurrentState != CharRotation.eRotationState.CAMERA)
                    m_oTimer.Start(m_fTimeBeforeRotateToFront, RotateToFront);
            }

            // Clears grab and ladder targets so ones left from an earlier state are not reused.
            CurrentGrab = null;
            TargetLadder = null;

            // These subscriptions are paired with removals in ExitBegin, so handlers do not pile
            // up over repeated entries.
            m_oCharCollision.OnCollisionSide += CollidedBySide;
            m_oCharGravity.OnStartGrounded += Grounded;
            m_oCharGravity.OnFinishGrounded += NoMoreOnGround;

            // Entering while not grounded makes fall height checks apply until the Grounded
            // callback fires.
            m_bCheckFallHeight = !m_oCharGravity.Grounded;

            m_bIgnoreCommands = false;
            m_bStillInTransition = true;
            m_bStartFloating = false;
        }

        protected virtual void MoveCommand(Vector3 vPosition)
        {
            if (m_bIgnoreCommands || m_bTriggerChangeRequested)
            {
                return;
            }

            // Without the stick, looks up a ladder at the commanded point; with the stick
            // TargetLadder keeps whatever value it already has.
            if (!UsingVS && LadderInteractionEnabled)
                TargetLadder = m_oLaddersManager.GetLadderOnPoint(vPosition);

            if (TargetLadder != null)
            {
                m_oTimer.Discard();
                CheckLadderEnter();
            }
            else if (Mathf.Abs(Position.x - vPosition.x) > m_fMinDistanceForMove &&
                CheckMovingCollisionDistance())
            {
                m_oTimer.Discard();
                SetTrigger(mk_sGoToWalk);
            }
        }

        protected virtual void JumpCommand(FSMCharController.JumpDirection eDirection)
        {
            if (m_bIgnoreCommands || m_bTriggerChangeRequested)
            {
                return;
            }

            // The ladder lookup uses PointToReach rather than a point carried by the command.
            if (!UsingVS && LadderInteractionEnabled)
                TargetLadder = m_oLaddersManager.GetLadderOnPoint(PointToReach);

            if (TargetLadder != null)
            {
                m_oTimer.Discard();
                CheckLadderEnter();
            }
            else if (!m_bCheckFallHeight || (LastGroundedHeight - Position.y <= m_fMinYDistanceForAllowAirJump && !m_bIsInWater))
            {
                m_oTimer.Discard();
                SetTrigger(mk_sGoToJump);
            }
        }

        protected override void WaterEnter()
        {
            // Clears any pending drop fall trigger so it cannot fire after the character reaches
            // water.
            m_oAnimator.ResetTrigger(mk_sGoToFallDrop);
            m_oCharFloating.EnterInWater(Water.transform);
        }

        protected override void WaterExit()
        {
            m_oCharFloating.ExitFromWater();
        }
        #endregion

        #region implemented abstract members of FSMCharState
        public override void UpdateTransitionIn()
        {
            // UpdateTransitionIn and UpdateState share one update; the flag lets
            // InterpolatedUpdate tell whether the entry transition is still running.
            m_bStillInTransition = true;
            InternalUpdate();
        }

        public override void UpdateState()
        {
            m_bStillInTransition = false;
            InternalUpdate();
        }

        public override void ExitBegin()
        {
            base.ExitBegin();

            m_oTimer.Discard();

            m_oCharCollision.OnCollisionSide -= CollidedBySide;
            m_oCharGravity.OnStartGrounded -= Grounded;
            m_oCharGravity.OnFinishGrounded -= NoMoreOnGround;

            // Removes rotation-finished callbacks this state may have queued while waiting to
            // enter a ladder.
            m_oCharRotation.ResetCallBack();

            // Clears pending triggers so none fire into a later state.
            Reset();
        }

        public override void Reset()
        {
            m_oAnimator.ResetTrigger(mk_sGoToJump);

            m_oAnimator.ResetTrigger(mk_sGoToLadderEnterDown);
            m_oAnimator.ResetTrigger(mk_sEnterLadderFromUp_Left);
            m_oAnimator.ResetTrigger(mk_sEnterLadderFromUp_Right);
            m_oAnimator.ResetTrigger(mk_sEnterLadderFromUp_Left_Idle);
            m_oAnimator.ResetTrigger(mk_sEnterLadderFromUp_Right_Idle);

            m_oAnimator.ResetTrigger(mk_sGoToSwimIdle);
            m_oAnimator.ResetTrigger(mk_sGoToFallDrop);
        }
        #endregion

        protected override void InterpolatedUpdate(float fDeltaTime)
        {
            // Gravity is centred on the target transform before each step so it works from the
            // current position.
            if (!m_bStartFloating)
            {
                m_oCharGravity.Center = m_oTargetTransform.position;
                m_oCharGravity.UpdateComponent(fDeltaTime);
            }
            else
            {
                m_oCharFloating.Position = Position.y;
                m_oCharFloating.UpdateComponent(fDeltaTime);
            }

            UpdateCharPosition();
            // Lateral collisions may call CollidedBySide, which corrects x after the height
            // update.
            m_oCharCollision.CheckLateralCollision(Position);

            if (m_bIsInWater)
            {
                m_oCharFloating.Position = Position.y;
                if (m_oCharFloating.WouldStartFloating())
                {
                    // Carries the impact into the water; e.g. gravity speed -8 with ratio 0.1
                    // gives floating speed -0.8.
                    m_oCharFloating.Speed = m_oCharGravity.Speed * m_fImpactSpeedRatio;

                    // The splash sound is skipped when a trigger change is already pending.
                    if (!m_bTriggerChangeRequested)
                        PlayEnterInWaterSound();
                    
                    SetTrigger(mk_sGoToSwimIdle);

                    // Only during the entry transition does this state switch its own physics to
                    // floating; otherwise the swim state is left to take over.
                    if (m_bStillInTransition)
                        m_bStartFloating = true;
                }
                    
            }
            else if (!m_bCheckFallHeight)
            {
                // While grounded, the current height becomes the reference for later drop fall and
                // air jump checks.
                LastGroundedHeight = Position.y;
            }
            else
            {
                CheckDropFall();
            }
        }

        void UpdateCharPosition()
        {
            // Keeps x and z from the target transform and takes y from whichever vertical
            // component is active.
            Vector3 vTempPosition = m_oTargetTransform.position;
            if (!m_bStartFloating)
                vTempPosition.y = m_oCharGravity.Position;
            else
                vTempPosition.y = m_oCharFloating.Position;

            Position = vTempPosition;
            m_oTargetTransform.position = Position;
        }

        void InternalUpdate()
        {
            m_oCharRotation.UpdateComponent(Time.deltaTime);
            // Rotation advances with the frame delta, while movement is stepped through the
            // interpolation helper with mk_fMaxDT.
            UpdateInterpolation(mk_fMaxDT);

            // Stick polling stops once a trigger change is pending, so a second transition is not
            // requested.
            if (!m_bTriggerChangeRequested && UsingVS)
            {
                CheckVSLadderEnter();
                CheckVSRotation();
            }
        }

        void CheckVSRotation()
        {
            // A centred stick while not facing the camera starts the delayed turn, unless the
            // timer is already running.
            if (!m_oTimer.IsRunning && Mathf.Abs(VSDirection.x) <= m_fMinXStickValueForChangeRotation && m_oCharRotation.CurrentState != CharRotation.eRotationState.CAMERA)
            {
                m_oTimer.Start(m_fTimeBeforeRotateToFront, RotateToFront);
            }
            else if(VSDirection.x < -m_fMinXStickValueForChangeRotation && m_oCharRotation.CurrentState != CharRotation.eRotationState.LEFT)
            {
                m_oTimer.Discard();
                m_oCharRotation.RotateTo(CharRotation.eRotationState.LEFT, m_fRotateToCameraTime);
            }
            else if(VSDirection.x > m_fMinXStickValueForChangeRotation && m_oCharRotation.CurrentState != CharRotation.eRotationState.RIGHT)
            {
                m_oTimer.Discard();
                m_oCharRotation.RotateTo(CharRotation.eRotationState.RIGHT, m_fRotateToCameraTime);
            }
        }

        void RotateToFront()
        {
            m_oCharRotation.RotateTo(CharRotation.eRotationState.CAMERA, m_fRotateToCameraTime);
        }

        void CheckLadderEnter()
        {
            bool bTop = false;
            // bTop reports whether the character should enter at the ladder's top rather than its
            // bottom.
            Vector3 vPointToReach = TargetLadder.GetPointToReach(Position, out bTop);
            m_oTimer.Discard();

            // Too far from the ladder's entry point horizontally: walk there first.
            if (Mathf.Abs(Position.x - vPointToReach.x) > m_fMinDistanceForMove)
            {
                SetTrigger(mk_sGoToWalk);
            }
            else if (!bTop)
            {
                Vector3 vPosReached;
                vPosReached = Position;
                vPosReached.x = vPointToReach.x;
                // Snaps x onto the ladder's entry point before the bottom entry animation.
                m_oTargetTransform.position = Position = vPosReached;

                if (!m_oCharRotation.IsRotating)
                {
                    EnterLadderFromBottom();
                }
                else
                {
                    // If the character is still turning, entry waits for the rotation to finish.
                    m_oCharRotation.OnRotationFinished += EnterLadderFromBottom;
                }
            }
            else
            {
                if (!m_oCharRotation.IsRotating)
                {
                    EnterLadderFromTop();
                }
                else
                {
                    m_oCharRotation.OnRotationFinished += EnterLadderFromTop;
                }
            }
        }

        void CheckVSLadderEnter()
        {
            // Stick entry needs the character inside a ladder trigger, the stick pushed up at
            // least 0.6 and the character not facing BACK.
            if (m_oInsideLadder != null && VSDirection.y >= m_fMinYStickValueToEnterLadderBottom && m_oCharRotation.CurrentState != CharRotation.eRotationState.BACK)
            {
                bool bTop = false;
                TargetLadder = m_oInsideLadder;

                Vector3 vPointToReach = TargetLadder.GetPointToReach(Position, out bTop);
                PointToReach = vPointToReach;

                m_oTimer.Discard();

                if (Mathf.Abs(Position.x - vPointToReach.x) > m_fMinDistanceForMove)
                {
                    SetTrigger(mk_sGoToWalk);
                }
                else if (!bTop)
                {
                    Vector3 vPosReached;
                    vPosReached = Position;
                    vPosReached.x = vPointToReach.x;
                    m_oTargetTransform.position = Position = vPosReached;

                    AnimationPointToReach = TargetLadder.GetNearestStepSnapPoint(PointToReach);
                    SetTrigger(mk_sGoToLadderEnterDown); 
                }
            }
        }

        protected bool CheckMovingCollisionDistance()
        {
            // Direction of the forward check comes from PointToReach relative to the current
            // position; the absolute distance must reach m_fMinDistanceForMoveCollision.
            return (Mathf.Abs(m_oCharCollision.GetNearestForwardCollision(Position, Vector3.up, PointToReach.x > Position.x ? Vector3.right : Vector3.left)) >= m_fMinDistanceForMoveCollision);
        }

        void InitLadderStuff()
        {
            m_oLedderTrigger.OnTriggerLayerEnter += TriggerLadderEnter;
            m_oLedderTrigger.OnTriggerLayerExit += TriggerLadderExit;
        }

        void TriggerLadderEnter(GameObject obj)
        {
            Ladder oLadder = obj.GetComponent<Ladder>();
            // A newly entered ladder replaces the tracked one.
            if (oLadder != null)
                m_oInsideLadder = oLadder;
        }

        void TriggerLadderExit(GameObject obj)
        {
            Ladder oLadder = obj.GetComponent<Ladder>();
            // Only leaving the tracked ladder clears it, so leaving some other overlapping ladder
            // keeps the current one.
            if (oLadder == m_oInsideLadder)
                m_oInsideLadder = null;
        }

        void EnterLadderFromBottom()
        {
            // Runs either directly or as a rotation-finished callback; it does nothing if a
            // trigger change is pending or the target ladder was cleared.
            if (!m_bTriggerChangeRequested && TargetLadder != null)
            {
                AnimationPointToReach = TargetLadder.GetNearestStepSnapPoint(PointToReach);
                SetTrigger(mk_sGoToLadderEnterDown);
                m_oCharRotation.OnRotationFinished -= EnterLadderFromBottom;
            }
        }

        void EnterLadderFromTop()
        {
            // Unsubscribes first so this runs at most once per queued rotation.
            m_oCharRotation.OnRotationFinished -= EnterLadderFromTop;
            if (!m_bTriggerChangeRequested && TargetLadder != null)
            {
                Vector3 vHighestStep = TargetLadder.GetHighestStep();
                // Aims the entry animation one character height below the highest step, with z
                // flattened to 0.
                vHighestStep.y -= m_oCharCollider.bounds.size.y;
                vHighestStep.z = 0.0f;
                AnimationPointToReach = vHighestStep;

                // Facing the camera, the entry side follows which side of the ladder the character
                // is on; the idle direction float is 1 for right and 0 for left.
                if (m_oCharRotation.CurrentState == CharRotation.eRotationState.CAMERA)
                {
                    if (Position.x > TargetLadder.transform.position.x)
                    {
                        m_oAnimator.SetFloat(mk_sLadderIdleDirection, 1.0f);
                        SetTrigger(mk_sEnterLadderFromUp_Right_Idle);
                    }
                    else
                    {
                        m_oAnimator.SetFloat(mk_sLadderIdleDirection, 0.0f);
                        SetTrigger(mk_sEnterLadderFromUp_Left_Idle);
                    }
                }
                else if (m_oCharRotation.CurrentState == CharRotation.eRotationState.RIGHT)
                {
                    if (Position.x < TargetLadder.transform.position.x)
                    {
                        m_oAnimator.SetFloat(mk_sLadderIdleDirection, 0.0f);
                        SetTrigger(mk_sEnterLadderFromUp_Left);
                    }
                    else
                    {
                        // Facing right but on the right of the ladder, the character first turns
                        // left with commands blocked, and RotationForEnterLadderFinished then
                        // picks the entry.
                        m_bIgnoreCommands = true;
                        m_oCharRotation.OnRotationFinished += RotationForEnterLadderFinished;
                        m_oCharRotation.RotateTo(CharRotation.eRotationState.LEFT, m_fRotateToCameraTime);
                    }
                }
                else
                {
                    // Facing left (or any state other than CAMERA or RIGHT), right-side entry is
                    // immediate; otherwise the character first turns right.
                    if (Position.x > TargetLadder.transform.position.x)
                    {
                        m_oAnimator.SetFloat(mk_sLadderIdleDirection, 1.0f);
                        SetTrigger(mk_sEnterLadderFromUp_Right);
                    }
                    else
                    {
                        m_bIgnoreCommands = true;
                        m_oCharRotation.OnRotationFinished += RotationForEnterLadderFinished;
                        m_oCharRotation.RotateTo(CharRotation.eRotationState.RIGHT, m_fRotateToCameraTime);
                    }
                }
            }
        }

        void CheckDropFall()
        {
            // E.g. grounded height 5 and y 3.8 gives a 1.2 drop, which exceeds 1.0 and requests a
            // drop fall.
            if (LastGroundedHeight - Position.y > m_fMinYDistanceForGoToDropFall)
            {
                SetTrigger(mk_sGoToFallDrop);
            }
        }

        /// <summary>
        /// Empty hooks that subclasses override to play sounds.
        /// </summary>
        protected virtual void PlayGroundedSound()
        {
        }

        protected virtual void PlayEnterInWaterSound()
        {
        }

        /// <summary>
        /// Moves the character's x to the value the collision component supplies and keeps its
        /// height and z.
        /// </summary>
        void CollidedBySide(float fCorrectX)
        {
            Vector3 vTempPosition = m_oTargetTransform.position;
            vTempPosition.x = fCorrectX;
            Position = vTempPosition;
            m_oTargetTransform.position = Position;
        }

        /// <summary>
        /// Callback for the turn queued in EnterLadderFromTop; it unsubscribes itself, then picks
        /// left or right entry from the character's side of the ladder.
        /// </summary>
        void RotationForEnterLadderFinished()
        {
            m_oCharRotation.OnRotationFinished -= RotationForEnterLadderFinished;
            if (TargetLadder != null) 
            {
                if(Position.x < TargetLadder.transform.position.x)
                {
                    m_oAnimator.SetFloat (mk_sLadderIdleDirection, 0.0f);
                    SetTrigger(mk_sEnterLadderFromUp_Left);
                }
                else
                {
                    m_oAnimator.SetFloat (mk_sLadderIdleDirection, 1.0f);
                    SetTrigger(mk_sEnterLadderFromUp_Right);
                }
            }
        }

        void Grounded()
        {
            // Landing switches InterpolatedUpdate back to recording the grounded height.
            m_bCheckFallHeight = false; 
            PlayGroundedSound();
        }

        void NoMoreOnGround()
        {
            m_bCheckFallHeight = true;
        }
    }
}
