/*
 * Turns a character's yaw among four fixed headings, or toward a custom target, by rotating a
 * separate rotation-centre object and temporarily parenting the character to it, so the character
 * both turns and swings around that centre. RotateTo starts a timed rotation that Rotate advances
 * each update, or applies it at once when the time is zero. A request made while rotating is held
 * as the single pending one and replayed when the current rotation ends. OnRotationStarted fires
 * only when a timed rotation actually begins, and OnRotationFinished when one ends without a
 * replayed one taking over.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class CharRotation : BaseCharComponent
    {
        #region PRIVATE METHODS

        //Component che possono ruotare il controller	
        [SerializeField] private GameObject m_oRotationCenter;
        [SerializeField] private Transform  m_oTragetTransform;
        [SerializeField] private bool m_bDebug;

        private eRotationState m_eRotationState;
        /// <summary>
        /// Heading being rotated to; it is copied into m_eRotationState when the rotation
        /// completes.
        /// </summary>
        private eRotationState m_eNextRotationState;
        /// <summary>
        /// Single pending request: a newer request made while rotating replaces it, and NONE means
        /// nothing is pending.
        /// </summary>
        private eRotationState m_eLaterRotateToState = eRotationState.NONE;
        /// <summary>
        /// Euler rotation tracked alongside the quaternion one and used as the start of the next
        /// rotation.
        /// </summary>
        private Vector3 m_vCurrentRotation;
        private Vector3 m_vInitialRotation;
        private Vector3 m_vTargetRotation;
        /// <summary>
        /// Local offset of the rotation centre, captured in Awake before reparenting; each step
        /// places the centre at the character position plus this offset.
        /// </summary>
        private Vector3 m_vBaseRotationDistance;
        private Quaternion m_qTargetRotation;
        private Quaternion m_qStartRotation;

        private bool m_bRotating;
        private float m_fTargetRotationTime;
        private float m_fRotationTimeElapsed = 0.0f;

        private float m_fLaterRotationTime;

        // Custom private
        private GameObject m_oCustomTarget;

        /// <summary>
        /// 0 Forward
        /// 1 Behind
        /// 2 Right
        /// 3 Left
        /// </summary>
        private Vector3[] mk_avRotation = new Vector3[4]
	    {
            new Vector3(0, 180, 0),
            new Vector3(0, 0, 0),  
            new Vector3(0, 90, 0),
            new Vector3(0, 270, 0)    
	    };

        #endregion

        #region Public delegates
        public delegate void RotationEvent();

        /// <summary>
        /// The first four values index mk_avRotation, with CAMERA giving yaw 180, BACK 0, RIGHT 90
        /// and LEFT 270; CUSTOM and NONE have no table entry.
        /// </summary>
        public enum eRotationState
        {
            CAMERA, //Forward
            BACK, //Behind
            RIGHT, //Right
            LEFT, //Left
            CUSTOM, //Custom
            NONE
        }

        #endregion

        #region Public events
        /// <summary>
        /// Called when On Rotation Started
        /// </summary>
        public event RotationEvent OnRotationStarted;

        /// <summary>
        /// Called when On Rotation Finished
        /// </summary>
        public event RotationEvent OnRotationFinished;

        public override void UpdateComponent(float fDT)
        {
            Rotate(fDT);
        }

        public override void Reset()
        {
            // Snaps the character straight to the CAMERA heading on its own transform, without the
            // rotation centre, and drops any rotation in progress or pending.
            m_vCurrentRotation = mk_avRotation[0];

            m_qTargetRotation = Quaternion.Euler(m_vCurrentRotation);
            Quaternion _q = m_qTargetRotation;
            m_oTragetTransform.rotation = _q;

            m_eRotationState = eRotationState.CAMERA;
            m_eNextRotationState = eRotationState.CAMERA;
            m_eLaterRotateToState = eRotationState.NONE;

            m_bRotating = false;
        }
		
		public void RotateTo(eRotationState eRotationToReach, float fRotationTime, bool bForce = false, GameObject oCustomTarget = null)
        {
            bool bStarted = false;
            if(eRotationToReach == eRotationState.CUSTOM)
            {
                bStarted = RotateToCustomTarget(oCustomTarget, fRotationTime, bForce);
            }
            else
            {
                bStarted = RotateToInternal(eRotationToReach, fRotationTime, bForce);
            }

            // bStarted is false for instant, skipped and queued requests, so none of them raise
            // OnRotationStarted.
            if(bStarted && OnRotationStarted != null)
            {
                OnRotationStarted();
            }
        }

        #endregion

        #region Mono Behaviour
        protected void Awake()
        {
            m_vBaseRotationDistance = m_oRotationCenter.transform.localPosition;

            // Found by name, so every instance shares one container, created at the world origin
            // by whichever Awake runs first.
            GameObject _oRotationCenterContainer = GameObject.Find("RotationCenterContainer");
            if (_oRotationCenterContainer == null)
            {
                _oRotationCenterContainer = new GameObject("RotationCenterContainer");
                _oRotationCenterContainer.transform.position = Vector3.zero;
            }
            m_oRotationCenter.transform.parent = _oRotationCenterContainer.transform;

            Reset();
        }

        #endregion

        #region Actions
        /// <summary>
        /// Ruota il mondo
        /// </summary>
        private void Rotate(float fDeltaTime)
        {
            if(!m_bRotating)
            {
                return;
            }

            m_fRotationTimeElapsed += fDeltaTime;
            // Time fraction capped at 1: with a 0.5 s target and 0.2 s elapsed, the value is 0.4.
            float _fLerpValue = Mathf.Min(m_fRotationTimeElapsed / m_fTargetRotationTime, 1.0f);
            m_vCurrentRotation = Vector3.Lerp(m_vInitialRotation, m_vTargetRotation, _fLerpValue);

            m_oRotationCenter.transform.position = m_oTragetTransform.position + m_vBaseRotationDistance;

            Transform _oParentContainer = m_oTragetTransform.parent;

            // Reparenting keeps the character's world position. After its local rotation is
            // cleared, setting the centre's rotation sets the character's world rotation and
            // swings it about the centre, and the original parent is then restored.
            m_oTragetTransform.parent = m_oRotationCenter.transform;
            m_oTragetTransform.localRotation = Quaternion.identity;
            m_oTragetTransform.localScale = Vector3.one;
            m_oRotationCenter.transform.rotation = Quaternion.Lerp(m_qStartRotation, m_qTargetRotation, _fLerpValue);

            m_oTragetTransform.parent = _oParentContainer;

            if (_fLerpValue >= 1.0f)
            {
                m_eRotationState = m_eNextRotationState;
                m_bRotating = false;

                if (m_eLaterRotateToState != eRotationState.NONE)
                {
                    // Replays the pending request. Only a pending CUSTOM is forced, so a pending
                    // fixed heading equal to the new state does nothing.
                    RotateTo(m_eLaterRotateToState, m_fLaterRotationTime, m_eLaterRotateToState == eRotationState.CUSTOM, m_oCustomTarget);
                    m_eLaterRotateToState = eRotationState.NONE;
                }

                // Skipped when the replay started another timed rotation, which will raise its own
                // finish later.
                if (!m_bRotating && OnRotationFinished != null)
                {
                    OnRotationFinished();
                }
            }
        }

        /// <summary>
        /// Applies the same parenting steps as a Rotate step at full progress, all in one call.
        /// </summary>
        private void ForceRotationTo(Vector3 vTargetRotation)
        {
            m_vCurrentRotation = vTargetRotation;

            m_qTargetRotation = Quaternion.Euler(vTargetRotation);

            m_oRotationCenter.transform.position = m_oTragetTransform.position + m_vBaseRotationDistance;

            Transform _oParentContainer = m_oTragetTransform.parent;

            m_oTragetTransform.parent = m_oRotationCenter.transform;
            m_oTragetTransform.localRotation = Quaternion.identity;
            m_oTragetTransform.localScale = Vector3.one;
            m_oRotationCenter.transform.rotation = m_qTargetRotation;

            m_oTragetTransform.parent = _oParentContainer;
        }
        
        private bool RotateToCustomTarget(GameObject oCustomTarget, 
        						          float fRotationTime, bool bForceNormalRotation = false)
        {
            if (oCustomTarget == null)
            {
                Debug.LogError(gameObject.name + " - CustomTarget is null");
                return false;
            }

            GameObject oPreviousCustomTarget = m_oCustomTarget;
            // The stored target changes even when the request is only queued, so the pending
            // replay uses the latest target.
            m_oCustomTarget = oCustomTarget;

            if(m_bRotating && !bForceNormalRotation)
            {
                m_eLaterRotateToState = eRotationState.CUSTOM;
                m_fLaterRotationTime = fRotationTime;
                return false;
            }
                
            if(m_eRotationState == eRotationState.CUSTOM && !bForceNormalRotation && oPreviousCustomTarget == m_oCustomTarget)
            {
                return false;
            }
            
            // The target point is flattened to the centre's height so only yaw is computed, and
            // VectorUtils.Angle's result is then added to the character's current yaw.
            Vector3 v3TargetPosition = m_oCustomTarget.transform.position;
            v3TargetPosition.y = m_oRotationCenter.transform.position.y;

            // facciamo calcolare la rotazione al sistema, calcolando l'angolo di rotazione
            // tra il forward del centro di rotazione e la congiungente con l'oggetto target
            Vector3 v3DirectionTotal = (v3TargetPosition - m_oTragetTransform.position).normalized;
            float fAngle = VectorUtils.Angle(m_oTragetTransform.forward, m_oTragetTransform.up, v3DirectionTotal);
            Vector3 euler = m_oTragetTransform.eulerAngles;
            euler.y += fAngle;
            
            // Starts from the tracked Euler rotation, not from the character's transform.
            m_vInitialRotation = m_vCurrentRotation;
            m_vTargetRotation = euler;
            
            m_eNextRotationState = eRotationState.CUSTOM;

            m_qStartRotation = Quaternion.Euler(m_vInitialRotation);
            m_qTargetRotation = Quaternion.Euler(m_vTargetRotation);
            
            // A zero time applies the rotation at once and returns false, so neither event fires
            // for it.
            if (fRotationTime != 0)
            {
                m_fTargetRotationTime = fRotationTime;
                m_bRotating = true;
            }
            else
            {
                m_eRotationState = m_eNextRotationState;
                ForceRotationTo(m_vTargetRotation);
                m_bRotating = false;
                
            }
            m_fRotationTimeElapsed = 0.0f;
            
            return m_bRotating;
        }

        // dato l'angolo richiesto per una rotazione
        // ruota l'object manager
        private bool RotateToInternal(eRotationState eTargetRotation, float fRotationTime, bool bForceNormalRotation = false)
        {
            if (m_bRotating && !bForceNormalRotation)
            {
                m_eLaterRotateToState = eTargetRotation;
                m_fLaterRotationTime = fRotationTime;
                return false;
            }

            if (m_eRotationState == eTargetRotation && !bForceNormalRotation)
            {
                return false;
            }

            m_vInitialRotation = m_vCurrentRotation;
            // Only the four fixed headings are valid here, because the index comes straight from
            // the enum.
            m_vTargetRotation = mk_avRotation[(int)eTargetRotation];
            m_eNextRotationState = eTargetRotation;

            m_qStartRotation = Quaternion.Euler(m_vInitialRotation);
            m_qTargetRotation = Quaternion.Euler(m_vTargetRotation);

            if (fRotationTime != 0f)
            {
                m_fTargetRotationTime = fRotationTime;
                m_bRotating = true;
            }
            else
            {
                m_eRotationState = m_eNextRotationState;
                ForceRotationTo(m_vTargetRotation);
                m_bRotating = false; 
            }
            m_fRotationTimeElapsed = 0.0f;

            // Runs after the state update, so it matches only timed rotations; going from RIGHT to
            // LEFT or back doubles the time, for example from 0.5 s to 1 s.
            if ((m_eRotationState == eRotationState.RIGHT && m_eNextRotationState == eRotationState.LEFT)
                || (m_eRotationState == eRotationState.LEFT && m_eNextRotationState == eRotationState.RIGHT))
            {
                m_fTargetRotationTime *= 2.0f;
            }

            return m_bRotating;
        }

        #endregion

        public float Direction
        {
            // Passes the yaw, the RIGHT and LEFT table yaws (90 and 270), and the range 1 to -1 to
            // MathUtils.Remap, then rounds the result to two decimals.
            get { return (float)System.Math.Round(MathUtils.Remap(m_oTragetTransform.rotation.eulerAngles.y, mk_avRotation[2].y, mk_avRotation[3].y, 1, -1), 2); }
        }

        /// <summary>
        /// Removes every subscriber of both events, including ones added by other components.
        /// </summary>
        public void ResetCallBack()
        {
            OnRotationFinished = null;
            OnRotationStarted = null;
        }

        public eRotationState CurrentState { get { return m_eRotationState; } }
        public eRotationState NextState { get { return m_eNextRotationState; } }
        /// <summary>
        /// The quaternion most recently aimed at, set by Reset, ForceRotationTo and each new
        /// rotation.
        /// </summary>
        public Quaternion LastRotation { get { return m_qTargetRotation; } }
        public bool IsRotating { get { return m_bRotating; } }
    }
}
