/*
 * Moves a character along one horizontal axis as scalars. MoveToPoint starts at a minimum speed
 * toward the target, accelerates up to a speed cap, and computes how far to travel before braking.
 * Each update then integrates speed and position, starts braking once that distance is covered,
 * and finishes when speed crosses zero, raising OnFinishMoving. Stop begins the same braking
 * early, while StopNow halts at once without the event.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class CharMoveOnAxe : BaseCharComponent
    {
        #region Public delegates

        public delegate void MoveOnAxeEvent();

        #endregion

        #region Public events

        // Called when on movement finished
        public event MoveOnAxeEvent OnFinishMoving;

        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Movement Velocity
        /// </summary>
        [SerializeField] protected float m_fMinSpeed;
        [SerializeField] protected float m_fMaxSpeed;
        [SerializeField] protected float m_fAcceleration;
        [SerializeField] protected float m_fDeceleration;
        [SerializeField] protected bool m_bDebug = false;

        protected float m_fSpeed;
        protected float m_fCurrentAcceleration;
        protected float m_fPosition;	
        /// <summary>
        /// Distance to cover before braking, with m_fDistanceMoved as the absolute distance covered
        /// since it was set; a value of zero disables the check.
        /// </summary>
        protected float m_fDistanceToMake;
        protected float m_fDistanceMoved;
        protected bool m_bStopping;
        protected bool m_bAccelerating;
        protected bool m_bMovingToPoint;

        public override void UpdateComponent(float fDT)
        {
            Move(fDT);
        }
		
        /// <summary>
        /// Empty, so a reset leaves any move in progress untouched.
        /// </summary>
        public override void Reset()
        {
        }
        #endregion

        #region Actions
        /// <summary>
        /// Gestisce il movimento su un asse orizzontale
        /// </summary>

        public void MoveToPoint(float fPointToReach)
        {
            if (m_bMovingToPoint)
            {
                // A new target behind the current direction of travel restarts at minimum speed
                // toward it; otherwise the current speed carries on.
                if ((Speed >= 0 && fPointToReach < Position) 
                    || (Speed <= 0 && fPointToReach > Position))
                {
                    Speed = GetInitialSpeed(fPointToReach);
                }

                ExecuteGoToPoint(fPointToReach);
            }
            else
            {
                Speed = GetInitialSpeed(fPointToReach);

                ExecuteGoToPoint(fPointToReach);

                m_bMovingToPoint = true;
            }
        }

        /// <summary>
        /// Stop On Next Move
        /// </summary>
        public void Stop()
        {
            if (m_bMovingToPoint)
            {
                StartStoppingMove();
            }
        }

        public void StopNow()
        {
            if (m_bMovingToPoint)
            {
                m_bMovingToPoint = false;

                m_bAccelerating = false;
                m_bStopping = false;
                Acceleration = 0.0f;
                Speed = 0.0f;

                m_fDistanceMoved = 0.0f;
                m_fDistanceToMake = 0.0f;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Braking is checked only while not already stopping, and position is integrated on every
        /// frame the move is active, including the final braking step.
        /// </summary>
        private void Move(float fDT)
        {
            if (m_bMovingToPoint)
            {
                if (m_bAccelerating)
                {
                    UpdateSpeed(fDT);
                }

                if (!m_bStopping)
                {
                    ComputeReachPoint();
                }

                UpdateCurrentPosition(fDT);
            }
        }

        private void UpdateCurrentPosition(float fDT)
        {
            float fDistanceMovedPerFrame = Speed * fDT;
            Position += fDistanceMovedPerFrame;

            // Kept absolute so that progress grows whichever way along the axis the character
            // moves.
            m_fDistanceMoved += Mathf.Abs(fDistanceMovedPerFrame);
        }

        /// <summary>
        /// Compute stop or when start stopping
        /// </summary>
        private void ComputeReachPoint()
        {
            // The positive-distance guard stops braking from restarting, since StartStoppingMove
            // zeroes the distance.
            if (m_fDistanceToMake > 0.0f
                && m_fDistanceMoved >= m_fDistanceToMake)
            {
                StartStoppingMove();
            }
        }

        private void StartStoppingMove()
        {
            m_bAccelerating = true;
            m_bStopping = true;
            // Acceleration opposes the current speed; at exactly zero speed it becomes
            // +deceleration.
            Acceleration = Speed > 0 ? -m_fDeceleration : m_fDeceleration;
            m_fDistanceMoved = 0.0f;
            m_fDistanceToMake = 0.0f;
        }

        /// <summary>
        /// Update Distance To Make to go smoothly to point
        /// </summary>
        /// <param name="fPointToReach"></param>
        private void UpdateDistanceToMake(float fPointToReach)
        {
            // -1 go to the right
            // 1 go to the left
            int iDirection = Position < fPointToReach ? -1 : 1;

            // Equals the target plus maxSpeed squared over (iDirection times deceleration).
            // Position 0, target 10, max speed 5 and deceleration 5 give iDirection -1 and a point
            // of 5, so braking starts after 5 units; Position 10 with target 0 also gives 5.
            float fDistanceToMake = (iDirection * m_fDeceleration * fPointToReach + m_fMaxSpeed * m_fMaxSpeed) / (iDirection * m_fDeceleration);
            m_fDistanceToMake = Mathf.Abs(Position - fDistanceToMake);
            m_fDistanceMoved = 0.0f;
        }

        private void ExecuteGoToPoint(float fPointToReach)
        {
            m_bStopping = false;
            m_bAccelerating = true;
            // Acceleration takes the sign of the speed, either set by GetInitialSpeed or kept from
            // before, so the minimum speed fixes the direction.
            Acceleration =  (Speed > 0 ? m_fAcceleration : -m_fAcceleration);
            UpdateDistanceToMake(fPointToReach);
        }

        private void UpdateSpeed(float fDT)
        {
            Speed += Acceleration * fDT;

            // While not braking, speed is clamped to plus or minus the maximum and acceleration
            // ends, leaving a cruise phase.
            if (!m_bStopping &&
                (Speed > m_fMaxSpeed || Speed < -m_fMaxSpeed))
            {
                Speed = Mathf.Clamp(Speed, -m_fMaxSpeed, m_fMaxSpeed);
                m_bAccelerating = false;
            }
            else if (m_bStopping && 
                ((Acceleration < 0 && Speed < 0) || ((Acceleration > 0f && Speed > 0))))
            {
                // Braking ends when speed has crossed zero and now shares the acceleration's sign.
                // For example, speed 0.3, acceleration -5 and dt 0.1 give -0.2, which is zeroed
                // and finishes the move.
                Speed = 0;
                m_bAccelerating = false;
                m_bMovingToPoint = false;

                if (OnFinishMoving != null)
                {
                    OnFinishMoving();
                }
            }
        }

        private float GetInitialSpeed(float fPointToReach)
        {
            return Position > fPointToReach ? -m_fMinSpeed : m_fMinSpeed;
        }

        #endregion

        #region Properties

        public float Speed
        {
            get { return m_fSpeed; }
            set { m_fSpeed = value; }
        }

        public float Acceleration
        {
            get { return m_fCurrentAcceleration; }
            set { m_fCurrentAcceleration = value; }
        }

        public float Position
        {
            get { return m_fPosition; }
            set { m_fPosition = value; }
        }

        /// <summary>
        /// A change takes effect the next time braking starts or a target is set.
        /// </summary>
        public float Deceleration
        {
            get { return m_fDeceleration; }
            set { m_fDeceleration = value; }
        }

        #endregion
    }
}
