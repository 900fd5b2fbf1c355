/*
 * Drives the character through a jump. The CharMoveOnAxe component moves it along x, and
 * CharGravity moves it along y, or CharFloating once it is in water. Forward and upward
 * collisions, grab points, water, long drops and ladders decide which animator trigger ends the
 * jump. On entry, PredictJumpSpeed runs the same InterpolatedUpdate step in a loop with
 * m_bInJumpPrediction set, so the event handlers record outcome flags instead of setting triggers.
 * If a grab is predicted, the start speed is corrected to reach it and a time for the landing
 * blend is stored. The state is then restored, and the real jump runs frame by frame through
 * InternalUpdateState; ExitBegin removes the handlers that setup added.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class CharStateJump : CharStateWaterInteraction {

		#region CONSTS
		/// <summary>
		/// Largest x gap, in world units, between the character and the ladder at which
		/// CheckLadderInteraction snaps onto the ladder.
		/// </summary>
		const float mk_fMinDistanceForEnterInLadder = 0.1f;

		// Returns to FSM
		const string mk_sState = "CharJump";

		/// <summary>
		/// Animator float that is blended from 0 toward -1 (angle grabs) or 1 (other grabs) before
		/// a predicted grab is reached.
		/// </summary>
		const string mk_sFloatGrabLanding = "GrabLanding";
		#endregion

		#region STATE MACHINE CONSTS
		// Transition to other states
		protected const string mk_sGoToIdle			= "IdleFromJump";
		protected const string mk_sGoToWalk			= "WalkFromJump";
		protected const string mk_sGoToNormalGrab	= "JumpToGrabLand";
		protected const string mk_sGoToHangGrab	= "JumpToHangLand";
		protected const string mk_sGoToSwimIdle		= "SwimFromJump";
		protected const string mk_sGoToFallForDeath	= "FallToDeath";
		protected const string mk_sGoToLadder		= "StairsIn_FromJump";
		protected const string mk_sGoToDie			= "Die";

		protected const string mk_sGoToGrabIdle		= "JumpToGrabIdle";
		protected const string mk_sGoToHangIdle		= "JumpToHangIdle";
		#endregion

		#region INSPECTOR FIELDS
		[Header("Components")]
		[SerializeField]
		CharMoveOnAxe 		m_oCharMove		= null;
		[SerializeField]
		protected CharRotation		m_oCharRotation	= null;
		[SerializeField]
		protected CharGravity 		m_oCharGravity	= null;
		[SerializeField]
		CharCollision		m_oCharCollision= null;
		[SerializeField]
		GrabsManager		m_oGrabsManager	= null;

		[Header("Colliders")]
		[SerializeField]
		Collider			m_oGrabCollider	= null;
		[SerializeField]
		Collider			m_oCapsuleCollider	= null;

		/// <summary>
		/// Drop below LastGroundedHeight that, once exceeded while airborne, sets the fall-to-death
		/// trigger.
		/// </summary>
		[SerializeField]
		float				m_fMinHeightForDie	= default;
		/// <summary>
		/// Drop at which touching the ground kills the character instead of returning to idle or
		/// walk; InternalGrounded compares it with &gt;=.
		/// </summary>
		[SerializeField]
		protected float		m_fMinHeightForDieOnImpact	= default;

		[Header("Jump tuning")]
		[SerializeField]
		private float m_fJumpSpeed	= 23.0f;
		/// <summary>
		/// Upper limit on the start speed that is recomputed to reach a predicted grab.
		/// </summary>
		[SerializeField]
		private float m_fMaxCorrectionJumpSpeed	= 15.0f;
		/// <summary>
		/// Seconds before the predicted grab contact at which the landing blend starts; it is also
		/// the length of that blend.
		/// </summary>
		[SerializeField]
		private float m_fGrabLandAnticipation	= 0.33f;
		[SerializeField]
		protected float m_fRotationTime			= 0.5f;
		/// <summary>
		/// Horizontal distance to PointToReach below which a move command stops movement instead of
		/// steering.
		/// </summary>
		[SerializeField]
		private float m_fMinDistanceForMove		= 0.5f;

		[Header("Water")]
		[SerializeField]
		private float m_fImpactSpeedRatio = 0.5f;

		[Header("Ladders")]
		[SerializeField]
		private TriggeredByLayer	m_oLedderTrigger	= null;
		[SerializeField]
		private LayerMask			m_lmLadderLayer		= default;

		#endregion

		#region FIELDS
		// Ladders
		Ladder		m_oLadderOnJump			= null;
		float		m_fXToReachForLadder	= 0;
		bool		m_bInLadder				= false;

		// Jump Command
		protected bool 		m_bMoveRequestFromInput			= false;

		/// <summary>
		/// Far targets that keep a sideways jump moving along x for its whole flight; only their x
		/// reaches MoveToPoint.
		/// </summary>
		readonly Vector3 	mk_vLeftFarPosition				= new Vector3(-10000.0f, 0f, 0f);
		readonly Vector3 	mk_vRightFarPosition			= new Vector3(10000.0f, 0f, 0f);

		// Jump Prediction
		float 	m_fJumpTimeElapsed			= 0.0f;
		/// <summary>
		/// While true, CharFloating drives y in place of CharGravity.
		/// </summary>
		bool 	m_bFloating					= false;
		
		/// <summary>
		/// True only inside PredictJumpSpeed; it makes the handlers record outcome flags instead of
		/// setting triggers.
		/// </summary>
		bool	m_bInJumpPrediction			= false;
		bool 	m_bGroundedInPrediction		= false;
		bool	m_bCollidedFWInPrediction	= false;
		bool	m_bGrabFoundInPrediction	= false;
		bool	m_bFloatingStartInPrediction= false;
		bool	m_bFallToDieInPrediction	= false;

		// Grab Land Transition
		bool	m_bLandingTransitionRequest	= false;
		/// <summary>
		/// Holds the elapsed jump time at which the landing blend should start; it is then reset to
		/// 0 and reused as the blend timer.
		/// </summary>
		float	m_fGrabLandTransitionTime	= 0.0f;
		float 	m_fTargetLandingAnimValue	= 0.0f;
		#endregion

		#region FUNCTIONS
		/// <summary>
		/// Runs the base setup, then limits the ladder trigger to m_lmLadderLayer.
		/// </summary>
		protected override void SetupStateType ()
		{
			base.SetupStateType ();

			// LAYERS
			m_oLedderTrigger.SetLayer(m_lmLadderLayer);

			m_sState 		= mk_sState;
		}

		protected override void SetupStateInternal (
			ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
			ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent
		){
			base.SetupStateInternal (ref OnMoveEvent, ref OnJumpEvent);

			OnMoveEvent += MoveCommand;
			OnJumpEvent += JumpCommand;

			// Seeds the horizontal mover with the speed, acceleration and position carried in from
			// the previous state.
			m_oCharMove.Speed 		= Speed.x;
			m_oCharMove.Acceleration= Acceleration.x;
			m_oCharMove.Position 	= Position.x;

			m_bFloating 			= false;

			// Clears any grab left over from before, so a stale one cannot drive the landing.
			CurrentGrab 			= null;

			// Sideways jumps aim at a far point so the character keeps moving; an UP jump targets
			// the current position, so x stays put.
			switch (JumpDirection) {
				case FSMCharController.JumpDirection.LEFT:
					PointToReach	= mk_vLeftFarPosition;
					InternalGoToPoint();
					break;
				case FSMCharController.JumpDirection.RIGHT:
					PointToReach	= mk_vRightFarPosition;
					InternalGoToPoint();
					break;
				case FSMCharController.JumpDirection.UP:
					PointToReach 	= Position;
					break;
			}

			m_oCharGravity.OnStartGrounded 		+= Grounded;
			m_oCharMove.OnFinishMoving 			+= MovingFinished;

			m_oCharCollision.OnCollisionForward += CollidedForward;
			m_oCharCollision.OnCollisionUp 		+= CollidedUp;

			m_oGrabsManager.OnGrabFound 		+= GrabCollisionFound;

			// The prediction flags must be cleared first, because the loop in PredictJumpSpeed
			// exits on the first one set; that prediction then supplies the upward speed for
			// sideways jumps.
			SetupPrediction();

			// JUMP!!!
			// Acceleration is for the moment not jet apllied
			m_oCharGravity.Speed 					= JumpDirection != FSMCharController.JumpDirection.UP ? PredictJumpSpeed(): m_fJumpSpeed;

			// Grab land transition initial
			m_oAnimator.SetFloat(mk_sFloatGrabLanding, 0f);

			InitLadderStuff();

			// Cleared after the prediction, so only input during the real jump decides between
			// walk and idle on landing.
			m_bMoveRequestFromInput = false;
			m_bLandingTransitionRequest = false;

			// Restarted after the prediction, so it is compared with m_fGrabLandTransitionTime
			// from the start of the real jump.
			m_fJumpTimeElapsed 		= 0f;
		}
					
		void MoveCommand(Vector3 vPosition)
		{
			// Input is ignored once a transition trigger is pending.
			if (m_bTriggerChangeRequested)
				return;

			// Touch input steers directly; virtual-stick input is filtered first by
			// InternalVSMoveCommand.
			if (!UsingVS) InternalMoveCommand();
			else InternalVSMoveCommand();
		}

		void JumpCommand(FSMCharController.JumpDirection eDirection)
		{
			if (m_bTriggerChangeRequested)
				return;

			// For touch input, a sideways jump command steers toward PointToReach the way a move
			// does, while an UP command halts horizontal movement.
			if (!UsingVS) {
				// Only if we are in UP state we stop moving
				if (eDirection != FSMCharController.JumpDirection.UP) {
					m_bMoveRequestFromInput = true;
					InternalGoToPoint();
				}
				// Stop movement (imediate)
				else m_oCharMove.Stop();
			}
		}
		
		public override void UpdateTransitionIn ()
		{
			InternalUpdateState();
		}

		public override void UpdateState()
		{
			InternalUpdateState();
		}

		public override void ExitBegin ()
		{
			// Removes every handler that setup and InitLadderStuff added, then clears this state's
			// triggers through Reset.
			base.ExitBegin ();

			m_bInLadder 						= false;

			m_oCharMove.OnFinishMoving 			-= MovingFinished;
			m_oCharGravity.OnStartGrounded 		-= Grounded;

			m_oCharCollision.OnCollisionForward -= CollidedForward;
			m_oCharCollision.OnCollisionUp 		-= CollidedUp;

			m_oGrabsManager.OnGrabFound 		-= GrabCollisionFound;

			m_oLedderTrigger.OnTriggerLayerEnter-= TriggerLadderEnter;
			m_oLedderTrigger.OnTriggerLayerExit -= TriggerLadderExit;

			Reset();
		}

		public override void Reset ()
		{
			// Clears every trigger this state can set, so a pending one does not fire a later
			// transition.
			m_oAnimator.ResetTrigger( mk_sGoToIdle			);
			m_oAnimator.ResetTrigger( mk_sGoToWalk			);
			m_oAnimator.ResetTrigger( mk_sGoToNormalGrab	);
			m_oAnimator.ResetTrigger( mk_sGoToHangGrab		);
			m_oAnimator.ResetTrigger( mk_sGoToSwimIdle		);
			m_oAnimator.ResetTrigger( mk_sGoToFallForDeath	);
			m_oAnimator.ResetTrigger( mk_sGoToLadder		);
			m_oAnimator.ResetTrigger( mk_sGoToDie			);

			m_oAnimator.ResetTrigger( mk_sGoToGrabIdle		);
			m_oAnimator.ResetTrigger( mk_sGoToHangIdle		);
		}

		#region Ladders

		void InitLadderStuff()
		{
			m_oLedderTrigger.OnTriggerLayerEnter 	+= TriggerLadderEnter;
			m_oLedderTrigger.OnTriggerLayerExit 	+= TriggerLadderExit;

			// Set initial state
			m_bInLadder 							= false;
		}

		void TriggerLadderEnter(GameObject obj)
		{
			// Records the ladder and its x only if the object has a Ladder component;
			// CheckLadderInteraction uses them while m_bInLadder holds.
			Ladder l = obj.GetComponent<Ladder>();
			if (l != null){
				m_oLadderOnJump			= l;
				m_bInLadder 			= true;
				m_fXToReachForLadder 	= obj.transform.position.x;
			}
		}

		void TriggerLadderExit(GameObject obj)
		{
			m_bInLadder 	= false;
		}

		void CheckLadderInteraction()
		{
			// No ladder entry happens while facing BACK. Otherwise the character enters when |x -
			// ladder x| is within the threshold; for example, 5.05 against 5.0 gives 0.05, which
			// is within 0.1.
			if (m_oCharRotation.CurrentState != CharRotation.eRotationState.BACK) {
				// enter ladder if in range
				if (Mathf.Abs(Position.x - m_fXToReachForLadder) <= mk_fMinDistanceForEnterInLadder) {
					// Snap to height
					Vector3 vPos			= Position;
					float height 			= m_oLadderOnJump.GetNearestStepSnapPoint(
						m_oLedderTrigger.transform.position
					).y;
					// The target puts the character one capsule height below the ladder step
					// nearest the trigger, with x centred on the ladder.
					vPos.y 					= height - m_oCapsuleCollider.bounds.size.y;
					vPos.x 					= m_fXToReachForLadder;

					AnimationPointToReach 	= PointToReach = vPos;

					TargetLadder			= m_oLadderOnJump;

					// Cleared so that the ladder trigger is set only once per entry.
					m_bInLadder 			= false;

					// GO TO LADDER!!
					SetTrigger(mk_sGoToLadder);
				}
			}
		}
		#endregion

		protected override void WaterEnter ()
		{
			m_oCharFloating.EnterInWater(Water.transform);
		}

		protected override void WaterExit ()
		{
			m_oCharFloating.ExitFromWater();
		}

		/// <summary>
		/// One fixed step, shared by the real jump and the prediction loop. It moves vertically,
		/// then horizontally, writes the position back, and then runs the collision, grab, water,
		/// drop and ladder checks, whose handlers may set triggers or prediction flags.
		/// </summary>
		protected override void InterpolatedUpdate(float fDeltaTime)
		{
			// Gravity works around the current transform position unless the character is
			// floating.
			if (!m_bFloating) {
				// Gravity 
				m_oCharGravity.Center = m_oTargetTransform.position;
				m_oCharGravity.UpdateComponent(fDeltaTime);
			}
			else {
				// Update Jellyfish Floating
				m_oCharFloating.UpdateComponent(fDeltaTime);
			}

            // Movement
			m_oCharMove.UpdateComponent(fDeltaTime);
			UpdateCharPosition();

            // Collisions
			if (!m_bFloating && m_oCharGravity.Speed > 0)
				m_oCharCollision.CheckCollisionUp(Position);

			// Upward collisions are checked only while rising (speed above 0), and the forward
			// check is told whether the character is falling or at the apex.
			m_oCharCollision.CheckCollisionForward(Position, m_oTargetTransform.up, m_oCharMove.Speed, m_oCharGravity.Speed <= 0);

			// Can raise OnGrabFound, which GrabCollisionFound handles.
			m_oGrabsManager.CheckCollidingGrab(m_oGrabCollider.bounds, m_bDebug);

			// In water?
			if (m_bIsInWater) {
				m_oCharFloating.Position = Position.y;
				// During prediction only the flag is set, which ends the simulation loop; the
				// switch to floating happens only in the live jump.
				if (m_oCharFloating.WouldStartFloating ()) {
					// If we are in prediction we continue as normal but apply this after
					if (!m_bInJumpPrediction) {
						// stop movement (imediate)
						m_oCharMove.Stop();
						
						// Initial floating speed			
						m_oCharFloating.Speed = m_oCharGravity.Speed * m_fImpactSpeedRatio;
						
						m_bFloating = true;

						if (!m_bTriggerChangeRequested) PlayEnterInWaterAudio();
                        
						SetTrigger (mk_sGoToSwimIdle);
					} else {
						m_bFloatingStartInPrediction = true;
					}
				}
			}
			else {
                // Fall down check
				CheckDropFall ();

				// Check interaction with ladder
				if (m_bInLadder)
					CheckLadderInteraction();
			}
		}

		/// <summary>
		/// Per-frame update for both the transition-in and the state itself. It updates rotation,
		/// then advances physics through the base UpdateInterpolation with mk_fMaxDT, the same step
		/// the prediction uses, and then handles the grab-landing blend.
		/// </summary>
		void InternalUpdateState ()
		{
			m_oCharRotation.UpdateComponent(Time.deltaTime);

			// Fixed update
			UpdateInterpolation(mk_fMaxDT);

			// Update time
			m_fJumpTimeElapsed += Time.deltaTime;

			// Check grab point landing - grab point prediction transition
			if (	m_bGrabFoundInPrediction 
				&& 	m_fGrabLandTransitionTime > 0 
				&& !m_bLandingTransitionRequest
				&&	m_fJumpTimeElapsed >= m_fGrabLandTransitionTime
				) {
				// The blend starts once the jump has run as long as the prediction said, less the
				// anticipation. A grab predicted within the anticipation window leaves a
				// non-positive time, so the blend never starts.
				m_bLandingTransitionRequest 		= true;
				m_fGrabLandTransitionTime 			= 0.0f;
				m_fTargetLandingAnimValue 			= CurrentGrab.GrabType == Grab.eGrabType.GRAB_ANGLE ? (-1.0f) : 1.0f;
			}

			if (m_bLandingTransitionRequest)
				UpdateLandingTransition ();
		}

		/// <summary>
		/// Ramps GrabLanding linearly. For example, with an anticipation of 0.33 and 0.165 s
		/// elapsed, the ratio is 0.5 and the value is ±0.5; after 0.33 s it holds at ±1.
		/// </summary>
		void UpdateLandingTransition ()
		{
			m_fGrabLandTransitionTime += Time.deltaTime;
			float fRatio = Mathf.Min(1.0f, m_fGrabLandTransitionTime / m_fGrabLandAnticipation);

			m_oAnimator.SetFloat(mk_sFloatGrabLanding, Mathf.Lerp(
				0.0f,
				m_fTargetLandingAnimValue,
				fRatio
				));
		}

		/// <summary>
		/// Checks if overpasses Z for die
		/// </summary>
		void CheckDropFall()
		{
			// Example: grounded at 10, now at 3, threshold 6 gives a drop of 7 > 6, so the
			// character falls to death; in prediction this only ends the loop.
			if (LastGroundedHeight - Position.y > m_fMinHeightForDie) {
				if (!m_bInJumpPrediction)
					SetTrigger(mk_sGoToFallForDeath);
				else
					// Wait for update to appear
					m_bFallToDieInPrediction = true;
			}
		}

		/// <summary>
		/// Takes x from the mover and y from the floating or gravity component, and writes the
		/// result into both Position and the target transform.
		/// </summary>
		void UpdateCharPosition ()
		{
			Vector3 v				= m_oTargetTransform.position;
			v.x 					= m_oCharMove.Position;
			v.y 					= m_bFloating ? m_oCharFloating.Position : m_oCharGravity.Position;

			Position = v;
			m_oTargetTransform.position = Position;
		}

		/// <summary>
		/// Starts the x move and turns the character toward the target; if a player move reverses
		/// the current facing, ChangedJumpDirection drops the predicted grab.
		/// </summary>
		void InternalGoToPoint ()
		{			
			// Apply horizontal movement
			m_oCharMove.MoveToPoint(PointToReach.x);

			// Check if need rotation for future
			if (PointToReach.x > Position.x) {
				if (m_bMoveRequestFromInput && m_oCharRotation.CurrentState != CharRotation.eRotationState.RIGHT)
					 ChangedJumpDirection();

				m_oCharRotation.RotateTo(CharRotation.eRotationState.RIGHT, m_fRotationTime);
			}
			else {
				if (m_bMoveRequestFromInput && m_oCharRotation.CurrentState != CharRotation.eRotationState.LEFT)
					 ChangedJumpDirection();

				m_oCharRotation.RotateTo(CharRotation.eRotationState.LEFT, m_fRotationTime); 
			}
		}

		/// <summary>
		/// The predicted grab assumed the old direction, so the blend is zeroed and the grab flag
		/// is cleared, which also stops the blend from starting later.
		/// </summary>
		void ChangedJumpDirection ()
		{
			// Change of jump direction reset for predict prediction of grab painting
			if (m_bLandingTransitionRequest) {
				m_oAnimator.SetFloat(mk_sFloatGrabLanding, 0.0f);
				m_bLandingTransitionRequest = false;
			}

			m_bGrabFoundInPrediction = false;
		}

		/// <summary>
		/// Simulates the jump from the current state in mk_fMaxDT steps until it lands, grabs,
		/// starts floating or drops too far, or until 10 s of simulated time pass. Simulated time
		/// stops advancing after a forward collision while falling. Without a grab, the start speed
		/// stays m_fJumpSpeed.
		/// </summary>
		float PredictJumpSpeed()
		{
			float fCurrentSpeed = m_fJumpSpeed;

			// Store initial values used in sim
			Vector3 vInitialPosition 		= Position;
			Vector3 vInitialAcceleration 	= Acceleration;
			Vector3 vInitiSpeed 			= Speed;
			CharRotation.eRotationState rState			= m_oCharRotation.CurrentState;
			float fTime 					= 0.0f;

			// Init simulation
			m_bInJumpPrediction				= true;
			m_oCharGravity.Speed 			= fCurrentSpeed;

			// Make simulation!!!, check when overpass max y or cross ground
			while (!(m_bGroundedInPrediction 
				|| m_bGrabFoundInPrediction
				|| m_bFloatingStartInPrediction
				|| m_bFallToDieInPrediction) 
				&& fTime < 10f
			) {

				if (!m_bCollidedFWInPrediction) 
					fTime += mk_fMaxDT;

				m_oCharRotation.UpdateComponent(mk_fMaxDT);
				InterpolatedUpdate(mk_fMaxDT);
			}

			if (fTime > 10f) Debug.LogWarning("Char jump prediction exit for time exceedes!! vInitialPosition = " + vInitialPosition);

			// Get the velocity that at the time it crosses the grab has
			if (m_bGrabFoundInPrediction) {
				// Height target is the position at which the character would hang on the predicted
				// grab.
				Vector3 vGrabPosition 	= GetSnapPosForGrab();

				// h = vt + (at2)/2 
				float fYdistance		= vGrabPosition.y - vInitialPosition.y;
				// Solves h = v t + g t²/2 for v, with g = Gravity. For example, h = 2, t = 1 and
				// Gravity = -20 give (2 + 10) / 1 = 12, under the 15 cap; the blend then starts at
				// 1 - 0.33 = 0.67 s.
				fCurrentSpeed 			= Mathf.Min((fYdistance + 0.5f * (-m_oCharGravity.Gravity) * fTime * fTime)/fTime, m_fMaxCorrectionJumpSpeed);

                // Calculate time when transition must start!!!
                m_fGrabLandTransitionTime = fTime - m_fGrabLandAnticipation;
			}

            // Reset state
            Vector3 vInit		= vInitialPosition;
            // The simulation moved the character, so position, speed, acceleration and rotation
            // are restored, the mover is reseeded, and the x move is reissued for the real jump.
            m_oTargetTransform.position = vInit;
            Position			= vInit;
			Acceleration		= vInitialAcceleration;
			Speed				= vInitiSpeed;
			m_oCharRotation.RotateTo(rState, 0.0f, true);

			m_oCharMove.Speed 		= Speed.x;
			m_oCharMove.Acceleration= Acceleration.x;
			m_oCharMove.Position 	= Position.x;

			InternalGoToPoint ();

            // End prediction
            m_bInJumpPrediction				= false;

			return fCurrentSpeed;
		}

		/// <summary>
		/// Clears the outcome flags that end the prediction loop.
		/// </summary>
		void SetupPrediction()
		{
			m_bGroundedInPrediction 		= false;
			m_bCollidedFWInPrediction		= false;
			m_bGrabFoundInPrediction		= false;
			m_bFloatingStartInPrediction	= false;
			m_bFallToDieInPrediction		= false;
		}

		/// <summary>
		/// Snap position for CurrentGrab. The grab's y cancels out in fSnapBaseY, leaving the
		/// grab's half-height minus the grab collider's half-height, so with centres at their
		/// transforms the two collider tops line up, less the grab collider's local y. Along x, the
		/// character stays on its own side of the grab, offset by the grab's half-width plus the
		/// grab collider's local z and z half-size.
		/// </summary>
		Vector3 GetSnapPosForGrab()
		{
			// Vector between char pos and grab collider position
			Vector3 vRes = Position;

			Collider	oGrabS		= CurrentGrab.GetComponent<Collider>();
			float		fSmallBaseY = CurrentGrab.transform.position.y + oGrabS.bounds.extents.y;
			float		fLargeBaseY = CurrentGrab.transform.position.y + m_oGrabCollider.bounds.extents.y;
			float		fSnapBaseY	= fSmallBaseY - fLargeBaseY;

			vRes.y 	= CurrentGrab.transform.position.y + fSnapBaseY - m_oGrabCollider.transform.localPosition.y;
			vRes.x 	= CurrentGrab.transform.position.x > Position.x ? 
				CurrentGrab.transform.position.x - m_oGrabCollider.transform.localPosition.z - oGrabS.bounds.extents.x - m_oGrabCollider.bounds.extents.z
				: CurrentGrab.transform.position.x + m_oGrabCollider.transform.localPosition.z + oGrabS.bounds.extents.x + m_oGrabCollider.bounds.extents.z;

			return vRes;
		}

		/// <summary>
		/// Landing outcome: a drop of at least m_fMinHeightForDieOnImpact kills; otherwise the
		/// character walks if a player move is still active, or goes idle.
		/// </summary>
		protected virtual void InternalGrounded()
		{
			if (LastGroundedHeight - Position.y >= m_fMinHeightForDieOnImpact)
				SetTrigger(mk_sGoToDie);
			else if (m_bMoveRequestFromInput)
				SetTrigger(mk_sGoToWalk);
			else
				SetTrigger(mk_sGoToIdle);
		}
		
		/// <summary>
		/// Facing RIGHT accepts grabs taken from the left, and facing LEFT accepts those taken from
		/// the right; while turning, the direction being turned to counts.
		/// </summary>
		bool IsValidRotationForGrab(bool bGrabLeft, bool bGrabRight)
		{
			if (!m_oCharRotation.IsRotating) { // Just at least 2 frames stay in concrete rotation... probably use two variables
				return (m_oCharRotation.CurrentState == CharRotation.eRotationState.RIGHT && bGrabLeft)
						|| (m_oCharRotation.CurrentState == CharRotation.eRotationState.LEFT && bGrabRight);
			}
			else {
				return (m_oCharRotation.NextState == CharRotation.eRotationState.RIGHT && bGrabLeft)
						|| (m_oCharRotation.NextState == CharRotation.eRotationState.LEFT && bGrabRight);
			}
		}

		/// <summary>
		/// The grab must lie wholly ahead on the side of motion: its near edge at or past the
		/// character's x, horizontal speed toward it or zero, and the grab open from that side.
		/// </summary>
		bool IsValidMoveForGrab(Grab oGrab)
		{
			Collider c = oGrab.GetComponent<Collider>();
			return (oGrab.transform.position.x - c.bounds.extents.x >= Position.x && m_oCharMove.Speed >= 0f && oGrab.GrabFromLeft)
				|| (oGrab.transform.position.x + c.bounds.extents.x <= Position.x && m_oCharMove.Speed <= 0f && oGrab.GrabFromRight);				
		}

		/// <summary>
		/// If the landing blend is already running, the animation goes straight to the grab idle;
		/// otherwise it plays the landing animation first. Angle grabs and hang grabs each have
		/// their own pair of triggers.
		/// </summary>
		void GoToGrabLanding()
		{
			if (!m_bTriggerChangeRequested) PlayGrabSound();

			if (CurrentGrab.GrabType == Grab.eGrabType.GRAB_ANGLE) {
				SetTrigger(m_bLandingTransitionRequest ? mk_sGoToGrabIdle : mk_sGoToNormalGrab);
			}
			else {
				SetTrigger(m_bLandingTransitionRequest ? mk_sGoToHangIdle : mk_sGoToHangGrab);
			} 
		}

		/// <summary>
		/// Example: with the 0.5 threshold, a target 0.3 away stops movement at once, while one 0.8
		/// away is steered toward.
		/// </summary>
		void InternalMoveCommand()
		{
			if (Mathf.Abs(Position.x - PointToReach.x) > m_fMinDistanceForMove) {
				m_bMoveRequestFromInput = true;
				InternalGoToPoint();
			}
			else m_oCharMove.Stop(); // Stop movement (imediate)
		}

		/// <summary>
		/// Stick input steers only in an UP jump, or when it points against the jump's direction.
		/// </summary>
		void InternalVSMoveCommand()
		{
			if (JumpDirection == FSMCharController.JumpDirection.UP 
				|| (VSDirection.x < 0 && JumpDirection == FSMCharController.JumpDirection.RIGHT
					|| VSDirection.x > 0 && JumpDirection == FSMCharController.JumpDirection.LEFT)
				) {
				InternalMoveCommand();
			}
		}
			
		// Listened events methods
		#region PLAYER VIRTUAL HANDLER
		protected virtual void PlayEnterInWaterAudio ()
		{
		}

		protected virtual void PlayGrabSound()
		{
		}
		#endregion

		/// <summary>
		/// In prediction, touching the ground only ends the loop; in the live jump it picks the
		/// landing transition.
		/// </summary>
		void Grounded ()
		{
			// Prediction test
			if (m_bInJumpPrediction) {
				// Store item as floor...
				m_bGroundedInPrediction 	= true;
				return;
			}

			InternalGrounded();
		}
		
		// Done for no crashes with upgrade oOnFinishMoving callback when being in the FSM state
		void MovingFinished ()
		{
			// Reaching the target ends the player move, so landing goes to idle rather than walk.
			m_bMoveRequestFromInput	= false;
		}

		/// <summary>
		/// Pushes x back to the corrected value. When falling or at the apex, horizontal motion
		/// stops at once, and in prediction this also freezes simulated time.
		/// </summary>
		void CollidedForward(float fCorrectX)
		{
			// Need to move char
			Vector3 vPos	= m_oTargetTransform.position;
			m_oCharMove.Position = fCorrectX;
			vPos.x 			= m_oCharMove.Position;
			Position 		= vPos;
			m_oTargetTransform.position = Position;

			if (m_oCharGravity.Speed <= 0) {
				// imediate stop
				m_oCharMove.StopNow();
				if (m_bInJumpPrediction)
					m_bCollidedFWInPrediction = true;
			}
		}
		
		/// <summary>
		/// Snaps y to the corrected height and zeroes the vertical speed, so the character starts
		/// falling.
		/// </summary>
		void CollidedUp(float fCorrectY)
		{
			// Need to move char
			Vector3 vPos	= m_oTargetTransform.position;
			m_oCharGravity.Position	= vPos.y 	= fCorrectY;
			Position 		= vPos;
			m_oTargetTransform.position = Position;

			m_oCharGravity.Speed = 0.0f;
		}

		/// <summary>
		/// Ignores null grabs, pool grabs and any that fail the facing or approach checks. A valid
		/// grab becomes CurrentGrab and gravity stops; in the live jump it starts the landing, and
		/// in prediction it ends the loop with the grab kept for the speed correction.
		/// </summary>
		void GrabCollisionFound (Grab oGrab)
		{
			if (oGrab != null && oGrab.GrabType != Grab.eGrabType.GRAB_POOL 	// Only for hang and angle
				&& IsValidRotationForGrab(oGrab.GrabFromLeft, oGrab.GrabFromRight)
				&& IsValidMoveForGrab(oGrab)
				) {
				CurrentGrab 				= oGrab;
				m_oCharGravity.Speed 		= 0f; // Stop gravity

				// Check that is the tramsition has to start at right time
				if (!m_bInJumpPrediction)
					GoToGrabLanding ();
				else
					m_bGrabFoundInPrediction 	= true;
			}
		}
		#endregion
	}
}
