/*
 * Runs the walking state of a character. Move and jump commands from the controller's events steer
 * a one-axis mover toward PointToReach and turn the character to face it. Animator triggers send
 * it on to idle, jump, bounce, fall-drop, swim or a ladder entry. Each interpolated step updates
 * gravity or floating first, then the mover, then writes x and y into the target transform and
 * checks forward collisions, drops and water. Without UsingVS a ladder is picked from the point to
 * reach; with UsingVS, layer triggers track the ladders and top areas around the character and the
 * stick direction decides entry. ExitBegin removes the callbacks added in SetupStateInternal and
 * then clears every trigger.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class CharStateWalk : CharStateWaterInteraction
	{
		private const string	mk_sState				= "CharWalk";
		private const string	mk_sGoToIdle			= "IdleFromWalk";
		private const string	mk_sGoToBounce			= "Bounce";
		private const string	mk_sGoToJump			= "JumpFromWalk";
		private const string	mk_sEnterLadderFromUp_Left = "StairsIn_Up_FromLateral_Left";
		private const string	mk_sEnterLadderFromUp_Right = "StairsIn_Up_FromLateral_Right";
		private const string	mk_sEnterLadderFromDown	= "StairsIn_Down";
		private const string	mk_sGoToFallDrop		= "FallDropFromWalk";
		private const string	mk_sGoToSwimIdle		= "SwimIdleFromWalk";
		private const string	mk_sLadderIdleDirection	= "StairsIdleDirection";

		[Header("Tuning")]
		[SerializeField]
		protected float			m_fMinDistanceForMove		= 0.5f;
		[Header("Components")]
		[SerializeField]
		private CharMoveOnAxe	m_oCharMove;
		[SerializeField]
		private CharRotation	m_oCharRotation;
		[SerializeField]
		private float			m_fRotationTime				= 0.5f;
		[SerializeField]
		protected CharGravity	m_oCharGravity;
		[SerializeField]
		private float			m_fMinYDistanceForGoToDropFall = 1.0f;
		[SerializeField]
		private float			m_fMinYDistanceForAllowAirJump = 0.5f;
		[SerializeField]
		private float			m_fDecelerationWhenFalling;
		[SerializeField]
		private float			m_fImpactSpeedRatio			= 0.01f;

		[Header("Collision")]
		[SerializeField]
		private CharCollision	m_oCharCollision;
		[SerializeField]
		private Collider		m_oCharCollider;
		[SerializeField]
		private float			m_fBounceBackDistance;

		[SerializeField]
		private bool			m_bEnableBounce;

		[Header("Ladders")]
		[SerializeField]
		private LaddersManager	m_oLaddersManager;
		[Header("Ladders Virtual Stick")]
		[SerializeField]
		private TriggeredByLayer m_oLedderTrigger;
		[SerializeField]
		private LayerMask		m_lmLadderLayer;
		/// <summary>
		/// Stick y needed to start a bottom ladder entry while inside a ladder trigger.
		/// </summary>
		[SerializeField]
		private float			m_fMinYStickValueToEnterLadderBottom = 0.6f;
		/// <summary>
		/// Ladder whose trigger volume the character is inside; the ladder trigger callbacks set
		/// and clear it.
		/// </summary>
		private Ladder			m_oWalkingLadder;
		private LadderTopArea	m_oTopArea = null;
		/// <summary>
		/// Written by every GetPointToReach call; true when the ladder point to reach is its top,
		/// which selects top entry over bottom entry.
		/// </summary>
		private bool			m_bPointToReachOnTop;
		/// <summary>
		/// While set, InternalGoToPoint and EnterInLadder return at once, until
		/// CheckLadderEnterAfterRotation clears it.
		/// </summary>
		private bool			m_bWaitingRotationForLadderEnter;
		/// <summary>
		/// True while inside a ladder or a top area; InternalUpdateState only runs the stick ladder
		/// check then.
		/// </summary>
		private bool			m_bWalkingInLadder;
		/// <summary>
		/// Once set, stick move commands are ignored and CheckVSLadderEnter returns early;
		/// JumpCommand clears it under UsingVS.
		/// </summary>
		private bool			m_bReachingLadderVS = false;
		/// <summary>
		/// Selects the floating component over gravity for vertical movement and position.
		/// </summary>
		private bool			m_bFloating = false;
		
		/// <summary>
		/// The ladder trigger callbacks are added here, not in SetupStateInternal, and ExitBegin
		/// does not remove them, so ladder tracking goes on while another state is active.
		/// </summary>
		protected override void SetupStateType()
		{
			base.SetupStateType();
			m_sState = mk_sState;
			m_oLedderTrigger.SetLayer(m_lmLadderLayer);
			InitLadderStuff();
		}

		protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent,
												   ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
		{
			base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);
			// Assign functions as callback
			OnMoveEvent += MoveCommand;
			OnJumpEvent += JumpCommand;
			// Initialize some info
			m_oCharMove.Speed		= Speed.x;
			m_oCharMove.Acceleration= Acceleration.x;
			m_oCharMove.Position	= Position.x;
			// Register events
			m_oCharMove.OnFinishMoving				+= MovingFinished;
			m_oCharCollision.OnCollisionForward		+= CollidedForward;
			m_oCharGravity.OnStartGrounded			+= Grounded;
			// Go to the new point to reach
			m_bWaitingRotationForLadderEnter		= false;
			m_bReachingLadderVS						= false;
			m_bFloating								= false;

			// Without UsingVS, PointToReach is redirected to a ladder point before moving. With
			// UsingVS, the stick check runs after the move so it can stop the mover and wait for
			// rotation.
			if(!UsingVS)
			{
				CheckGoToLadder();
			}
			InternalGoToPoint();

			if(UsingVS)
			{
				CheckVSLadderEnter();
			}
		}
		
		protected virtual void MoveCommand(Vector3 vPosition)
		{
			// Once a state change is requested, further commands are ignored.
			if(m_bTriggerChangeRequested)
			{
				return;
			}
			if(UsingVS && m_bReachingLadderVS)
			{	// Not allow stick command with the VS
				return;
			}
			if(!UsingVS)
			{
				CheckGoToLadder();
			}
			// E.g. Position.x 2.0 and PointToReach.x 2.3 differ by 0.3 ≤ 0.5, so the mover stops
			// and the state goes idle.
			if(Mathf.Abs(Position.x - PointToReach.x) > m_fMinDistanceForMove)
			{
				InternalGoToPoint();
			}
			else
			{
				m_oCharMove.Stop();
				SetTrigger(mk_sGoToIdle);
			}
		}
		
		protected virtual void JumpCommand(FSMCharController.JumpDirection eDirection)
		{
			if(m_bTriggerChangeRequested)
			{
				return;
			}
			// Under UsingVS a jump cancels any ladder approach, so the jump branch below always
			// runs.
			if(!UsingVS)
			{
				CheckGoToLadder();
			}
			else
			{
				TargetLadder = null;
				m_bReachingLadderVS = false;
			}
			if(TargetLadder == null)
			{
				// A DEFAULT jump leans toward the point to reach; an equal x gives LEFT.
				if(eDirection == FSMCharController.JumpDirection.DEFAULT)
				{
					if(Position.x < PointToReach.x)
					{
						JumpDirection = FSMCharController.JumpDirection.RIGHT;
					}
					else
					{
						JumpDirection = FSMCharController.JumpDirection.LEFT;
					}
				}
				// E.g. last grounded 4.0 and now 3.7 is a 0.3 drop ≤ 0.5, so an airborne jump is
				// still allowed out of water.
				if (m_oCharGravity.Grounded ||
				    ((LastGroundedHeight - Position.y <= m_fMinYDistanceForAllowAirJump) && !m_bIsInWater))
				{
					m_oAnimator.SetTrigger(mk_sGoToJump);
				}
			}
			else
			{
				// With a ladder targeted, a jump becomes a move toward the ladder's point.
				InternalGoToPoint();
			}
		}
		
		protected override void WaterEnter()
		{
			// Only hands the water to the floating component; the switch to floating happens in
			// InterpolatedUpdate once WouldStartFloating is true.
			m_oCharFloating.EnterInWater(Water.transform);
		}

		protected override void WaterExit()
		{
			m_oCharFloating.ExitFromWater();
		}

		public override void UpdateTransitionIn()
		{
			// Shares the update with UpdateState so the character keeps moving and checking during
			// the transition in.
			InternalUpdateState();
		}
		
		public override void UpdateState()
		{
			InternalUpdateState();
		}

		public override void ExitBegin()
		{
			base.ExitBegin();
			// Unregister events
			m_oCharMove.OnFinishMoving				-= MovingFinished;
			m_oCharCollision.OnCollisionForward		-= CollidedForward;
			m_oCharGravity.OnStartGrounded			-= Grounded;
			m_oCharRotation.ResetCallBack();
			// Clears every trigger this state can set, so none stays pending in the animator after
			// exit.
			Reset();
		}

		public override void Reset()
		{
			m_oAnimator.ResetTrigger(mk_sGoToIdle);
			m_oAnimator.ResetTrigger(mk_sGoToBounce);
			m_oAnimator.ResetTrigger(mk_sGoToJump);
			m_oAnimator.ResetTrigger(mk_sEnterLadderFromUp_Left);
			m_oAnimator.ResetTrigger(mk_sEnterLadderFromUp_Right);
			m_oAnimator.ResetTrigger(mk_sEnterLadderFromDown);
			m_oAnimator.ResetTrigger(mk_sGoToFallDrop);
			m_oAnimator.ResetTrigger(mk_sGoToSwimIdle);
		}

		/// <summary>
		/// While ladder interaction is enabled, the ladder is looked up again on each call and may
		/// become null; when disabled, the existing TargetLadder is kept. A found ladder replaces
		/// PointToReach's x and z with its approach point while keeping the requested y.
		/// </summary>
		private void CheckGoToLadder()
		{
			if(LadderInteractionEnabled)
			{
				TargetLadder		= m_oLaddersManager.GetLadderOnPoint(PointToReach);
			}
			if(TargetLadder != null)
			{
				Vector3 vPoint		= TargetLadder.GetPointToReach(Position, out m_bPointToReachOnTop);
				// Ignore height info
				vPoint.y			= PointToReach.y;
				PointToReach		= vPoint;
			}
		}
		
		/// <summary>
		/// Reached from MovingFinished with a ladder targeted. If the approach point is still
		/// farther than the minimum distance it walks again, and MovingFinished comes back here. A
		/// top point enters from above, after any rotation ends; otherwise the character snaps to
		/// the nearest step with z zeroed and enters from below.
		/// </summary>
		private void EnterInLadder()
		{
			// Wait for the character to rotate before using the ladder
			if(m_bWaitingRotationForLadderEnter)
			{
				return;
			}
			// Get point to step on the ladder
			Vector3 vPointToReach	= TargetLadder.GetPointToReach(Position, out m_bPointToReachOnTop);
			vPointToReach.y			= PointToReach.y;
			PointToReach			= vPointToReach;
			// Check if we have to move first
			if(Mathf.Abs(Position.x - PointToReach.x) > m_fMinDistanceForMove)
			{
				InternalGoToPoint();
			}
			else
			{
				if(m_bPointToReachOnTop)
				{
					if(!m_oCharRotation.IsRotating)
					{
						EnterOnLadderTop();
					}
					else
					{
						m_bWaitingRotationForLadderEnter	= true;
						m_oCharRotation.OnRotationFinished += CheckLadderEnterAfterRotation;
					}
				}
				else
				{
					Vector3 vNextStepPoint				= TargetLadder.GetNearestStepSnapPoint(PointToReach);
					vNextStepPoint.z					= 0.0f;
					AnimationPointToReach				= vNextStepPoint;
					SetTrigger(mk_sEnterLadderFromDown);
				}
			}
		}
		
		/// <summary>
		/// The target is the highest step lowered by the collider height, e.g. a step at y 10 with
		/// a 1.8 tall collider gives 8.2. Facing RIGHT sets the idle direction to 1 and uses the
		/// Left trigger; any other facing uses 0 and the Right trigger.
		/// </summary>
		private void EnterOnLadderTop()
		{
			if(TargetLadder == null)
			{
				return;
			}
			// Lets get the highest point top were we can stay
			Vector3 vNextStepPoint				= TargetLadder.GetHighestStep();
			vNextStepPoint.y				   -= m_oCharCollider.bounds.size.y;
			vNextStepPoint.z					= 0.0f;
			AnimationPointToReach				= vNextStepPoint;
			if(m_oCharRotation.CurrentState == CharRotation.eRotationState.RIGHT)
			{
				m_oAnimator.SetFloat(mk_sLadderIdleDirection, 1.0f);
				SetTrigger(mk_sEnterLadderFromUp_Left);
			}
			else
			{
				m_oAnimator.SetFloat(mk_sLadderIdleDirection, 0.0f);
				SetTrigger(mk_sEnterLadderFromUp_Right);
			}
		}
		
		/// <summary>
		/// One-shot handler that removes itself first. It enters only if no state change is pending
		/// and either UsingVS is off or the stick approach was not cancelled by a jump; the wait
		/// flag is cleared in every case.
		/// </summary>
		private void CheckLadderEnterAfterRotation()
		{
			m_oCharRotation.OnRotationFinished					-= CheckLadderEnterAfterRotation;
			if(!m_bTriggerChangeRequested)
			{
				if(!UsingVS || m_bReachingLadderVS)
				{
					EnterOnLadderTop();
				}
			}
			m_bWaitingRotationForLadderEnter					= false;
		}
		
		private void InitLadderStuff()
		{
			m_oLedderTrigger.OnTriggerLayerEnter 				+= TriggerLadderEnter;
			m_oLedderTrigger.OnTriggerLayerExit					+= TriggerLadderExit;
		}
		
		/// <summary>
		/// An object with a Ladder sets the walking ladder. Otherwise m_oTopArea takes that
		/// object's LadderTopArea, which is null when it has none.
		/// </summary>
		private void TriggerLadderEnter(GameObject obj)
		{
			Ladder oLadder										= obj.GetComponent<Ladder>();
			if(oLadder != null)
			{
				m_oWalkingLadder								= oLadder;
				m_bWalkingInLadder								= true;
			}
			else
			{
				m_oTopArea										= obj.GetComponent<LadderTopArea>();
				if(m_oTopArea != null)
				{
					m_bWalkingInLadder							= true;
				}
			}
		}

		/// <summary>
		/// Each reference is cleared only when the exiting object owns it; the flag is then
		/// recomputed from both, so leaving one volume while inside the other keeps it true.
		/// </summary>
		private void TriggerLadderExit(GameObject obj)
		{
			if(obj.GetComponent<Ladder>() == m_oWalkingLadder)
			{
				m_oWalkingLadder								= null;
			}
			if(m_oTopArea == obj.GetComponent<LadderTopArea>())
			{
				m_oTopArea										= null;
			}
			m_bWalkingInLadder									= (m_oTopArea != null) || (m_oWalkingLadder != null);
		}

		/// <summary>
		/// A bottom entry needs the walking ladder and a stick y at or above the threshold, and it
		/// walks to the ladder's point. A top entry needs the character to be nearer the ladder
		/// centre than the approach point is, with the stick pointing toward the centre. E.g.
		/// centre x 5, approach x 6.5 (1.5 away), character x 6.0 (1.0 away), stick x -0.7 gives
		/// entry.
		/// </summary>
		private void CheckVSLadderEnter()
		{
			// Already change
			if(m_bReachingLadderVS)
			{
				return;
			}

			// Enter in the ladder from the bottom
			if(m_oWalkingLadder != null)
			{
				if(VSDirection.y >= m_fMinYStickValueToEnterLadderBottom)
				{
					m_bReachingLadderVS				= true;
					TargetLadder					= m_oWalkingLadder;
					Vector3 vPoint					= TargetLadder.GetPointToReach(Position, out m_bPointToReachOnTop);
					// Ignore height info
					vPoint.y						= PointToReach.y;
					PointToReach					= vPoint;
					InternalGoToPoint();
					return;
				}
			}

			// Enter into the top of the ladder
			if(m_oTopArea != null)
			{
				Vector3	vReferenceLadderPoint		= m_oTopArea.ReferenceLadder.GetPointToReach(Position, out m_bPointToReachOnTop);
				float	fLadderCenterPointDistance	= Mathf.Abs(m_oTopArea.ReferenceLadder.transform.position.x - vReferenceLadderPoint.x);
				float	fLadderCenterDistance		= Mathf.Abs(Position.x - m_oTopArea.ReferenceLadder.transform.position.x);
				// Check if we are closer to the ladder than to his reference point
				if(fLadderCenterPointDistance > fLadderCenterDistance)
				{
					// Check if our speed is on the way
					if ((Position.x >  m_oTopArea.ReferenceLadder.transform.position.x && VSDirection.x  < 0.0f) ||
					    (Position.x <  m_oTopArea.ReferenceLadder.transform.position.x && VSDirection.x  > 0.0f))
					{
						m_bReachingLadderVS				= true;
						TargetLadder					= m_oTopArea.ReferenceLadder; // Not use points, just need to enter at the top of the ladder
						if(!m_oCharRotation.IsRotating)
						{
							EnterOnLadderTop();
						}
						else
						{
							// Halt at once so the character does not walk off the top while
							// waiting for the turn.
							m_oCharMove.StopNow();
							m_bWaitingRotationForLadderEnter		= true;
							m_oCharRotation.OnRotationFinished 	   += CheckLadderEnterAfterRotation;
						}
					}
				}
			}
		}

		override protected void InterpolatedUpdate(float fDeltaTime)
		{
			if(!m_bFloating)
			{
				// The vertical step runs before the mover, so UpdateCharPosition reads both
				// updated values.
				m_oCharGravity.Center		= m_oTargetTransform.position;
				m_oCharGravity.UpdateComponent(fDeltaTime);
			}
			else
			{
				m_oCharFloating.UpdateComponent(fDeltaTime);
			}
			m_oCharMove.UpdateComponent(fDeltaTime);
			UpdateCharPosition();
			// Check Forward Collision
			m_oCharCollision.CheckCollisionForward(Position, m_oTargetTransform.up, m_oCharMove.Speed, false);
			// Check floating
			if(m_bIsInWater)
			{
				m_oCharFloating.Position				= Position.y;
				if(m_oCharFloating.WouldStartFloating())
				{
					m_oCharFloating.Speed				= m_oCharGravity.Speed * m_fImpactSpeedRatio;
					// From here gravity no longer updates and y comes from the floating component.
					m_bFloating							= true;
					if(!m_bTriggerChangeRequested)
					{
						// The sound is skipped if a state change was already requested this frame,
						// but the swim trigger is still set.
						PlayEnterInWaterSound();
					}
					SetTrigger(mk_sGoToSwimIdle);
				}
			}
		}

		private void InternalUpdateState()
		{
			if(UsingVS)
			{
				// Under UsingVS, a stick fully released on both axes sends the state idle and
				// skips this frame's update.
				if(VSDirection.x == 0.0f)
				{
					if(VSDirection.y == 0.0f && !m_bTriggerChangeRequested)
					{
						SetTrigger(mk_sGoToIdle);
						return;
					}
				}
			}
			// Resync the mover from the transform so changes to the transform made elsewhere are
			// not overwritten.
			m_oCharMove.Position		= m_oTargetTransform.position.x;
			m_oCharRotation.UpdateComponent(Time.deltaTime);
			UpdateInterpolation(mk_fMaxDT);
			if(UsingVS && m_bWalkingInLadder)
			{
				CheckVSLadderEnter();
			}
		}

		private void UpdateCharPosition()
		{
			Vector3 vCurrentPosition	= m_oTargetTransform.position;
			vCurrentPosition.x			= m_oCharMove.Position;
			// z stays as the transform has it; only x and y come from the components.
			vCurrentPosition.y			= m_bFloating ? m_oCharFloating.Position : m_oCharGravity.Position;
			Position 					= vCurrentPosition;
			m_oTargetTransform.position	= Position;
			// Check the last grounded height
			if(m_oCharGravity.Grounded || m_bIsInWater)
			{
				LastGroundedHeight		= Position.y;
			}
			else
			{
				CheckDropFall();
			}
		}
		
		private void CheckDropFall()
		{
			// Only a drop larger than the threshold counts; rising above LastGroundedHeight gives
			// a negative value and never triggers.
			if(LastGroundedHeight - Position.y > m_fMinYDistanceForGoToDropFall)
			{
				m_oCharMove.Deceleration	= m_fDecelerationWhenFalling;
				m_oCharMove.Stop();
				SetTrigger(mk_sGoToFallDrop);
			}
		}

		/// <summary>
		/// Does nothing while a ladder rotation wait is pending. Otherwise it moves toward
		/// PointToReach.x and turns to face it; an equal x turns LEFT.
		/// </summary>
		protected void InternalGoToPoint()
		{
			if(m_bWaitingRotationForLadderEnter)
			{
				return;
			}
			m_oCharMove.MoveToPoint(PointToReach.x);
			if(PointToReach.x > Position.x)
			{
				m_oCharRotation.RotateTo(CharRotation.eRotationState.RIGHT, m_fRotationTime, false, null);
			}
			else
			{
				m_oCharRotation.RotateTo(CharRotation.eRotationState.LEFT, m_fRotationTime, false, null);
			}
		}

		/// <summary>
		/// Snaps x to the collision's corrected value with y from gravity, not floating. The bounce
		/// target lies against the travel direction, e.g. speed 3, corrected x 7, distance 0.4
		/// gives 6.6; a speed of zero or less adds the distance. StopNow comes last because the
		/// speed sign is read first.
		/// </summary>
		virtual protected void InternalForwardCollision(float fCorrectX)
		{
			Vector3 vCurrentPosition	= m_oTargetTransform.position;
			m_oCharMove.Position		= fCorrectX;
			vCurrentPosition.x			= m_oCharMove.Position;
			vCurrentPosition.y			= m_oCharGravity.Position;
			Position 					= vCurrentPosition;
			m_oTargetTransform.position	= Position;
			vCurrentPosition.x			= m_oCharMove.Position + (m_oCharMove.Speed > 0.0f ? -m_fBounceBackDistance : m_fBounceBackDistance);
			AnimationPointToReach		= vCurrentPosition;
			m_oCharMove.StopNow();
		}

		/// <summary>
		/// Empty hook for subclasses, called on every landing.
		/// </summary>
		virtual protected void PlayGroundedSound()
		{
			return;
		}

		/// <summary>
		/// Empty hook for subclasses, called when floating starts unless a state change is already
		/// pending.
		/// </summary>
		virtual protected void PlayEnterInWaterSound()
		{
			return;
		}

		private void Grounded()
		{
			PlayGroundedSound();

			// Landing goes idle only if the mover has fully stopped; a moving character keeps
			// walking.
			if(m_oCharMove.Speed == 0.0f)
			{
				if(m_bIsInWater)
				{
					// Syncs the floating height before idling, so floating resumes from the
					// current height.
					m_oCharFloating.Position = Position.y;
				}
				SetTrigger(mk_sGoToIdle);
			}
		}

		virtual protected void MovingFinished()
		{
			// Arriving while a ladder is targeted goes on into the ladder entry instead of idling.
			if(TargetLadder != null)
			{
				EnterInLadder();
			}
			else
			{
				if(m_bIsInWater)
				{
					m_oCharFloating.Position = Position.y;
				}
				SetTrigger(mk_sGoToIdle);
			}
		}

		private void CollidedForward(float fCorrectX)
		{
			InternalForwardCollision(fCorrectX);
			// An airborne collision only corrects the position; the bounce or idle trigger is set
			// only on the ground.
			if(m_oCharGravity.Grounded)
			{
				if(m_bEnableBounce)
				{
					SetTrigger(mk_sGoToBounce);
				}
				else
				{
					SetTrigger(mk_sGoToIdle);
				}
			}
		}
	}
}
