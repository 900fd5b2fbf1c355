/*
 * Keeps a character floating in place in water, turning it to face the camera after a delay, and
 * waits for a command that sends it swimming, a pool grab to climb, or grounding or dry water that
 * returns it to idle. SetupStateType creates the Timer that drives the delayed turn. Each setup
 * subscribes to the move, jump and grab events, starts that timer unless the character already
 * faces the camera, and seeds the floating component. Each update advances rotation, checks the
 * water and calls UpdateInterpolation, whose override moves the character only vertically. Grab
 * checks and timer restarts happen only while the character is side-facing and not rotating.
 */
using UnityEngine;
using PRIRALIX;

namespace PRIRALIX
{
    public class CharStateSwimIdle : CharStateWaterInteraction
    {
        private const string mk_sGoToSwim   = "Swim";
        protected const string mk_sGoToIdle = "IdleFromSwimIdle";
        private const string mk_sGoToSwimClimb  = "SwimClimbFromIdle";
        private const string mk_sState      = "CharSwimIdle";
        
        #region PROTECTED_METHODS_STATE_ROOT 

        protected override void SetupStateType()
        {
            base.SetupStateType();
            m_sState    = mk_sState;
            
            // The Timer component is created here and used by setup, UpdateState, GoToInternal and
            // ExitBegin.
            m_oTimer    = gameObject.AddComponent<Timer>();
        }

        protected override void SetupStateInternal( 
            ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
            ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);
            
            OnMoveEvent += MoveCommand;
            OnJumpEvent += JumpCommand;

            m_oGrabsManager.OnGrabFound          += GrabCollisionFound;

            // No delayed turn is scheduled if the character already faces the camera.
            if(m_oCharRotation.CurrentState != CharRotation.eRotationState.CAMERA)
            {
                m_oTimer.Start(m_fTimeBeforeRotateToFront, RotateToFront);
            }

            // Raises any floating speed below -1.5 to -1.5, e.g. -3.0 becomes -1.5, while 0.5 is
            // kept.
            if(m_oCharFloating.Speed < m_fMinSpeedEnterWater)
            {
                m_oCharFloating.Speed   = m_fMinSpeedEnterWater;
            }
            // Floating starts from the character's current height.
            m_oCharFloating.Position    = Position.y;
            
            m_fStartSwimTime = Time.time;
        }

        #endregion

        #region PROTECTED_METHODS_STATE_IN_TRANSITION
        
        public override void UpdateTransitionIn()
        {
            InternalUpdateState();
        }

        #endregion

        #region PROTECTED_METHODS_STATE_IN_ENDED

        public override void UpdateState()
        {
            InternalUpdateState();

            // Grabs are only looked for when the character is still and facing left or right,
            // since GrabCollisionFound needs a side facing.
            if( !m_oCharRotation.IsRotating && 
                !m_bTriggerChangeRequested &&
                m_oCharRotation.CurrentState != CharRotation.eRotationState.CAMERA)
            {
                m_oGrabsManager.CheckCollidingGrab(m_oGrabCollider.bounds, m_bDebug);
                
                // Restarts the delayed turn when it is not running, e.g. after GoToInternal
                // discarded it and the turn toward the target has finished.
                if(!m_oTimer.IsRunning)
                {
                    m_oTimer.Start(m_fTimeBeforeRotateToFront, RotateToFront);
                }
            }
        }

        #endregion

        #region PROTECTED_METHODS_EXIT

        public override void ExitBegin()
        {
            base.ExitBegin();

            float fSwimTime = Time.time - m_fStartSwimTime;
            // Periods of one second or less are not added to the stats.
            if(fSwimTime > 1.0f)
            {
                m_oStats.AddSwimTime(fSwimTime);
            }
            // Discarding the timer keeps RotateToFront from firing after the state is left.
            m_oTimer.Discard();
            
            m_oGrabsManager.OnGrabFound          -= GrabCollisionFound;
            
            Reset();
        }

        public override void Reset()
        {
            m_oAnimator.ResetTrigger(mk_sGoToSwim);
            m_oAnimator.ResetTrigger(mk_sGoToIdle);
            m_oAnimator.ResetTrigger(mk_sGoToSwimClimb);
        }

        #endregion

        #region PRIVATE_CALLBACK
        
        private void GrabCollisionFound(Grab oGrab)
        {   
            if(oGrab != null && oGrab.GrabType == Grab.eGrabType.GRAB_POOL)
            {
                // Facing RIGHT needs GrabFromLeft and facing LEFT needs GrabFromRight; unlike
                // swimming, there is no speed test here.
                if( (oGrab.GrabFromLeft && m_oCharRotation.CurrentState == CharRotation.eRotationState.RIGHT) || 
                    (oGrab.GrabFromRight && m_oCharRotation.CurrentState == CharRotation.eRotationState.LEFT)
                  )
                {
                    CurrentGrab         = oGrab;

                    AnimationPointToReach   = GetSnapPosForGrab();
                    
                    m_oTargetTransform.parent = CurrentGrab.transform;

                    m_oPlayerInput.Discard();
                    SetTrigger(mk_sGoToSwimClimb);
                }
            }
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Only acts in active water and for a target more than 0.5 away in x. With at least 0.8 of
        /// clear space ahead it starts swimming; otherwise it only turns toward the target and
        /// cancels the delayed turn to the camera.
        /// </summary>
        private void GoToInternal()
        {
            if(Water != null && Water.IsActive)
            {
                if(Mathf.Abs(Position.x - PointToReach.x) > m_fMinDistanceForMove)
                {
                    if(CheckMovingCollisionDistance())
                    {
                        SetTrigger(mk_sGoToSwim);
                    }
                    else
                    {
                        m_oCharRotation.RotateTo(PointToReach.x > Position.x ? CharRotation.eRotationState.RIGHT : CharRotation.eRotationState.LEFT, m_fRotationTime);
                        
                        m_oTimer.Discard();
                    }
                }
            }
        }

        /// <summary>
        /// Virtual, so derived states can change how commands are handled.
        /// </summary>
        protected virtual void MoveCommand(Vector3 vPosition)
        {
            if(!m_bTriggerChangeRequested)
            {
                GoToInternal();
            }
        }

        protected virtual void JumpCommand(FSMCharController.JumpDirection eDirection)
        {
            if(!m_bTriggerChangeRequested)
            {
                GoToInternal();
            }
        }

        protected override void InterpolatedUpdate(float fDeltaTime)
        {
            m_oCharFloating.UpdateComponent(fDeltaTime);
            UpdateCharPosition();

            // Returns to idle once the new position would be grounded and floating would not start
            // again.
            if(m_oCharGravity.WouldBeGrounded(Position) && !m_oCharFloating.WouldStartFloating())
            {
                InternalGoToIdle();
            }
        }
        
        private void InternalUpdateState()
        {
            m_oCharRotation.UpdateComponent(Time.deltaTime);
            
            // With no water, or with inactive water, the character goes back to idle.
            if (Water == null || !Water.IsActive)
            {
                InternalGoToIdle();
            }
            
            UpdateInterpolation(mk_fMaxDT);
        }

        /// <summary>
        /// Only y changes here; x and z keep the transform's values.
        /// </summary>
        private void UpdateCharPosition()
        {
            Vector3 vPosition       = m_oTargetTransform.position;
            vPosition.y             = m_oCharFloating.Position;

            Position                = vPosition;
            m_oTargetTransform.position = Position;
        }

        private void RotateToFront()
        {
            m_oCharRotation.RotateTo(CharRotation.eRotationState.CAMERA, m_fRotateToCameraTime);
        }
        
        protected virtual void InternalGoToIdle()
        {
            SetTrigger(mk_sGoToIdle);
        }

        protected bool CheckMovingCollisionDistance()
        {
            // The distance to the nearest forward hit in the target's direction is taken as an
            // absolute value, e.g. 0.6 against 0.8 returns false.
            return Mathf.Abs(m_oCharCollision.GetNearestForwardCollision(Position, Vector3.up , (PointToReach.x > Position.x ? Vector3.right : Vector3.left))) >= m_fMinDistanceForMoveCollision;
        }
        
        /// <summary>
        /// Same snap as in CharStateSwim: the climb collider's top is aligned with the grab's top,
        /// and the character is placed beside the grab on the side nearer to it.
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

        #endregion 

        #region PROTECTED_METHODS

        protected override void WaterEnter()
        {
        }

        protected override void WaterExit()
        {
        }
        
        #endregion

        #region INSPECTOR_PROPERTIES

        [Header("Components"), SerializeField]
        private CharRotation        m_oCharRotation;
        [SerializeField]
        private CharGravity         m_oCharGravity;
        
        [SerializeField]
        private CharCollision       m_oCharCollision;
        
        [SerializeField]
        private GrabsManager        m_oGrabsManager;
        [SerializeField]
        private Collider            m_oGrabCollider;
        [SerializeField]
        private Collider            m_oGrabColliderForClimbPosition;
        
        [SerializeField]
        private TrampPlayerInput    m_oPlayerInput;

        [Header("Stats") , SerializeField]
        private Statistics          m_oStats;
        
        [Header("Tuning"), SerializeField]
        private float       m_fTimeBeforeRotateToFront  = 0.5f;
        [SerializeField]
        private float       m_fRotateToCameraTime       = 0.1f;
        
        [SerializeField]
        private float           m_fMinDistanceForMove            = 0.5f;
        [SerializeField]
        private float           m_fMinDistanceForMoveCollision   = 0.8f;

        [SerializeField]
        private float       m_fRotationTime            = 0.5f;
        
        [SerializeField]
        private float       m_fMinSpeedEnterWater      = -1.5f;
        
        #endregion

        #region PRIVATE_MEMBERS

        /// <summary>
        /// Set at setup; ExitBegin subtracts it from the current time.
        /// </summary>
        private float       m_fStartSwimTime;
        
        private Timer       m_oTimer;

        #endregion
    }
}
