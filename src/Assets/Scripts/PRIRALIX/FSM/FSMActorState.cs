/*
 * Abstract actor state that binds to a shared FSMBaseData holder, exposes its motion vectors as
 * properties, splits a frame's delta time into bounded steps for derived physics, and fires
 * animator triggers at most once per setup. Derived states call SetupBaseState before they use the
 * properties or SetTrigger, and ExitBegin drops the holder.
 */
using UnityEngine;

namespace PRIRALIX
{
    public abstract class FSMActorState : FSMBaseState
    {
        #region PRIVATE METHODS

        [SerializeField, Header("Base Actor State")]
        protected Transform m_oTargetTransform;

        [SerializeField] protected bool m_bDebug = false;
        /// <summary>
        /// Step cap in seconds that derived states can pass to UpdateInterpolation.
        /// </summary>
        protected const float mk_fMaxDT = 0.033f;

        /// <summary>
        /// Latch set by the first SetTrigger call made outside a transition; it blocks further
        /// triggers until SetupBaseState clears it.
        /// </summary>
        protected bool m_bTriggerChangeRequested;

        protected FSMBaseData m_oBaseData;
        /// <summary>
        /// These properties read and write the holder directly, so they throw a
        /// NullReferenceException if used before SetupBaseState or after ExitBegin.
        /// </summary>
        public Vector3 Speed { get { return m_oBaseData.m_vSpeed; } set { if (m_oBaseData.m_vSpeed != value) { m_oBaseData.m_vSpeed = value; } } }
        public Vector3 Acceleration { get { return m_oBaseData.m_vAcceleration; } set { if (m_oBaseData.m_vAcceleration != value) { m_oBaseData.m_vAcceleration = value; } } }
        public Vector3 Position { get { return m_oBaseData.m_vPosition; } set { if (m_oBaseData.m_vPosition != value) { m_oBaseData.m_vPosition = value; } } }
        public Vector3 PointToReach { get { return m_oBaseData.m_vPointToReach; } set { m_oBaseData.m_vPointToReach = value; } }

        /// <summary>
        /// Runs InterpolatedUpdate in steps no longer than the cap: a deltaTime of 0.08 with a cap
        /// of 0.033 gives calls of 0.033, 0.033, then 0.014, and a deltaTime at or below the cap
        /// gives one call.
        /// </summary>
        protected void UpdateInterpolation(float fMaxValidDeltaTime)
        {
            float fSum = Time.deltaTime;
            float fFinalValidDT = fMaxValidDeltaTime;

            for (; fSum > fMaxValidDeltaTime; fSum -= fMaxValidDeltaTime)
            {
                InterpolatedUpdate(fFinalValidDT);
            }

            fFinalValidDT = fSum;

            InterpolatedUpdate(fFinalValidDT);
        }

        protected virtual void InterpolatedUpdate(float fDeltaTime)
        {

        }

        protected void SetupBaseState(FSMBaseData oBaseData)
        {
            m_oBaseData = oBaseData;
            m_bTriggerChangeRequested = false;
        }

        public override void ExitBegin()
        {
            m_oBaseData = null;
        }

        /// <summary>
        /// During a transition the animator trigger is still set but the latch stays open, so later
        /// calls also reach the animator; outside a transition the holder's TriggerRequest is
        /// raised as well.
        /// </summary>
        protected void SetTrigger(string sTrigger)
        {
            if (!m_bTriggerChangeRequested)
            {
                if (!m_oBaseData.m_bInTransition)
                {
                    m_bTriggerChangeRequested = true;
                    m_oBaseData.TriggerRequest = true;
                }

                m_oAnimator.SetTrigger(sTrigger);
            }
        }

        #endregion
    }
}
