/*
 * Enemy state machine that hands an FSMEnemyData component to each FSMEnemyState on entry and
 * drives death and respawn through animator triggers. Awake builds the data and flattens path
 * points to z = 0. A layer trigger reports prop hits; one faster than the threshold sets the Die
 * trigger unless the data marks the enemy dead. Game start sets Respawn, and a game restart sets
 * Reset then Respawn for a live enemy once states are active. Each frame the enemy is pinned to z
 * = 0.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class FSMEnemyController : FSMController
    {
        #region CONST
        /// <summary>
        /// Animator trigger names, which must match the animator's parameter names.
        /// </summary>
        private const string mk_sRespawn = "Respawn";
        private const string mk_sReset = "Reset";
        private const string mk_sDie = "Die";
        #endregion

        #region INSPECTOR
        [SerializeField]
        protected Transform m_oEnemyTransform;
        [SerializeField]
        protected CharRotation m_oRotationComponent;
        [SerializeField]
        protected TriggeredWith m_oTriggByLayer;
        [SerializeField]
        protected SFXManager m_oSFXManager;

        /// <summary>
        /// Points are moved onto z = 0 in Awake, changing the scene objects themselves. The same
        /// array is then stored in the data by reference, and null entries are skipped.
        /// </summary>
        [SerializeField]
        [Header("Tuning")]
        // walk expecific data
        private Transform[] m_aoPathPoints;
        [SerializeField]
        private bool m_bDontWalk;

        //expecific die data
        [SerializeField]
        private float m_fPropCollisionVelocityMagnitudeThreshold;

        #endregion

        #region PROTECTED
        protected FSMEnemyData m_oEnemyData;
        #endregion

        #region PROTECTED METHODS
        protected override void Awake()
        {
            base.Awake();

            InitEnemyData();
        }

        protected override void Update()
        {
            base.Update();

            //rigid movement in X and Y
            Vector3 v3Pos = m_oEnemyTransform.position;
            // Done after base.Update, so movement from this frame's state update is flattened too.
            v3Pos.z = 0.0f;
            m_oEnemyTransform.position = v3Pos;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Subscribed on enable and removed on disable, so a disabled enemy ignores prop hits.
            m_oTriggByLayer.OnTriggeredWith += DieEvent;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_oTriggByLayer.OnTriggeredWith -= DieEvent;
        }

        protected override void GameRestarted()
        {
            base.GameRestarted();

            // A dead enemy stays down across a restart; only live ones get the reset triggers.
            if (!m_oEnemyData.m_bDead) Respawn();

        }

        protected override void GameStarted()
        {
            base.GameStarted();

            m_oAnimator.SetTrigger(mk_sRespawn);
        }

        protected override void EnterStateInternal()
        {
            FSMEnemyState oEnemyState = m_oCurrentState as FSMEnemyState;

            // Copied before setup so the entered state can read whether the entry happened
            // mid-transition.
            m_oEnemyData.m_bInTransition = m_bIsInTransition;

            oEnemyState.SetupState(m_oEnemyData);

            // No command is buffered here as in the character controller; the request flag is
            // simply cleared on each entry.
            m_oEnemyData.TriggerRequest = false;
        }

        protected override void EixtStateInternal()
        {
            m_oEnemyData.m_bInTransition = m_bIsInTransition;
        }

        /// <summary>
        /// Overridable factory; an override must assign m_oEnemyData, since InitEnemyData writes to
        /// it right after.
        /// </summary>
        protected virtual void CreateEnemyData()
        {
            m_oEnemyData = gameObject.AddComponent<FSMEnemyData>();
        }
        #endregion

        #region PUBLIC METHODS
        public void DieInKinematic()
        {
            Die();
        }
        #endregion

        #region PRIVATE METHODS
        private void Die()
        {
            // Once the data marks the enemy dead, no further Die trigger is set.
            if (m_oEnemyData.m_bDead) return;

            m_oAnimator.SetTrigger(mk_sDie);
        }

        private void InitEnemyData()
        {
            CreateEnemyData();

            m_oEnemyData.m_vPosition = m_oEnemyTransform.position;
            m_oEnemyData.m_bDontWalk = m_bDontWalk;

            // When the enemy does not walk, the points are neither flattened nor stored in the
            // data.
            if (!m_bDontWalk)
            {
                for (int i = 0; i < m_aoPathPoints.Length; i++)
                {
                    if (m_aoPathPoints[i] != null)
                    {
                        Vector3 v3PointZeroZ = m_aoPathPoints[i].position;
                        v3PointZeroZ.z = 0.0f;
                        m_aoPathPoints[i].position = v3PointZeroZ;
                    }
                }
                m_oEnemyData.m_aoPathPoints = m_aoPathPoints;
            }

            m_oEnemyData.m_oSFXManager = m_oSFXManager;

            m_oEnemyData.m_bDead = false;
        }
        #endregion

        #region CALLBACKS
        private void DieEvent(Vector3 vPropSpeed, Vector3 vPropPosition, int iLayer)
        {
            // The comparison is strict. Example: with a threshold of 3, a prop moving at (2, 2, 0)
            // has magnitude ≈ 2.83 and does nothing, while one at (3, 1, 0) has ≈ 3.16 and sets
            // Die.
            if (vPropSpeed.magnitude > m_fPropCollisionVelocityMagnitudeThreshold)
            {
                Die();
            }
        }
        #endregion

        #region RESPAWN
        private void Respawn()
        {
            // Before the first state entry m_bActive is false, so a restart then sets no trigger.
            if (m_bActive)
            {
                m_oAnimator.SetTrigger(mk_sReset);
                m_oAnimator.SetTrigger(mk_sRespawn);
            }
        }
        #endregion
    }
}
