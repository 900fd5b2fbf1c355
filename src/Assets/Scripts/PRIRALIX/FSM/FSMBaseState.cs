/*
 * Base component for state-machine states. On Awake it calls the derived SetupStateType, and it
 * offers empty virtual hooks for entering, updating, leaving, resetting and pausing a state, which
 * subclasses override. The state's name in m_sState starts empty and is exposed read-only through
 * State.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRALIX
{
    public abstract class FSMBaseState : MonoBehaviour
    {
        #region PRIVATE METHODS

        [SerializeField, Header("Base state")]
        protected Animator m_oAnimator;

        protected abstract void SetupStateType();
        #endregion

        #region PRIVATE ATTRIBUTES

        protected string m_sState = string.Empty;

        #endregion

        private void Awake()
        {
            SetupStateType();
        }

        protected FSMBaseState()
        {
        }

        #region PUBLIC METHODS

        public string State { get { return m_sState; } }

        public virtual void EnterBegin(Dictionary<string, string> dicData) { }
        public virtual void EnterEnd() { }
        public virtual void UpdateTransitionIn() { }
        public virtual void UpdateState() { }
        public virtual void UpdateTransitionOut() { }
        public virtual void ExitBegin() { }
        public virtual void ExitEnd() { }
        public virtual void Reset() { }
        public virtual void Pause() { }
        public virtual void UnPause() { }
        #endregion
    }
}
