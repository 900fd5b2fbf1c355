/*
 * Simulates vertical buoyancy as one scalar. Each update eases Speed toward a target acceleration,
 * which is blended between normal gravity and float density by how far the collider sits below a
 * water line; it then caps upward speed and integrates Position. EnterInWater must supply the
 * water transform before UpdateComponent or WouldStartFloating run. OnStartFloating fires once per
 * entry, when the blend reaches the floating threshold.
 */
using UnityEngine;

namespace PRIRALIX
{

    public class CharFloating : BaseCharComponent
    {
        #region Public delegates

        public delegate void FloatingEvent();

        #endregion

        #region Public events

        /// <summary>
        /// Called when on start floating
        /// </summary>
        public event FloatingEvent OnStartFloating;

        #endregion

        #region PRIVATE METHODS

        [SerializeField] private Collider m_oCharCollider;
        [SerializeField] private float m_fMinGravityBeforeStartFloating = 10.0f;
        [SerializeField] private float m_fNormalGravity;
        [SerializeField] private float m_fMaxWaterUpSpeed = 5f;
        [SerializeField] private float m_fFloatDensity = 9.8f;
        [SerializeField] private bool m_bDebug;

        protected float m_fSpeed;
        protected float m_fPosition;

        private Transform m_oWaterLimit;
        private bool m_bFloating;
        private bool m_bIsInWater;
        /// <summary>
        /// Full collider height, captured in Awake; it is the depth over which submersion goes from
        /// 0 to 1, so it must be nonzero.
        /// </summary>
        private float m_fColliderYExtends;

        public override void UpdateComponent(float fDT)
        {
            Float(fDT);
        }
		
		public override void Reset()
        {
            m_bFloating = false;
            m_bIsInWater = false;
        }

        public void EnterInWater(Transform oWaterPosition)
        {
            m_bFloating = false;
            m_bIsInWater = true;
            m_oWaterLimit = oWaterPosition;
        }

        public void ExitFromWater()
        {
            m_bFloating = false;
            m_bIsInWater = false;
        }

        public bool WouldStartFloating()
        {
            return (GetTargetGravity() >= m_fMinGravityBeforeStartFloating);
        }

        #endregion

        #region Mono Behaviour

        protected void Awake()
        {
            m_fColliderYExtends = m_oCharCollider.bounds.size.y;
        }

        #endregion

        #region Actions
        private void Float(float fDeltaTime)
        {
            float fGravity = GetTargetGravity();
            // First-order lag toward the target: Speed 0, target 4.9 and dt 0.1 give Speed 0.49
            // after one step.
            Speed += (fGravity - Speed) * fDeltaTime;

            // Only upward speed is capped; sinking speed is limited only by the lag toward the
            // target.
            if (Speed > m_fMaxWaterUpSpeed)
            {
                Speed = m_fMaxWaterUpSpeed;
            }

            Position += Speed * fDeltaTime;

            // Fires only on the first crossing; EnterInWater, ExitFromWater and Reset clear
            // m_bFloating so it can fire again.
            if (!m_bFloating && fGravity >= m_fMinGravityBeforeStartFloating)
            {
                m_bFloating = true;
                if (OnStartFloating != null)
                {
                    OnStartFloating();
                }
            }
        }
		
        #endregion

        #region Private Methods

        private float GetTargetGravity()
        {
            // The ratio is 0 with Position at or above the water line and 1 once a full collider
            // height below it. For example, water at y 2, Position 1 and height 2 give 0.5, so a
            // normal gravity of -9.8 and a density of 9.8 blend to 0.
            float fWaterRatio = Mathf.Clamp01((m_oWaterLimit.position.y - Position) / m_fColliderYExtends);

            return ((1.0f - fWaterRatio) * m_fNormalGravity) + (fWaterRatio * m_fFloatDensity);
        }

        #endregion

        #region Properties

        public float Speed
        {
            get { return m_fSpeed; }
            set { m_fSpeed = value; }
        }
        public float Position
        {
            get { return m_fPosition; }
            set { m_fPosition = value; }
        }

        public bool Floating
        {
            get { return m_bFloating; }
            set { m_bFloating = value; }
        }

        public bool InWater
        {
            get { return m_bIsInWater; }
            set { m_bIsInWater = value; }
        }

        #endregion
    }

}
