/*
 * Handles vertical gravity and ground contact for a character as scalars. Each update accelerates
 * Speed downward up to a terminal speed, moves a tracked collider centre, and probes the ground
 * with a row of downward raycasts. It then lands, stays grounded with a snap, or leaves the
 * ground, and writes the foot height to Position. Landing on a MovingPlatform that allows it
 * reparents the character transform, and leaving ground unparents it, both only while
 * NeedParentChange is true. The centre is seeded through the Center setter, which takes a foot
 * position, because Gravitate only ever offsets it.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class CharGravity : BaseCharComponent
    {
        #region Public delegates

        public delegate void GravityEvent();

        #endregion

        #region Public events

        /// <summary>
        /// Called when on start grounded
        /// </summary>
        public event GravityEvent OnStartGrounded;

        /// <summary>
        /// Called when on finish grounded
        /// </summary>
        public event GravityEvent OnFinishGrounded;

        #endregion

        #region PRIVATE METHODS

        [SerializeField] private Transform m_oTransform;
        [SerializeField] private Collider m_oCollider;
        [SerializeField] private LayerMask m_lmGravityCollisionLayer;
        /// <summary>
        /// Acts both as acceleration and, through the clamp in ApplyGravity, as terminal speed,
        /// which treats it as a negative, downward value.
        /// </summary>
        [SerializeField] private float m_fGravity;

        [SerializeField] private float m_fThresholdCorrectPosition = 0.1f;
        /// <summary>
        /// Number of rays in the ground probe; m_fOffsetFeetCheck is their spacing along x.
        /// </summary>
        [SerializeField] private int m_iNumOfCheckOnGround = 3;
        [SerializeField] private float m_fOffsetFeetCheck = 0.18f;
        [SerializeField] private int m_iMaxAngleForCollision = 45;
        [SerializeField] private bool m_bDebug;

        protected float m_fSpeed;
        protected float m_fPosition;
        /// <summary>
        /// Half the collider height, set in Awake: the gap from collider centre to feet, and the
        /// ground distance at which a landed centre is kept.
        /// </summary>
        protected float m_fColliderCenterDistanceFromGround;
        protected Vector3 m_v3ColliderCenter;
        protected bool m_bNeedParentChange = true;

        protected MovingPlatform m_oMovingPlatform;

        private GameObject m_oNearestGround;
        private RaycastHit m_oHit;
        private bool m_bGrounded;
        private const float m_kfRayDistance = 100.0f;
        public override void UpdateComponent(float fDT)
        {
            Gravitate(fDT);
        }
		
		public override void Reset()
        {
            ResetGravity();
        }

        /// <summary>
        /// Casts a single downward ray of up to 100 units on the gravity layers. It returns
        /// float.MaxValue and a null ground on a miss, or when bCheckAngle is set and the hit
        /// normal fails the angle test against up.
        /// </summary>
        public float GetDistanceFromGround(Vector3 vStartingPoint, bool bCheckAngle, out GameObject oNearestGround)
        {
            float fDistanceFromGround = float.MaxValue;
            oNearestGround = null;

            if (Physics.Raycast(vStartingPoint, -Vector3.up, out m_oHit, m_kfRayDistance, m_lmGravityCollisionLayer))
            {
                if (!bCheckAngle || VectorUtils.IsAngleWithinThreshold(Vector3.up, m_oHit.normal, m_iMaxAngleForCollision))
                {
                    fDistanceFromGround = m_oHit.distance;
                    oNearestGround = m_oHit.collider.gameObject;
                }
            }

            return fDistanceFromGround;
        }

        /// <summary>
        /// Starts the ray half a collider above the given foot point and subtracts the hit
        /// distance, giving the ground point below it; steepness is not checked, and on a miss y
        /// drops by float.MaxValue.
        /// </summary>
        public Vector3 GetPointOnGround(Vector3 vStartingPoint)
        {
            vStartingPoint.y += m_fColliderCenterDistanceFromGround;
            GameObject oDummy;
            vStartingPoint.y -= GetDistanceFromGround(vStartingPoint, false, out oDummy);


            return vStartingPoint;
        }

        /// <summary>
        /// Uses the same multi-ray probe as a frame update, so it also overwrites the current
        /// moving platform and may change NearestGround.
        /// </summary>
        public bool WouldBeGrounded(Vector3 vPosition)
        {
            vPosition.y += m_fColliderCenterDistanceFromGround;
            float fDistanceFromGround = GetDistanceFromGroundAndMovingPlatform(vPosition);

            return (fDistanceFromGround <= m_fColliderCenterDistanceFromGround);
        }

        #endregion

        #region Mono Behaviour

        protected void Awake()
        {
            // The angle passed to VectorUtils.IsAngleWithinThreshold is twice the serialized
            // value, so 45 becomes 90.
            m_iMaxAngleForCollision *= 2;
            m_fColliderCenterDistanceFromGround = m_oCollider.bounds.extents.y;
        }

        #endregion

        #region Actions
        /// <summary>
        /// Gestisce la gravità
        /// </summary>
        private void Gravitate(float fDeltaTime)
        {
            ApplyGravity(fDeltaTime);

            // Order matters: the centre moves first, CheckIfGrounded may then correct it, and only
            // after that is the foot Position derived.
            m_v3ColliderCenter.y += Speed * fDeltaTime;
            //collision check
            CheckIfGrounded();

            Position = m_v3ColliderCenter.y - m_fColliderCenterDistanceFromGround;
        }

        // we had ground, and are now in the air
        private void NotGrounded()
        {
            m_bGrounded = false;

            if (OnFinishGrounded != null)
            {
                OnFinishGrounded();
            }
        }
		
        #endregion

        #region Private Methods

        private void ApplyGravity(float fDeltaTime)
        {
            // With m_fGravity at -20 and dt 0.1, Speed goes 0, -2, -4 and is held at -20 after one
            // second.
            Speed += m_fGravity * fDeltaTime;
            if (Speed < m_fGravity)
            {
                Speed = m_fGravity;
            }
        }

        private void GroundHit(float fGroundDistance)
        {
            // OnStartGrounded fires on every landing, after the centre has been snapped to the
            // ground.
            Speed = 0f;

            if (m_bNeedParentChange)
            {
                if (m_oMovingPlatform != null && m_oMovingPlatform.ParentingAllowed)
                {
                    m_oTransform.parent = m_oMovingPlatform.transform;
                }
                else if (m_oTransform.parent != null)
                {
                    m_oTransform.parent = null;
                }
            }

            CorrectPosition(fGroundDistance);

            m_bGrounded = true;

            // On grounded event
            if (OnStartGrounded != null)
            {
                OnStartGrounded();
            }
        }

        // check the distance from the ground and do the hit stuff
        private void CheckIfGrounded()
        {
            float fGroundDistance = GetDistanceFromGroundAndMovingPlatform(m_v3ColliderCenter);

            // se prima eri grounded
            if (m_bGrounded)
            {
                // Keeps ground contact while not rising and within a small threshold beyond the
                // normal gap, so short drops are snapped down. With a half-height of 1 and a
                // threshold of 0.1, a distance of 1.08 moves the centre down 0.08 and stays
                // grounded, while 1.2 leaves the ground.
                if (Speed <= 0f && fGroundDistance <= m_fColliderCenterDistanceFromGround + m_fThresholdCorrectPosition)
                {
                    if (m_bNeedParentChange)
                    {
                        if (m_oMovingPlatform != null && m_oMovingPlatform.ParentingAllowed)
                        {
                            m_oTransform.parent = m_oMovingPlatform.transform;
                        }
                        else if (m_oTransform.parent != null)
                        {
                            m_oTransform.parent = null;
                        }
                    }

                    Speed = 0f;
                    CorrectPosition(fGroundDistance);
                }
                else
                {
                    // Leaving the ground clears the parent whenever reparenting is enabled,
                    // whatever that parent was.
                    NotGrounded();
                    if (m_bNeedParentChange)
                    {
                        if (m_oTransform.parent != null)
                        {
                            m_oTransform.parent = null;
                        }
                    }
                }
            }
            // se prima non eri grounded e stai andando in alto o sei su una piattaforma mobile
            else if (Speed <= 0 || m_oMovingPlatform != null)
            {
                // Airborne landing test, reached when falling or still, or when the probe found a
                // platform. The centre must be closer than the normal gap, which is tighter than
                // the grounded check.
                if (fGroundDistance < m_fColliderCenterDistanceFromGround)
                {
                    GroundHit(fGroundDistance);
                }
            }
        }

        private void CorrectPosition(float fGroundDistance)
        {
            // cast di errore
            if (fGroundDistance != float.MaxValue)
            {
                // Shifts the centre so the ground gap equals half the height; a distance of
                // float.MaxValue means no hit and leaves the centre alone.
                m_v3ColliderCenter.y += m_fColliderCenterDistanceFromGround - fGroundDistance;
            }
        }

        private float GetDistanceFromGroundAndMovingPlatform(Vector3 vStartingPoint)
        {
            float fMinDistanceFromGround = float.MaxValue;
            m_oMovingPlatform = null;
            GameObject oNearestGround = null;

            // Integer division centres the fan: with 3 rays and an offset of 0.18, the rays start
            // at x-0.18, then x and x+0.18.
            vStartingPoint.x -= m_fOffsetFeetCheck * (m_iNumOfCheckOnGround / 2);
            for (int i = 0; i < m_iNumOfCheckOnGround; ++i)
            {
                float fFrecuency = GetDistanceFromGround(vStartingPoint, true, out oNearestGround);
                if (fFrecuency < fMinDistanceFromGround)
                {
                    fMinDistanceFromGround = fFrecuency;
                    // Platform and nearest ground are recorded only while not rising;
                    // m_oMovingPlatform is cleared first, so a rising frame or a full miss leaves
                    // it null.
                    if (oNearestGround != null && Speed <= 0)
                    {
                        m_oNearestGround = oNearestGround;
                        m_oMovingPlatform = oNearestGround.GetComponent<MovingPlatform>();
                    }
                }

                vStartingPoint.x += m_fOffsetFeetCheck;

                if (m_bDebug)
                {
                    Debug.DrawRay(vStartingPoint, -Vector3.up * fMinDistanceFromGround, Color.magenta);
                }
            }


            return fMinDistanceFromGround;
        }

        /// <summary>
        /// Unparents whenever NeedParentChange is true, clears grounding without firing
        /// OnFinishGrounded, and zeroes speed.
        /// </summary>
        private void ResetGravity()
        {
            m_oMovingPlatform = null;
            if (m_bNeedParentChange)
            {
                m_oTransform.parent = null;
            }
            
            m_bGrounded = false;
            Speed = 0;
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

        /// <summary>
        /// Write-only: stores a foot position as the collider centre by adding half the collider
        /// height.
        /// </summary>
        public Vector3 Center
        {
            set
            {
                m_v3ColliderCenter = value;
                m_v3ColliderCenter.y += m_fColliderCenterDistanceFromGround;
            }
        }

        public bool Grounded { get { return m_bGrounded; } }

        public float Gravity { get { return m_fGravity; } }

        public GameObject NearestGround { get { return m_oNearestGround; } }

        public bool NeedParentChange
        {
            get { return m_bNeedParentChange; }
            set { m_bNeedParentChange = value; }
        }

        #endregion
    }
}
