/*
 * Moves the character straight down under gravity until it dies. Death comes from whichever
 * happens first: the m_fTimeBeforeDieForHeight timer running out, or gravity reporting grounded.
 * Landing discards the timer so that the Die trigger is not set twice. Exit also discards the
 * timer and unsubscribes from the landing event.
 */
using UnityEngine;

namespace PRIRALIX
{
    /// <summary>
    /// State in which the character is falling to death
    /// </summary>
    public class CharStateFallToDeath : FSMCharState
    {
        //-----------------------------------------------------------------
        #region CONST
        private const string	mk_sGoToDie	= "Die";
        private const string    mk_sState   = "CharFallToDeath";
        #endregion

        //-----------------------------------------------------------------
        #region MEMBERS
        [SerializeField]
        private CharGravity     m_oCharGravity  = null;

        [SerializeField]
        private float           m_fTimeBeforeDieForHeight  = 2.0f;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_MEMBERS
        Timer                   m_oTimer;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_METHODS
        protected override void SetupStateType()
        {
            m_sState = mk_sState;
            // Adds a Timer component each time SetupStateType runs.
            m_oTimer = gameObject.AddComponent<Timer>();
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
		                                           ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {        
            m_oCharGravity.OnStartGrounded += new CharGravity.GravityEvent(Grounded);

            // Starts the death countdown, 2.0 s by default, on each setup.
            m_oTimer.Start(m_fTimeBeforeDieForHeight, Die);
        }

        public override void UpdateTransitionIn()
        {          
            InternalUpdateState();
        }

        public override void UpdateState()
        {
            InternalUpdateState();
        }
        
        public override void ExitBegin()
        {
            base.ExitBegin();
            // Discarding the timer keeps Die from firing after the state has been left.
            m_oTimer.Discard();   
            m_oCharGravity.OnStartGrounded -= new CharGravity.GravityEvent(Grounded);
        }

        public override void Reset()
        {
            m_oAnimator.ResetTrigger(mk_sGoToDie);            
        }

        private void Die()
        {
            SetTrigger(mk_sGoToDie);               
        }

        protected override void InterpolatedUpdate(float fDeltaTime)
        {
            // Gravity steps from the current world position. Only y changes.
            m_oCharGravity.Center = m_oTargetTransform.position; 
            m_oCharGravity.UpdateComponent(fDeltaTime);

            UpdateCharPosition();
        }

        private void InternalUpdateState()
        {
            UpdateInterpolation(mk_fMaxDT);
        }

        private void UpdateCharPosition()
        {
            Vector3 vPosition = m_oTargetTransform.position;
            // x and z keep the transform's values. Only gravity's y is applied.
            vPosition.y = m_oCharGravity.Position;

            Position = vPosition;
            m_oTargetTransform.position = Position;
        }

        private void Grounded()
        {
            // The timer is dropped so that landing alone sets the Die trigger.
            m_oTimer.Discard();
            SetTrigger(mk_sGoToDie);
        }

        #endregion
    }
}
