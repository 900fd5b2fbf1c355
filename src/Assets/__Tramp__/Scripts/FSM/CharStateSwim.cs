/*
 * Moves a swimming character along x toward PointToReach and decides when to stop, climb out onto
 * a pool grab, or leave the water. Setup subscribes to the move and jump events and to the mover's
 * finish, forward-collision and grab-found callbacks, clears the three climb flags, and starts
 * moving and turning toward the target; ExitBegin removes these subscriptions, adds the elapsed
 * swim time to the stats and resets the triggers. InternalUpdateState updates rotation, checks the
 * water and calls UpdateInterpolation. The InterpolatedUpdate override advances floating and
 * horizontal movement, writes the combined position back, and checks for grabs and forward hits.
 * The flags keep collision and grab callbacks consistent while a rotation is still running.
 */
using UnityEngine;
using PRIRALIX;

namespace PRIRALIX
{
    public class CharStateSwim : CharStateWaterInteraction
    {
        private const string mk_sGoToSwimIdle   = "SwimIdleFromSwim";
        private const string mk_sGoToSwimClimb  = "SwimClimb";
        private const string mk_sGoToIdle   = "IdleFromSwim";
        private const string mk_sState      = "CharSwim";
        
        #region PROTECTED_METHODS_STATE_ROOT 

        protected override void SetupStateType()
        {
            m_sState = mk_sState;
        }

        protected override void SetupStateInternal( 
            ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
            ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            // The base class setup runs before this state adds its own handlers.
            base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);
            
            OnMoveEvent += MoveCommand;
            OnJumpEvent += JumpCommand;

            m_oCharMove.OnFinishMoving           += MovingFinished;
            m_oCharCollision.OnCollisionForward  += CollidedForward;

            m_oGrabsManager.OnGrabFound          += GrabCollisionFound;

            m_bWaitingRotationForClimb      = false;
            m_bCollidedFWWhileRotating      = false;
            m_bClimbingRequested            = false;

            // Movement starts at once, toward the PointToReach already held when the state is
            // entered.
            InternalGoToPoint();

            m_fStartSwimTime = Time.time;
        }

        #endregion

        #region PROTECTED_METHODS_STATE_IN_TRANSITION
        
        /// <summary>
        /// While entering, only the rotation advances; there is no movement or collision check yet.
        /// </summary>
        public override void UpdateTransitionIn()
        {
            m_oCharRotation.UpdateComponent(Time.deltaTime);
        }

        #endregion

        #region PROTECTED_METHODS_STATE_IN_ENDED

        public override void UpdateState()
        {
            InternalUpdateState();
        }

        #endregion

        #region PROTECTED_METHODS_EXIT

        public override void ExitBegin()
        {
            base.ExitBegin();

            // Every swim period is added to the stats, however short.
            float fSwimTime = Time.time - m_fStartSwimTime;
            m_oStats.AddSwimTime(fSwimTime);
            
            m_oCharMove.OnFinishMoving           -= MovingFinished;
            m_oCharCollision.OnCollisionForward  -= CollidedForward;
            
            m_oGrabsManager.OnGrabFound          -= GrabCollisionFound;

            // Both rotation handlers are removed, because a deferred idle or climb may still be
            // pending when the state exits.
            m_oCharRotation.OnRotationFinished  -= IdleAfterRotation;
            m_oCharRotation.OnRotationFinished  -= ClimbAfterRotation;
            m_oCharRotation.ResetCallBack();

            Reset();
        }

        public override void Reset()
        {
            m_oAnimator.ResetTrigger(mk_sGoToSwimIdle);
            m_oAnimator.ResetTrigger(mk_sGoToSwimClimb);
            m_oAnimator.ResetTrigger(mk_sGoToIdle);
        }

        #endregion

        #region PROTECTED_METHODS_STATE_IN_ENDED

        /// <summary>
        /// Floating and the horizontal mover advance first, so the position written back and the
        /// grab and collision checks all use this step's values.
        /// </summary>
        protected override void InterpolatedUpdate(float fDeltaTime)
        {
            m_oCharFloating.UpdateComponent(fDeltaTime);
            m_oCharMove.     UpdateComponent(fDeltaTime);
            
            UpdateCharPosition();
            
            if(!m_bWaitingRotationForClimb)
            {
                // The grab check runs before the forward collision check and is skipped while
                // m_bWaitingRotationForClimb is set.
                m_oGrabsManager.CheckCollidingGrab(m_oGrabCollider.bounds, m_bDebug);
                
                m_oCharCollision.CheckCollisionForward(Position, m_oTargetTransform.up, m_oCharMove.Speed, false);
            }
        }

        private void InternalUpdateState()
        {
            m_oCharRotation.UpdateComponent(Time.deltaTime);

            // With no water, or with inactive water, the character goes back to plain idle.
            if (Water == null || !Water.IsActive)
            {
                SetTrigger(mk_sGoToIdle);
            }
            
            if(UsingVS)
            {
                // On the stick path, an x value of exactly zero ends swimming.
                if (VSDirection.x == 0.0F && !m_bTriggerChangeRequested)
                {
                    SetTrigger(mk_sGoToSwimIdle);
                }
            }
            
            UpdateInterpolation(mk_fMaxDT);
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// The position argument is not used; both commands re-evaluate the stored PointToReach.
        /// </summary>
        private void MoveCommand(Vector3 vPosition)
        {
            InternalCommandReceived();
        }

        private void JumpCommand(FSMCharController.JumpDirection eDirection)
        {
            InternalCommandReceived();
        }

        private void UpdateCharPosition()
        {
            // z comes from the transform, x from the horizontal mover and y from the floating
            // component.
            Vector3 vPosition    = m_oTargetTransform.position;

            vPosition.x          = m_oCharMove.Position;
            vPosition.y          = m_oCharFloating.Position;
            
            Position             = vPosition;

            m_oTargetTransform.position = Position;
        }

        private void InternalGoToPoint()
        {
            // A new move replaces any deferred stop, so the collision-while-rotating flag is
            // cleared.
            m_bCollidedFWWhileRotating  = false;
            
            m_oCharMove.MoveToPoint(PointToReach.x);

            // Faces right only when the target is strictly to the right; an equal x turns left.
            if(PointToReach.x > Position.x)
            {
                m_oCharRotation.RotateTo(CharRotation.eRotationState.RIGHT, m_fRotationTime);
            }
            else
            {
                m_oCharRotation.RotateTo(CharRotation.eRotationState.LEFT, m_fRotationTime);
            }
        }

        private void InternalCommandReceived()
        {
            // Commands are dropped without water, while waiting for a climb rotation, or once a
            // trigger change is pending.
            if (Water == null || !Water.IsActive || m_bWaitingRotationForClimb || m_bTriggerChangeRequested)
            {
                return;
            }
            
            // For example, Position.x 2.0 with a target of 2.3 is within 0.5, so the character
            // stops and goes idle; a target of 3.0 retargets the move.
            if(Mathf.Abs(Position.x - PointToReach.x) > m_fMinDistanceForMove)
            {
                InternalGoToPoint();
            }
            else
            {
                m_oCharMove.Stop();
                
                SetTrigger(mk_sGoToSwimIdle);
            }
        }
        
        /// <summary>
        /// Places the character so that its climb collider lines up with the grab collider. The
        /// grab's y cancels out of fDeltaGrab, leaving the difference of the two half-heights; e.g.
        /// grab y 1.0, grab extents.y 0.5, climb extents.y 0.1 and climb local y 1.2 give a delta
        /// of 0.4 and y = 0.2. On x it stands beside the grab on the side nearer the character,
        /// offset by the climb collider's local z plus both half-widths; e.g. grab x 5.0 with 0.3,
        /// 0.5 and 0.1 gives 4.1.
        /// </summary>
        private Vector3 GetSnapPosForGrab()
        {
            Vector3 vSnapPos    = Position;
            
            Collider oColliderGrab  = CurrentGrab.GetComponent<Collider>();

            float fDeltaGrab    = CurrentGrab.transform.position.y               + oColliderGrab.bounds.extents.y           - (CurrentGrab.transform.position.y + m_oGrabColliderForClimbPosition.bounds.extents.y);
            vSnapPos.y          = CurrentGrab.transform.position.y + fDeltaGrab  - m_oGrabColliderForClimbPosition.transform.localPosition.y;
            vSnapPos.x          = CurrentGrab.transform.position.x               >  Position.x ? 
                                  CurrentGrab.transform.position.x - m_oGrabColliderForClimbPosition.transform.localPosition.z - oColliderGrab.bounds.extents.x - m_oGrabColliderForClimbPosition.bounds.extents.z : 
                                  CurrentGrab.transform.position.x + m_oGrabColliderForClimbPosition.transform.localPosition.z + oColliderGrab.bounds.extents.x + m_oGrabColliderForClimbPosition.bounds.extents.z;
            return vSnapPos;
        }
        
        /// <summary>
        /// A one-shot handler: it unsubscribes itself and climbs only if the facing suits the
        /// grab's side.
        /// </summary>
        private void ClimbAfterRotation()
        {
            m_bWaitingRotationForClimb          = false;
            m_oCharRotation.OnRotationFinished -= ClimbAfterRotation;
            
            if(IsValidRotationForGrab(CurrentGrab.GrabFromLeft, CurrentGrab.GrabFromRight))
            {
                m_bClimbingRequested                = true;
                
                // Pending input is discarded before the climb trigger fires.
                m_oPlayerInput.Discard();
                
                SetTrigger(mk_sGoToSwimClimb);
            }
        }

        /// <summary>
        /// A one-shot handler for an idle deferred by CollidedForward; it does nothing if a climb
        /// is pending.
        /// </summary>
        private void IdleAfterRotation()
        {
            m_bCollidedFWWhileRotating      = false;
            m_oCharRotation.OnRotationFinished -= IdleAfterRotation;

            if(!m_bWaitingRotationForClimb && !m_bClimbingRequested)
            {
                SetTrigger(mk_sGoToSwimIdle);
            }
        }

        /// <summary>
        /// Uses the current facing when still, or the facing being turned toward when rotating;
        /// facing RIGHT needs GrabFromLeft, and facing LEFT needs GrabFromRight.
        /// </summary>
        private bool IsValidRotationForGrab(bool bGrabLeft, bool bGrabRight)
        {
            if(!m_oCharRotation.IsRotating)
            {
                return (m_oCharRotation.CurrentState == CharRotation.eRotationState.RIGHT && bGrabLeft) || 
                       (m_oCharRotation.CurrentState == CharRotation.eRotationState.LEFT && bGrabRight);
            }
            return (m_oCharRotation.NextState == CharRotation.eRotationState.RIGHT && bGrabLeft) || 
                   (m_oCharRotation.NextState == CharRotation.eRotationState.LEFT && bGrabRight);
        }

        #endregion 

        #region PROTECTED_METHODS

        /// <summary>
        /// Water enter and exit deliberately do nothing in this state.
        /// </summary>
        protected override void WaterEnter()
        {
        }

        protected override void WaterExit()
        {
        }
        
        #endregion

        #region PRIVATE_CALLBACK
        
        /// <summary>
        /// Reaching the target x ends the swim.
        /// </summary>
        private void MovingFinished()
        {
            SetTrigger(mk_sGoToSwimIdle);
        }
        
        /// <summary>
        /// Snaps x to the corrected value and stops at once. When not rotating it goes idle unless
        /// a climb is pending; when rotating, the idle is deferred until the rotation finishes, and
        /// the flag keeps the handler from being added twice.
        /// </summary>
        private void CollidedForward(float fCorrectX)
        {   
            if( m_bTriggerChangeRequested)
            {
                return;
            }
            Vector3 vPosition       = m_oTargetTransform.position;

            m_oCharMove.Position    = fCorrectX;
            vPosition.x             = m_oCharMove.Position;

            Position                = vPosition;
            m_oTargetTransform.position = Position;

            m_oCharMove.StopNow();

            if(!m_oCharRotation.IsRotating)
            {
                if(!m_bClimbingRequested)
                {
                    SetTrigger(mk_sGoToSwimIdle);
                }
            }
            else if(!m_bWaitingRotationForClimb && !m_bCollidedFWWhileRotating)
            {
                m_oCharRotation.OnRotationFinished += IdleAfterRotation;

                m_bCollidedFWWhileRotating          = true;
            }
        }

        private void GrabCollisionFound(Grab oGrab)
        {   
            // Only pool grabs count, and only from the side the character is moving toward; a
            // speed of exactly 0 accepts either side.
            if(oGrab != null && oGrab.GrabType == Grab.eGrabType.GRAB_POOL)
            {
                if( (oGrab.GrabFromLeft && m_oCharMove.Speed >= 0) || 
                    (oGrab.GrabFromRight && m_oCharMove.Speed <= 0) )
                {
                    CurrentGrab         = oGrab;
                    
                    m_oCharMove.StopNow();
                    
                    AnimationPointToReach   = GetSnapPosForGrab();
                    
                    // Parenting to the grab makes the character follow the grab's transform during
                    // the climb.
                    m_oTargetTransform.parent = CurrentGrab.transform;

                    m_bClimbingRequested    = true;
                    m_oPlayerInput.Discard();
                    SetTrigger(mk_sGoToSwimClimb);

                    // A deferred idle is cancelled so it cannot fire after the climb trigger.
                    if(m_bCollidedFWWhileRotating)
                    {
                        m_bCollidedFWWhileRotating = false;
                        
                        m_oCharRotation.OnRotationFinished -= IdleAfterRotation;
                    }
                }
            }
        }
        
        #endregion

        #region INSPECTOR_PROPERTIES
        
        [SerializeField]
        private float           m_fMinDistanceForMove   = 0.5f;
        
        [SerializeField] private CharMoveOnAxe      m_oCharMove;
        [SerializeField] private CharRotation       m_oCharRotation;
        [SerializeField] private CharCollision      m_oCharCollision;
        
        [SerializeField] private GrabsManager       m_oGrabsManager;
        [SerializeField] private Collider           m_oGrabCollider;
        [SerializeField] private Collider           m_oGrabColliderForClimbPosition;
        
        [SerializeField] private TrampPlayerInput   m_oPlayerInput;
        [SerializeField] private Statistics         m_oStats;

        [SerializeField] private float              m_fRotationTime          = 0.5f;

        #endregion

        #region PRIVATE_MEMBERS
        
        /// <summary>
        /// Set at setup; ExitBegin subtracts it from the current time.
        /// </summary>
        private float                   m_fStartSwimTime;

        /// <summary>
        /// Blocks commands and grab and collision checks while set.
        /// </summary>
        private bool                    m_bWaitingRotationForClimb;
        /// <summary>
        /// True while an IdleAfterRotation handler is subscribed.
        /// </summary>
        private bool                    m_bCollidedFWWhileRotating;
        /// <summary>
        /// Set when a climb is triggered; it suppresses idle triggers from collisions and rotation
        /// callbacks.
        /// </summary>
        private bool                    m_bClimbingRequested;
        
        #endregion
    }
}
