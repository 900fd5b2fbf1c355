/*
 * Drives the character while falling. Each interpolated step takes y from gravity or, once in
 * water, from floating, and x from CharMoveOnAxe. It writes the result to Position and the
 * transform, then checks for grabs, water entry and fall height. Move and jump commands during the
 * fall are only buffered as requests. GoToNextState consumes them once on landing, picking the
 * walk, jump or idle trigger, with m_bGroundTriggerSent making sure this happens only once per
 * run. Gravity and grab events are subscribed in SetupStateInternal and removed in ExitBegin.
 * Reset clears the animator triggers.
 */
using System.Collections;
using UnityEngine;

namespace PRIRALIX
{
    /// <summary>
    /// State for the character to fall.
    /// The character can jump several times during this state (air-jump)
    /// </summary>
    public class CharStateDrop : CharStateWaterInteraction
    {
        //-----------------------------------------------------------------
        #region CONST
        private const string    mk_sHighJumpSuffix = "_high";
        /// <summary>
        /// Water entry sound name. The high-fall suffix may be appended.
        /// </summary>
        private const string    mk_sWaterEnterSound= "sfx_char_land_water_deep";
        private const string    mk_sGrabSound      = "sfx_char_grab";
        private const string    mk_sHangSound      = "sfx_char_hang";
        private const string    mk_sGoToIdle       = "IdleFromDrop";
        private const string    mk_sGoToWalk       = "WalkFromFallDrop";
        private const string    mk_sGoToJump       = "JumpFromDropFall";
        private const string    mk_sGoToNormalGrab = "GrabLandFromFallDrop";
		private const string    mk_sGoToHangGrab   = "HangLandFromFallDrop";
        private const string    mk_sGoToSwimIdle   = "SwimFromDrop";
        private const string    mk_sGoToFallDie    = "FallToDeath";
        private const string    mk_sGoToDie        = "Die";
        private const string    mk_sState          = "CharDrop";
        #endregion

        //-----------------------------------------------------------------
        #region MEMBERS
        [Header("Sounds")]
        [SerializeField]
        private float               m_fMinJumpHeightForHighSound = 2;

        [SerializeField]
        private float               m_fMinDistanceForMove = 0.5f;
        [SerializeField]
        private float               m_fImpactSpeedRatio = 0.01f;

        [SerializeField]
        private CharRotation        m_oCharRotation      = null;
        [SerializeField]
        private CharGravity         m_oCharGravity       = null;
        [SerializeField]
        private CharMoveOnAxe       m_oCharMove          = null;
        [SerializeField]
        private GrabsManager        m_oGrabsManager      = null;

        [SerializeField]
        private Collider            m_oGrabCollider       = null;

        [SerializeField]
        private TrampPlayerInput    m_oPlayerInput          = null;

        [SerializeField]
        private float               m_fMinHeightForDie  = 0f;
        [SerializeField]
        private float               m_fMinHeightForDieOnImpact  = 0f;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_MEMBERS
        private float       m_fOriginalDecelerationValue;

        /// <summary>
        /// True once a landing trigger was sent. Later jumps then go straight to the animator.
        /// </summary>
        private bool        m_bGroundTriggerSent    = false;
        private bool        m_bJumpRequest          = false;
        private bool        m_bMoveRequest          = false;

        /// <summary>
        /// Once true, floating replaces gravity for y until the state is set up again.
        /// </summary>
        private bool        m_bFloating             = false;

        private Hashtable   m_oSoundsTagAssociation = null;
        #endregion
        #region PRIVATE_METHODS
        protected override void SetupStateType()
        {
            base.SetupStateType();
            m_sState = mk_sState;
            // Reads the deceleration before anything in this state changes it.
            m_fOriginalDecelerationValue = m_oCharMove.Deceleration;

            SetupGroundingSounds();
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
		                                           ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {        
            base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);          
            OnMoveEvent     += new FSMCharController.FSMCharControllerMoveEvent(MoveCommand);
            OnJumpEvent     += new FSMCharController.FSMCharControllerJumpEvent(JumpCommand);

            m_oCharGravity.OnStartGrounded  += new CharGravity.GravityEvent(Grounded);
            m_oGrabsManager.OnGrabFound     += new GrabsManager.GrabFoundEvent(GrabCollisionFound);

            // Clears the flags for each new fall so that earlier requests and landings do not leak
            // in.
            m_bGroundTriggerSent    = false;

            m_bJumpRequest          = false;
            m_bMoveRequest          = false;

            m_bFloating             = false;

            // Seeds the axis mover with the current x speed, acceleration and position, so
            // horizontal motion carries on from the previous state.
            m_oCharMove.Speed           = Speed.x;
            m_oCharMove.Acceleration    = Acceleration.x;
            m_oCharMove.Position        = Position.x;
            
            // Stop for a second so we're more in control
            if (UsingVS)
            {
                // With the virtual stick, horizontal motion is halted on entry.
                m_oCharMove.Stop();
            }
        }

        void MoveCommand(Vector3 vPosition)
        {
            // Uses the stored PointToReach, not the argument. For example, Position.x 2 and
            // PointToReach.x 2.3 differ by 0.3, which is at most 0.5, so no move is requested.
            if (Mathf.Abs(Position.x - PointToReach.x) > m_fMinDistanceForMove)
            {
                m_bJumpRequest   = false;
                m_bMoveRequest   = true;
            }
        }

        void JumpCommand(FSMCharController.JumpDirection eDirection)
        {
            // After landing, a jump fires immediately. Before landing it is buffered, and it
            // cancels any move request.
            if (m_bGroundTriggerSent)
            {
                m_oAnimator.SetTrigger(mk_sGoToJump);               
            }
            else
            {
                m_bJumpRequest   = true;
                m_bMoveRequest   = false;
            }
        }

        protected override void WaterEnter()
        {
            m_oCharFloating.EnterInWater(Water.transform);
        }

        protected override void WaterExit()
        {
            m_oCharFloating.ExitFromWater();
        }

        public override void EnterEnd ()
        {
            base.EnterEnd();
            // Covers the case where gravity already reports grounded by the time entry ends.
            GoToNextState();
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

            m_oCharMove.Deceleration = m_fOriginalDecelerationValue;

            // Unsubscribes so that landing and grab events from later states do not reach this
            // one.
            m_oCharGravity.OnStartGrounded      -= new CharGravity.GravityEvent(Grounded);
            m_oGrabsManager.OnGrabFound         -= new GrabsManager.GrabFoundEvent(GrabCollisionFound);

            Reset();
        }

        public override void Reset()
        {
            m_oAnimator.ResetTrigger(mk_sGoToJump);
            m_oAnimator.ResetTrigger(mk_sGoToWalk);
            m_oAnimator.ResetTrigger(mk_sGoToNormalGrab);
            m_oAnimator.ResetTrigger(mk_sGoToHangGrab);
            m_oAnimator.ResetTrigger(mk_sGoToSwimIdle);
            m_oAnimator.ResetTrigger(mk_sGoToFallDie);
            m_oAnimator.ResetTrigger(mk_sGoToDie);
        }

        private void GoToNextState()
        {
            // Runs at most once per fall. Priority is move, then jump, then idle.
            if (!m_bGroundTriggerSent &&
                m_oCharGravity.Grounded)
            {
                m_bGroundTriggerSent    = true;          

                if (m_bMoveRequest)
                {
                    SetTrigger(mk_sGoToWalk);
                }                
                else if (m_bJumpRequest)
                {
                    SetTrigger(mk_sGoToJump);
                }
                else
                {
                    SetTrigger(mk_sGoToIdle);
                }     
            }
        }

        protected override void InterpolatedUpdate(float fDeltaTime)
        {
            if (!m_bFloating)
            {
                // Gravity steps from the current world position. After water entry, floating takes
                // over instead.
                m_oCharGravity.Center = m_oTargetTransform.position; 
                m_oCharGravity.UpdateComponent(fDeltaTime);
            }
            else
            {
                m_oCharFloating.UpdateComponent(fDeltaTime);
            }

            // Horizontal motion steps after vertical, and both are written out before the grab
            // check. The grab test therefore uses the collider bounds at the new position.
            m_oCharMove.UpdateComponent(fDeltaTime); 

            UpdateCharPosition();          

            m_oGrabsManager.CheckCollidingGrab(m_oGrabCollider.bounds, m_bDebug);

            // Setup floating on enter
            if (m_bIsInWater)
            {
                // Floating is synced to the current height before asking whether it would start.
                // Impact speed carries over scaled: a gravity speed of -10 × 0.01 gives -0.1.
                m_oCharFloating.Position = Position.y;
                if (m_oCharFloating.WouldStartFloating())
                {
                    m_oCharFloating.Speed = m_oCharGravity.Speed * m_fImpactSpeedRatio;
                    m_bFloating = true;
                    // The splash sound is skipped when a trigger change was already requested.
                    if (!m_bTriggerChangeRequested)
                    {
                        PlayEnterInWaterAudio();
                    }
                    SetTrigger(mk_sGoToSwimIdle);
                }
            }
		    else // Check die height
			{
				// The fall-height death check only runs while out of water.
				CheckDieHeight();
			}
        }

		private void CheckDieHeight()
		{
			// For example, last ground at 10, y at 3 and a threshold of 5 give 7 > 5, which
			// triggers FallToDeath.
			if (LastGroundedHeight - Position.y > m_fMinHeightForDie)
			{
				SetTrigger(mk_sGoToFallDie);
			}
		}

        private void InternalUpdateState()
        {
            UpdateInterpolation(mk_fMaxDT);
        }

        private void UpdateCharPosition()
        {
            Vector3 vPosition = m_oTargetTransform.position;
            vPosition.x = m_oCharMove.Position;
            // x comes from the axis mover, y from floating or gravity, and z stays as the
            // transform had it.
            vPosition.y = m_bFloating ? m_oCharFloating.Position : m_oCharGravity.Position;

            Position = vPosition;
            m_oTargetTransform.position = Position;
        }

        private bool IsValidRotationForGrab(bool bGrabLeft, bool bGrabRight)
        {
            // The grab must be reachable from the side the character faces. Facing RIGHT needs
            // GrabFromLeft, facing LEFT needs GrabFromRight. While turning, the target rotation
            // NextState is checked instead.
            if (!m_oCharRotation.IsRotating)
            {
                return (m_oCharRotation.CurrentState == CharRotation.eRotationState.RIGHT && bGrabLeft) ||
                    (m_oCharRotation.CurrentState == CharRotation.eRotationState.LEFT && bGrabRight);
            }
            else
            {
                return (m_oCharRotation.NextState == CharRotation.eRotationState.RIGHT && bGrabLeft) ||
                    (m_oCharRotation.NextState == CharRotation.eRotationState.LEFT && bGrabRight);
            }
        }

        private void SetupGroundingSounds()
        {
            // Maps ground tags to landing sound names. The "Rock" entry also serves as the
            // fallback.
            m_oSoundsTagAssociation = new Hashtable();
            m_oSoundsTagAssociation.Add("Sand",     "sfx_char_land_sand");
            m_oSoundsTagAssociation.Add("Rock" ,    "sfx_char_land_rock");
            m_oSoundsTagAssociation.Add("Wood",     "sfx_char_land_wood");
            m_oSoundsTagAssociation.Add("Crystal",  "sfx_char_land_crystal");
            m_oSoundsTagAssociation.Add("Grass",    "sfx_char_land_grass");
        }

        private void PlayGroundedSound()
        {
            // Falls back to the rock sound when there is no nearest ground or its tag is not in
            // the table.
            string  sTagSound   = (string)m_oSoundsTagAssociation["Rock"];
            if (m_oCharGravity.NearestGround != null)
            { 
                sTagSound = m_oSoundsTagAssociation.Contains(m_oCharGravity.NearestGround.tag) ? 
                    (string)m_oSoundsTagAssociation[m_oCharGravity.NearestGround.tag] : (string)m_oSoundsTagAssociation["Rock"];
            }
            // For example, falling from 5 to 2 with a threshold of 2 gives a drop of 3, so sand
            // ground plays "sfx_char_land_sand_high".
            string  sHighSound  = (LastGroundedHeight - Position.y > m_fMinJumpHeightForHighSound) ? mk_sHighJumpSuffix : string.Empty;
            
            string  sSoundToPlay   = sTagSound + sHighSound;

            AudioManager.Play3DSoundAtPosition(sSoundToPlay, m_oTargetTransform.position);
        }

        private void PlayEnterInWaterAudio()
        {
            string sSoundTag  = mk_sWaterEnterSound;
            // Same height test as the landing sound, so a high fall into water gets the "_high"
            // variant.
            if (LastGroundedHeight - Position.y > m_fMinJumpHeightForHighSound)
            {
                sSoundTag += mk_sHighJumpSuffix;
            }

            AudioManager.Play3DSoundAtPosition(sSoundTag, m_oTargetTransform.position);
        }

        private void PlayGrabSound()
        {
            // GRAB_ANGLE grabs play the grab sound. Every other grab type plays the hang sound.
            AudioManager.Play3DSoundAtPosition((CurrentGrab.GrabType == Grab.eGrabType.GRAB_ANGLE) ? mk_sGrabSound : mk_sHangSound, 
                                               m_oTargetTransform.position);
        }

        // Events
        private void Grounded()
        {
            // The landing sound plays before the impact check, so it is heard on deadly landings
            // too.
            PlayGroundedSound();

            // A drop larger than m_fMinHeightForDieOnImpact at landing kills the character.
            // Otherwise the buffered request decides the next trigger.
            if (LastGroundedHeight - Position.y > m_fMinHeightForDieOnImpact)
            {
                SetTrigger(mk_sGoToDie);
            }
            else
            {
                GoToNextState();
            }
        }

        private void GrabCollisionFound(Grab oGrab)
        {
            // Skips null, already-held and pool grabs, and grabs facing the wrong way.
            if (oGrab != null &&
                CurrentGrab != oGrab &&
                oGrab.GrabType != Grab.eGrabType.GRAB_POOL &&
                IsValidRotationForGrab(oGrab.GrabFromLeft, oGrab.GrabFromRight))
            {
                // Ignore grab below char or if the rotation is not the right one
                if (m_oGrabCollider.transform.position.y >= oGrab.transform.position.y)
                {
                    CurrentGrab = oGrab;
                    // Zeroing gravity speed stops the fall at the grab.
                    m_oCharGravity.Speed = 0.0f;

                    if (!m_bTriggerChangeRequested)
                    {
                        PlayGrabSound();
                    }

                    // Angle grabs lead to the normal grab landing. Every other type leads to the
                    // hang landing.
                    if (CurrentGrab.GrabType == Grab.eGrabType.GRAB_ANGLE)
                    {
                        SetTrigger(mk_sGoToNormalGrab);
                    }
                    else
                    {
                        SetTrigger(mk_sGoToHangGrab);
                    }
                }
            }
        }
        #endregion
    }
}
