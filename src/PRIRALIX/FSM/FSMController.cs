/*
 * Generic state machine driven by animator callbacks. MecanimState behaviours report state entries
 * and exits by name, and the controller maps each name to an FSMBaseState assigned in the
 * inspector. Entering a state begins the previous state's exit, runs the subclass hook and starts
 * the new state. If the animator is mid-transition, EnterEnd waits for the matching exit callback.
 * While active and not paused, each frame runs either the transition updates or the normal update.
 * A name may carry a "?key:value,..." suffix, parsed into data passed to EnterBegin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIRALIX
{
    public class FSMController : GameComponent
    {
        #region STRUCT
        [System.Serializable]
        public struct FSMStateData
        {
            public FSMBaseState m_oState;
            public string m_sStateType;
        }
        #endregion

        #region INSPECTOR
        [SerializeField] protected Animator m_oAnimator;
        /// <summary>
        /// Names must be distinct, because SetupStates adds them to a Hashtable whose Add throws on
        /// a duplicate key.
        /// </summary>
        [SerializeField] protected FSMStateData[] m_aoStates;

        [SerializeField] protected bool m_bDebug;
        #endregion

        #region PROTECTED FIELDS
        protected Hashtable m_oHashStates;

        protected System.String m_sCurrentState = System.String.Empty;
        protected System.String m_sPreviousState = System.String.Empty;

        protected FSMBaseState m_oCurrentState;
        protected FSMBaseState m_oPreviousState;

        protected bool m_bIsInTransition;
        protected bool m_bActive;

        /// <summary>
        /// Cleared by every name parse, so it only holds the suffix data of the latest callback.
        /// </summary>
        protected Dictionary<string, string> m_dicStateData = new Dictionary<string, string>();
        #endregion

        #region PRIVATE FIELDS
        /// <summary>
        /// Animator speed saved in Pause and restored in UnPause.
        /// </summary>
        private float m_fSpeedPausedAnimation;
        #endregion

        #region PUBLIC PROPERTIES
        public string CurrentState { get { return m_sCurrentState; } }
        #endregion

        #region PROTECTED METHOD
        protected override void Start()
        {
            base.Start();

            // Gives each MecanimState on the animator this controller, so its enter and exit
            // callbacks reach this instance.
            SetupMecanimStates();

            SetupStates();
        }

        protected override void Update()
        {
            base.Update();

            // m_bActive first turns true on the first state entry, so no state update runs before
            // an animator state has been entered.
            if (m_bActive && !Paused) UpdateStates();
        }

        private void SetupMecanimStates()
        {
            MecanimState[] aoStates = m_oAnimator.GetBehaviours<MecanimState>();

            for (int i = 0; i < aoStates.Length; i++)
            {
                aoStates[i].StateFSMController = this;
            }
        }

        private void SetupStates()
        {
            m_oHashStates = new Hashtable(m_aoStates.Length);

            for (int i = 0; i < m_aoStates.Length; i++)
            {
                m_oHashStates.Add(m_aoStates[i].m_sStateType, m_aoStates[i].m_oState);
            }
        }

        #region MECANIM STATES
        public void MecanimStateEnter(string sState)
        {
            sState = InteralStateNameParser(sState);

            m_sPreviousState = m_sCurrentState;
            m_oPreviousState = m_oCurrentState;

            m_sCurrentState = sState;
            // The Hashtable indexer returns null for a name not listed in m_aoStates.
            m_oCurrentState = m_oHashStates[m_sCurrentState] as FSMBaseState;

            if (m_oPreviousState != null)
            {
                m_oPreviousState.ExitBegin();
                // Transition status is sampled only when there was a previous state; on the first
                // entry the flag keeps its default of false.
                m_bIsInTransition = m_oAnimator.IsInTransition(0);
            }

            EnterStateInternal();

            m_oCurrentState.EnterBegin(m_dicStateData);

            // Outside a transition the state finishes entering at once; otherwise MecanimStateExit
            // calls EnterEnd when the old animator state exits.
            if (!m_bIsInTransition) m_oCurrentState.EnterEnd();

            m_bActive = true;
        }

        public void MecanimStateExit(string sState)
        {
            sState = InteralStateNameParser(sState);

            // The old animator state's exit ends the transition: the new state completes its entry
            // first, then the previous state completes its exit.
            if (m_bIsInTransition) m_oCurrentState.EnterEnd();

            m_bIsInTransition = false;

            EixtStateInternal();

            if (m_oPreviousState != null) m_oPreviousState.ExitEnd();
        }
        #endregion

        protected override void Pause()
        {
            m_fSpeedPausedAnimation = m_oAnimator.speed;

            // A near-zero speed stands still in practice; the real speed is kept in
            // m_fSpeedPausedAnimation for UnPause.
            m_oAnimator.speed = 0.0001f;

            // The current state pauses before the base pause, while UnPause runs the base first
            // and the state last.
            m_oCurrentState.Pause();

            base.Pause();
        }

        protected override void UnPause()
        {
            base.UnPause();

            m_oAnimator.speed = m_fSpeedPausedAnimation;

            m_oCurrentState.UnPause();
        }

        private void UpdateStates()
        {
            if (m_bIsInTransition)
            {
                // During a transition the previous state updates its way out, when there is one,
                // and the current state updates its way in; NormalUpdate never runs in the same
                // frame.
                TransitionUpdate();
            }
            else
            {
                NormalUpdate();
            }
        }

        private void TransitionUpdate()
        {
            if (m_oPreviousState != null) m_oPreviousState.UpdateTransitionOut();
            m_oCurrentState.UpdateTransitionIn();
        }

        private void NormalUpdate()
        {
            m_oCurrentState.UpdateState();
        }

        protected virtual void EnterStateInternal()
        {

        }

        protected virtual void EixtStateInternal()
        {

        }

        /// <summary>
        /// Example: "Attack?dmg:5,type:fire" returns "Attack" and fills the dictionary with dmg→"5"
        /// and type→"fire". Each pair must contain a colon and keys must be distinct, otherwise the
        /// index or Dictionary.Add throws.
        /// </summary>
        protected virtual string InteralStateNameParser(string sState)
        {
            m_dicStateData.Clear();

            if (sState.Contains("?"))
            {
                string sData = sState.Substring(sState.IndexOf("?") + 1);
                sState = sState.Remove(sState.IndexOf("?"));

                System.String[] aDatas = sData.Split(',');
                for (int i = 0; i < aDatas.Length; i++)
                {
                    System.String[] aValueKey = aDatas[i].Split(':');
                    m_dicStateData.Add(aValueKey[0], aValueKey[1]);
                }
            }
            return sState;
        }

        /// <summary>
        /// Resets each state listed in the inspector, whether or not it is current.
        /// </summary>
        protected virtual void ResetStates()
        {
            for (int i = 0; i < m_aoStates.Length; i++)
            {
                m_aoStates[i].m_oState.Reset();
            }
        }
        #endregion

    }
}
