/*
 * Player controller built on the character controller, adding death, respawn, cinematics, power
 * acquisition, key use and impact deaths. Die sets the animator's Die trigger. On entering the
 * death or respawn state, the controller marks the character dead, resets every state and restores
 * jumping. A RespawnManager respawn hides the mesh, moves the character to the last spawn point
 * and disables colliders, and after a short timer sets the Respawn trigger. The dead flag clears
 * on an exit callback while the respawn state is current. While m_bRespawnRequested is set,
 * several commands are ignored.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class FSMTrampController : FSMCharController
    {
        #region Events
        /// <summary>
        /// OnDead is invoked on entering the death state, and OnRespawn on an exit callback while
        /// the respawn state is current.
        /// </summary>
        public System.Action OnDead;
        public System.Action OnRespawn;
        #endregion

        #region CONST
        /// <summary>
        /// Seconds between RespawnFired and ExecuteRespawn, during which the state updates and
        /// colliders are off.
        /// </summary>
        private const float mk_fTimeBeforeRespawn = 0.6f;
        /// <summary>
        /// Layer number compared in CharacterCollidedWith to pick the enemy-rock threshold instead
        /// of the prop threshold.
        /// </summary>
        private const int m_iLayerEnemyRock = 16;

        private const string mk_sRespawnTrigger = "Respawn";
        private const string mk_sDieTrigger = "Die";

        // Estados del FSM que necesitamos chequear
        private const string mk_sDeathState = "CharDead";
        /// <summary>
        /// Compared with m_oCurrentState.State, so each must equal the name its state reports.
        /// </summary>
        private const string mk_sRespawnState = "CharRespawn";
        private const string mk_sWalkState = "CharWalk";
        private const string mk_sPowerAcquisitionState = "TrampPA";
        #endregion

        #region INSPECTOR
        [Header("Managers")]
        [SerializeField] private RespawnManager m_oRespawnManager = null;
        private Timer m_oRespawnTimer;

        [SerializeField] private TrampPlayerInput m_oTrampInput = null;

        [SerializeField] private Statistics m_oStats = null;

        [Header("Components")]
        [SerializeField] private CharGravity m_oCharGravity = null;
        [SerializeField] private CharFloating m_oCharFloating = null;
        [SerializeField] private CharMoveOnAxe m_oCharGoundMove = null;
        [SerializeField] private CharCollision m_oCharCollision = null;

        [SerializeField] private Transform m_oTrampCapsuleCollider = null;
        [SerializeField] private Transform m_oTrampHeap = null;

        [SerializeField] private GameObject m_oCharMesh = null;

        [SerializeField] private SFXManager m_oSFXManager = null;

        [SerializeField] private GameObject[] m_aoTrampColliders = null;
        /// <summary>
        /// Forward slope read in Awake; ResetSlope restores it after SetSlope and on every respawn.
        /// </summary>
        private float m_fOriginalSlope;

        [SerializeField]
        [Header("IMPACT DEATH")]
        private CollidedWith m_oCollisionWith;
        [SerializeField]
        private float m_fMinPropImpactToDie;
        [SerializeField]
        private float m_fMinEnemyRockImpactToDie;
        #endregion

        #region PRIVATE FIELDS
        /// <summary>
        /// Starts true and only turns false in the exit callback with the respawn state current, so
        /// Die does nothing until a respawn has completed once.
        /// </summary>
        private bool m_bDead = true;
        /// <summary>
        /// Set by RespawnFired and cleared on entering the death or respawn state. In between, Die,
        /// jumps, cinematics, key use and power acquisition are ignored.
        /// </summary>
        private bool m_bRespawnRequested = false;

        private bool m_bJumpAllowed = true;

        private bool m_bLastDirectionRight;

        private FSMTrampData m_oTrampData;
        #endregion

        #region PUBLIC PROPERTIES
        public CharRotation.eRotationState CurrentRotation { get { return m_oRotationComponent.CurrentState; } }

        public bool IsDead { get { return m_bDead; } }

        /// <summary>
        /// Write-only; reset to true whenever the death or respawn state is entered.
        /// </summary>
        public bool AllowJump { set { m_bJumpAllowed = value; } }

        public bool AllowLadderUse
        {
            set
            {
                // Turning ladder use off also drops the current ladder, so states no longer see
                // one.
                m_oCharData.m_bLadderInteractionEnabled = value;

                if (!m_oCharData.m_bLadderInteractionEnabled) m_oCharData.m_oLadder = null;
            }
        }

        public Vector3 TrampCenter { get { return m_oTrampCapsuleCollider.position; } }

        public bool MovingUp { get { return m_oTrampData.m_vSpeed.y > 0.0f; } }

        public Vector3 HeapPosition { get { return m_oTrampHeap.position; } }

        public bool IsInWater { get { return m_oCharFloating.InWater; } }

        public Ladder CurrentLadder { get { return m_oCharData.m_oLadder; } }
        #endregion

        #region PROTECTED METHOD
        protected override void Awake()
        {
            base.Awake();

            m_oRespawnTimer = gameObject.AddComponent<Timer>();

            m_fOriginalSlope = m_oCharCollision.ForwardSlope;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            m_oRespawnManager.OnRespawn += RespawnFired;

            m_oCollisionWith.OnCollidedWithCollision += CharacterCollidedWith;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            m_oRespawnManager.OnRespawn -= RespawnFired;

            m_oCollisionWith.OnCollidedWithCollision -= CharacterCollidedWith;
        }

        protected override void Update()
        {
            base.Update();

            // When no rotation is running, the component's last rotation is reapplied every frame,
            // keeping the transform's rotation fixed.
            if (!m_oRotationComponent.IsRotating)
            {
                m_oCharTransform.rotation = m_oRotationComponent.LastRotation;
            }

            //rigid movement in X and Y
            Vector3 vPos = m_oCharTransform.position;
            vPos.z = 0;
            m_oCharTransform.position = vPos;

            // Scale is forced to one only while the transform is a root; a parented transform
            // keeps its local scale.
            if (m_oCharTransform.parent == null)
            {
                m_oCharTransform.localScale = Vector3.one;
            }
        }
        #endregion

        #region PUBLIC METHOD
        public void Die(bool bDieForHeight = false)
        {
            // m_bDead only turns true on entering the death state, so repeat calls before that set
            // the already-set trigger again.
            if (m_bRespawnRequested || m_bDead) return;

            // Chooses which death sound plays when the death state is entered.
            m_bDeadForHeight = bDieForHeight;

            m_oAnimator.SetTrigger(mk_sDieTrigger);
        }

        public void GoToPointAndPlayPowerAcquisition(Vector3 vPointToReach, BasePowerUnlock oPowerUnlock)
        {
            if (m_bRespawnRequested) return;

            // Input stays disabled until StopCinematic; the stick flag is restored either there or
            // on an exit callback with the power acquisition state current.
            m_oTrampData.m_bUsingVirtualStick = false;
            m_oTrampInput.Disable();

            m_oTrampData.m_vPointToReach = vPointToReach;
            m_oTrampData.m_oPowerUnlock = oPowerUnlock;

            // Fires the current state's move handler directly, without the TriggerRequest
            // buffering of GoToPoint.
            CallMoveToPoint();
        }

        /// <summary>
        /// Unlike the other commands, this runs even while a respawn is pending.
        /// </summary>
        public void GoToPointAndFinalWin(Vector3 vPointToReach)
        {
            m_oTrampData.m_bFinalWin = true;
            m_oTrampData.m_vPointToReach = vPointToReach;

            CallMoveToPoint();
        }

        public void ExecuteAscension()
        {
            m_oTrampData.m_bAscension = true;
        }

        public void InteractWithKey(GameObject oKeyPointTarget, GameObject oKeyObj, GateKey oGateKey)
        {
            if (m_bRespawnRequested) return;

            // oKeyObj must carry a Key component, otherwise m_oKey is null.
            m_oTrampData.m_oKeyPointTarget = oKeyPointTarget.transform;
            m_oTrampData.m_oKey = oKeyObj.GetComponent<Key>();
            m_oTrampData.m_oGateKey = oGateKey;

            // The target is the current position, so the move handler gets a stay-in-place request
            // carrying the key data.
            m_oTrampData.m_vPointToReach = m_oTrampData.m_vPosition;

            CallMoveToPoint();
        }

        public void StartCinematic()
        {
            if (m_bRespawnRequested) return;

            m_oTrampData.m_bUsingVirtualStick = false;
            m_oTrampInput.Disable();

            m_oTrampData.m_vPointToReach = m_oTrampData.m_vPosition;

            CallMoveToPoint();
        }

        public void StopCinematic()
        {
            if (m_bRespawnRequested) return;

            m_oTrampInput.Enable();

            // Restores the stick flag from the saved touch input setting, with 0 used when nothing
            // is saved.
            TouchInputType oType = (TouchInputType)LantaRa.SaveLoad.GetInt(TrampPlayerInput.TouchInputTypeKey, 0);
            m_oTrampData.m_bUsingVirtualStick = (oType == TouchInputType.VIRTUAL_STICK);
        }

        public void RespawnAtPosition(Vector3 vRespawnPosition)
        {
            vRespawnPosition.z = 0.0f;
            // z is flattened before the gravity component snaps the point to the ground; position,
            // stored position and target all get the same snapped point.
            vRespawnPosition = m_oCharGravity.GetPointOnGround(vRespawnPosition);
            m_oCharTransform.position = m_oTrampData.m_vPosition = m_oTrampData.m_vPointToReach = vRespawnPosition;

            ResetSlope();
        }

        public bool IsJumping()
        {
            return !m_oCharGravity.Grounded;
        }

        public bool GoingRight()
        {
            // Zero speed keeps the previous answer; e.g. speed −2 stores false, and a later 0
            // still returns false. Before any movement the answer is false.
            if (m_oCharGoundMove.Speed != 0.0f) m_bLastDirectionRight = m_oCharGoundMove.Speed > 0.0f;
            return m_bLastDirectionRight;
        }
        #endregion

        #region PUBLIC VIRTUAL METHOD
        public override void StopMovement()
        {
            // With the virtual stick active, a stop is only forwarded while in the walk state.
            if (!m_oCharData.m_bUsingVirtualStick || m_oCurrentState.State == mk_sWalkState) base.StopMovement();
        }
        #endregion

        #region PUBLIC OBSOLOTE METHODS
        /// <summary>
        /// DOESNT CHANGE THE STATE UNLESS PROCESSING INPUT IS ALLOW
        /// </summary>
        public void StopMove()
        {
            // Skips the virtual stick check of StopMovement and always sends a stay-in-place move.
            m_oTrampData.m_vPointToReach = m_oTrampData.m_vPosition;
            CallMoveToPoint();
        }
        #endregion

        #region PUBLIC SLOPE METHODS
        public void SetSlope(float fNewSlope)
        {
            m_oCharCollision.ForwardSlope = fNewSlope;
        }

        public void ResetSlope()
        {
            m_oCharCollision.ForwardSlope = m_fOriginalSlope;
        }
        #endregion

        #region PRIVATE METHODS
        // Respawn
        private void RespawnFired()
        {
            // Stops state updates until ExecuteRespawn turns them back on.
            m_bActive = false;
            m_oCharMesh.SetActive(false);

            // Se el parent del tramp esta en null no puedes loguear su posicion, no devuelve 0,0,0 (que seria normal por estar como root en la esceva)
            if (m_oCharTransform.parent != null) m_oCharTransform.parent = null;

            // Posicionamos
            m_oCharTransform.position = m_oTrampData.m_vPosition = m_oTrampData.m_vPointToReach = m_oRespawnManager.GetLastSpawnPointPosition();

            // From here, Die and the input-driven commands are ignored until the death or respawn
            // state is entered.
            m_bRespawnRequested = true;

            m_oSFXManager.Play(SFXEnum.TRAMP_RESPAWN, m_oCharTransform.position, false);

            ResetSlope();

            // Desactivamos el volumen de colision
            EnableColliders(false);

            // Lanzamos el timer para cuando tengamos que pasar a Respawn
            m_oRespawnTimer.Start(mk_fTimeBeforeRespawn, ExecuteRespawn);
        }

        protected override void Pause()
        {
            base.Pause();

            // With the stick active, pausing also sends a stay-in-place move to the current state.
            if (m_oTrampData.m_bUsingVirtualStick)
            {
                m_oTrampData.m_vPointToReach = m_oTrampData.m_vPosition;
                CallMoveToPoint();
            }
        }

        protected override void UnPause()
        {
            base.UnPause();
        }

        private void EnableColliders(bool bEnable)
        {
            for (int i = 0; i < m_aoTrampColliders.Length; i++)
            {
                m_aoTrampColliders[i].SetActive(bEnable);
            }
        }

        private void ExecuteRespawn()
        {
            // Updates and colliders return before the trigger, so the respawn state's entry sees
            // an active controller.
            m_bActive = true;
                        
            EnableColliders(true);

            // Lanzamos el parametro en el animator para lanzar el cambio en el FSM
            m_oAnimator.SetTrigger(mk_sRespawnTrigger);
        }

        // Reset

        private void ResetController()
        {
            // Resets every inspector-listed state, not only the current one.
            ResetStates();

            m_eLastCommandType = FSMCharController.CommandType.NONE;
        }

        // Jump
        public override void JumpToDirection(JumpDirection eJumpDirection, Vector3 vTapPosition)
        {
            // Ignored while jumping is disallowed or a respawn is pending.
            if (m_bJumpAllowed && !m_bRespawnRequested) base.JumpToDirection(eJumpDirection, vTapPosition);
        }

        // FSM
        protected override void EnterStateInternal()
        {
            base.EnterStateInternal();

            // Runs after the base setup and replay. Both states restore jumping, cancel the
            // pending respawn and reset states and floating; only the death state adds statistics,
            // a sound and OnDead.
            if (m_oCurrentState.State == mk_sDeathState || m_oCurrentState.State == mk_sRespawnState)
            {
                m_bDead = true;
                m_bJumpAllowed = true;
                m_bRespawnRequested = false;
                ResetController();

                m_oCharFloating.Reset();

                if (m_oCurrentState.State == mk_sDeathState)
                {
                    m_oStats.Dead();

                    // Uses the flag from the last Die call; it starts true and only Die changes
                    // it.
                    AudioManager.Play3DSoundAtPosition(m_bDeadForHeight ? m_sChar_deathForHeight : m_sChar_death, m_oCharData.m_vPosition);

                    if (OnDead != null)
                    {
                        OnDead.Invoke();
                    }
                }
            }
        }

        private string m_sChar_death = "sfx_char_death";
        private string m_sChar_deathForHeight = "sfx_char_death_offscreen";
        private bool m_bDeadForHeight = true;

        protected override void EixtStateInternal()
        {
            base.EixtStateInternal();

            // m_oCurrentState is the state most recently entered, so this matches the exit
            // callback that arrives while the respawn state is current.
            if (m_oCurrentState.State == mk_sRespawnState)
            {
                m_bDead = false;

                if (OnRespawn != null) OnRespawn.Invoke();
            }
            else if (m_oCurrentState.State == mk_sPowerAcquisitionState)
            {
                TouchInputType oType = (TouchInputType)LantaRa.SaveLoad.GetInt(TrampPlayerInput.TouchInputTypeKey, 0);
                m_oTrampData.m_bUsingVirtualStick = (oType == TouchInputType.VIRTUAL_STICK);
            }
        }

        protected override void CreateCharData()
        {
            // m_oTrampData is the same component as m_oCharData, typed as FSMTrampData so the
            // player-only fields can be set.
            m_oCharData = gameObject.AddComponent<FSMTrampData>();
            m_oTrampData = m_oCharData as FSMTrampData;
        }
        #endregion

        #region CALLBACKS
        private string m_sChar_sfx_enemy3_hit = "sfx_enemy3_hit";

        private void CharacterCollidedWith(Rigidbody oRB, int iLayer, Vector3 v3ContactPoint)
        {
            // Kinematic or sleeping bodies neither kill nor get hidden.
            if (oRB.isKinematic || oRB.IsSleeping()) return;

            // Kinetic energy ½·m·v²; e.g. mass 2 at speed 3 gives 0.5·2·9 = 9, which kills when
            // the threshold is 9 or lower.
            float fImpactEnergy = 0.5f * oRB.mass * (Mathf.Pow(oRB.velocity.magnitude, 2));

            if (iLayer != m_iLayerEnemyRock)
            {
                // On other layers, only bodies at or above the character's stored height can kill.
                if (oRB.position.y >= m_oTrampData.m_vPosition.y)
                {
                    if (fImpactEnergy >= m_fMinPropImpactToDie) Die();
                }
            }
            else
            {
                if (fImpactEnergy >= m_fMinEnemyRockImpactToDie)
                {
                    Die();

                    AudioManager.Play3DSoundAtPosition(m_sChar_sfx_enemy3_hit, m_oCharData.m_vPosition);
                }
            }

            // Any RockBullet that passed the early return is hidden at the contact point, whether
            // or not it killed.
            RockBullet oRock = oRB.gameObject.GetComponent<RockBullet>();
            if (oRock != null)
            {
                oRock.HideAtCollision(v3ContactPoint);
            }
        }
        #endregion
    }
}
