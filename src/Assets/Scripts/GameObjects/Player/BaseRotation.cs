/*
 * Turns the movement root between four fixed yaw headings or toward a custom target by placing a
 * pivot object next to the root, briefly parenting the root under it and rotating the pivot. A
 * request sets start and target rotations and a duration, and BaseMovement then advances the turn
 * by calling Rotate with each step's delta. A request made during a turn is kept in a single slot,
 * where the latest request wins, and is replayed when the turn completes. A time of 0 snaps
 * instantly through ForceRotationTo, and the default time depends on whether the character is
 * floating.
 */
using UnityEngine;

public class BaseRotation : BaseMovementComponent 
{

	// ------------------------------------------------
	// Events 
	// ------------------------------------------------
	public delegate void RotationEvent();
	public event RotationEvent OnStartRotating;
	public event RotationEvent OnRotationFinished;
	public event RotationEvent OnRotated;

	// ------------------------------------------------
	// RotationState
	// ------------------------------------------------
	public enum eRotationState
	{
		NONE,
		CAMERA,
		BACK,
		RIGHT,
		LEFT,
		CUSTOM,
	}

	// ------------------------------------------------
	// Inspector fields
	// ------------------------------------------------
	[SerializeField] private GameObject m_oRotationCenter			= null;

	/// <summary>
	/// Default duration of a turn on land; m_f90WaterRotationTime replaces it while floating.
	/// </summary>
	[SerializeField] private float m_f90RotationTime 				= 0.1f;
	[SerializeField] private float m_f90WaterRotationTime 			= 0.2f;

	[SerializeField] private bool m_bDebug							= false;

	// ------------------------------------------------
	// Rotation state
	// ------------------------------------------------
	private eRotationState m_eRotationState 						= eRotationState.CAMERA;
	private eRotationState m_eNextRotationState 					= eRotationState.CAMERA;

	/// <summary>
	/// Single queued request replayed when the current turn ends; NONE means nothing is queued.
	/// </summary>
	private eRotationState m_eLaterRotateToState 					= eRotationState.NONE;

	// ------------------------------------------------
	// Rotations
	// ------------------------------------------------
	private Vector3 m_v3RotationToCamera 							= new Vector3(0.0f, 180.0f, 0.0f);
	private Vector3 m_v3RotationToBack 								= new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 m_v3RotationToRight 							= new Vector3(0.0f, 90.0f, 0.0f);
	private Vector3 m_v3RotationToLeft 								= new Vector3(0.0f, 270.0f, 0.0f);

	// ------------------------------------------------
	// Rotation fields
	// ------------------------------------------------
	private Vector3 m_vCurrentRotation;
	private Vector3 m_vInitialRotation;
	private Vector3 m_vTargetRotation;
	/// <summary>
	/// The pivot's original local position, added to the root position each time the pivot is
	/// placed, so the root turns around that offset point.
	/// </summary>
	private Vector3 m_vBaseRotationDistance;

	private Quaternion m_qTargetRotation;
	private Quaternion m_qStartRotation;

	private bool m_bRotating;
	private float m_fTargetRotationTime;
	private float m_fRotationTimeElapsed;

	private GameObject m_oCustomTarget;

	protected override void Awake()
	{
		base.Awake();

		// Read before reparenting, while the position is still relative to the original parent.
		m_vBaseRotationDistance = m_oRotationCenter.transform.localPosition;
		GameObject goRotationContainer = GameObject.Find("RotationCenterContainer");
		if (goRotationContainer == null)
		{
			goRotationContainer = new GameObject("RotationCenterContainer");
			goRotationContainer.transform.position = Vector3.zero;
		}
		m_oRotationCenter.transform.parent = goRotationContainer.transform;
		// Uses Movement, so base.Awake must run first.
		ResetRotation();
	}

	public void Rotate(float fDeltaTime)
	{
		if (m_bRotating)
		{
			m_fRotationTimeElapsed += fDeltaTime;
			// Example: with a 0.1 s target and 0.05 s elapsed the phase is 0.5, and the pivot is
			// set halfway between the start and target quaternions.
			float fInterpolationPhase = Mathf.Min(m_fRotationTimeElapsed / m_fTargetRotationTime, 1);

			m_vCurrentRotation = Vector3.Lerp(m_vInitialRotation, m_vTargetRotation, fInterpolationPhase);

			// set new position
			m_oRotationCenter.transform.position = Movement.RootObj.transform.position + m_vBaseRotationDistance;

			// Disconnect object
			Transform oTempParentTransform = Movement.RootObj.transform.parent;
			// Parenting keeps the root's world pose, so rotating the pivot then swings the root
			// around the pivot point.
			Movement.RootObj.transform.parent = m_oRotationCenter.transform;

			// Reset local rotation and scale
			Movement.RootObj.transform.localRotation = Quaternion.identity;
			// Identity local rotation and unit scale make the root take exactly the pivot's world
			// rotation.
			Movement.RootObj.transform.localScale = Vector3.one;

			// Rotate parent
			m_oRotationCenter.transform.rotation = Quaternion.Lerp(m_qStartRotation, m_qTargetRotation, fInterpolationPhase);

			// Reconnect object
			Movement.RootObj.transform.parent = oTempParentTransform;

			if (fInterpolationPhase >= 1)
			{
				// The new state is committed before the queued request runs, so that request
				// compares against the heading just reached.
				m_eRotationState = m_eNextRotationState;
				m_bRotating = false;

				// React to recalls
				if (m_eLaterRotateToState == eRotationState.LEFT)
				{
					RotateToLeft();
				} 
				else if (m_eLaterRotateToState == eRotationState.CAMERA)
				{
					RotateToCamera();
				} 
				else if (m_eLaterRotateToState == eRotationState.RIGHT)
				{
					RotateToRight();
				} 
				else if (m_eLaterRotateToState == eRotationState.BACK)
				{
					RotateToBack();
				}
				else if (m_eLaterRotateToState == eRotationState.CUSTOM)
				{
					// The queued custom turn is forced so it restarts even if the state is already
					// CUSTOM with the same target.
					RotateToCustomTarget(m_oCustomTarget, true);
				}

				// Rotation finished event
				// Check first > so we do not invoke the event twice (one time with RotateTo() and one time again)
				if (!m_bRotating && OnRotationFinished != null)
				{
					OnRotationFinished();
				}

				// Cleared after replay; a request queued by the replayed call itself would also be
				// dropped here.
				m_eLaterRotateToState = eRotationState.NONE;
			}

			// Raised on every advancing step, including the last one.
			if (OnRotated != null)
			{
				OnRotated();
			}
		}
	}

	/// <summary>
	/// Instant version of a step in Rotate; it does not touch m_qStartRotation, the rotating flag
	/// or the state.
	/// </summary>
	private void ForceRotationTo(Vector3 vTargetRotation)
	{
		m_vCurrentRotation = vTargetRotation;
		m_qTargetRotation = Quaternion.Euler(vTargetRotation);

		// set new position
		m_oRotationCenter.transform.position = Movement.RootObj.transform.position + m_vBaseRotationDistance;

		// Disconnect object
		Transform oTempParentTransform = Movement.RootObj.transform.parent;
		Movement.RootObj.transform.parent = m_oRotationCenter.transform;

		// Reset local rotation and scale
		Movement.RootObj.transform.localRotation = Quaternion.identity;
		Movement.RootObj.transform.localScale = Vector3.one;

		// Rotate parent
		m_oRotationCenter.transform.rotation = m_qTargetRotation;

		// Reconnect object
		Movement.RootObj.transform.parent = oTempParentTransform;

		if (OnRotated != null)
		{
			OnRotated();
		}
	}

	public void ResetRotation()
	{
		m_vCurrentRotation = m_v3RotationToCamera;
		m_qTargetRotation = Quaternion.Euler(m_vCurrentRotation);
		// Sets the root's world rotation directly without using the pivot, and clears any queued
		// request.
		Movement.RootObj.transform.rotation = m_qTargetRotation;
		m_eRotationState = eRotationState.CAMERA;
		m_eNextRotationState = eRotationState.CAMERA;
		m_eLaterRotateToState = eRotationState.NONE;
		m_bRotating = false;

		if (OnRotated != null)
		{
			OnRotated();
		}
	}

	public void RotateToCustomTarget(GameObject oCustomTarget, bool bForceNormalRotation = false, float fRotationTime = -1)
	{
		if (oCustomTarget == null)
		{
			Debug.LogError(this.gameObject.name + " - CustomTarget is null");
			return;
		}

		// The target is stored even when the request is only queued, so a later queued custom turn
		// uses the latest target.
		GameObject oPreviousCustomTarget = m_oCustomTarget;
		m_oCustomTarget = oCustomTarget;

		if (!bForceNormalRotation && m_bRotating)
		{
			m_eLaterRotateToState = eRotationState.CUSTOM;
		}
		else if (bForceNormalRotation || m_eRotationState != eRotationState.CUSTOM || oPreviousCustomTarget != m_oCustomTarget)
		{
			Vector3 v3TargetPos = m_oCustomTarget.transform.position;
			// The target is flattened to the pivot's height, so only yaw is turned.
			v3TargetPos.y = m_oRotationCenter.transform.position.y;

			float fAngle = VectorUtils.Angle(Movement.RootObj.transform.forward, Movement.RootObj.transform.up, (v3TargetPos - Movement.RootObj.transform.position).normalized);
			
			// The angle is added to the root's actual yaw, while the start rotation comes from the
			// tracked m_vCurrentRotation.
			Vector3 v3NewCurrentRotation = Movement.RootObj.transform.eulerAngles;
			v3NewCurrentRotation.y += fAngle;

			m_vInitialRotation = m_vCurrentRotation;
			m_vTargetRotation = v3NewCurrentRotation;
			m_eNextRotationState = eRotationState.CUSTOM;

			m_qStartRotation = Quaternion.Euler(m_vInitialRotation);
			m_qTargetRotation = Quaternion.Euler(m_vTargetRotation);

			// -1 uses the default time (water time when floating), any other non-zero value is
			// taken as given, and 0 commits the state and snaps at once without a start event.
			if (fRotationTime == -1)
			{
				m_fTargetRotationTime = Movement.Floating == null ?
					m_f90RotationTime :
					(Movement.Floating.IsFloating ? m_f90WaterRotationTime : m_f90RotationTime);

				m_bRotating = true;
			}
			else if (fRotationTime != 0)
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

			m_fRotationTimeElapsed = 0;

			if (m_bRotating && OnStartRotating != null)
			{
				OnStartRotating();
			}
		}
	}

	public void RotateToBack(bool bForceNormalRotation = false, float fRotationTime = -1)
	{
		// Without force, a request made during a turn is only queued; with force it restarts from
		// the current rotation at once.
		if (!bForceNormalRotation && m_bRotating)
		{
			m_eLaterRotateToState = eRotationState.BACK;
		}
		else if (bForceNormalRotation || m_eRotationState != eRotationState.BACK)
		{
			m_vInitialRotation = m_vCurrentRotation;
			m_vTargetRotation = m_v3RotationToBack;
			m_eNextRotationState = eRotationState.BACK;

			m_qStartRotation = Quaternion.Euler(m_vInitialRotation);
			m_qTargetRotation = Quaternion.Euler(m_vTargetRotation);

			if (fRotationTime == -1)
			{
				m_fTargetRotationTime = Movement.Floating == null ?
					m_f90RotationTime :
					(Movement.Floating.IsFloating ? m_f90WaterRotationTime : m_f90RotationTime);

				m_bRotating = true;
			}
			else if (fRotationTime != 0)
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

			m_fRotationTimeElapsed = 0;

			if (m_bRotating && OnStartRotating != null)
			{
				OnStartRotating();
			}
		}
	}

	public void RotateToCamera(bool bForceNormalRotation = false, float fRotationTime = -1)
	{
		if (!bForceNormalRotation && m_bRotating)
		{
			m_eLaterRotateToState = eRotationState.CAMERA;
		}
		else if (bForceNormalRotation ||  m_eRotationState != eRotationState.CAMERA)
		{
			m_vInitialRotation = m_vCurrentRotation;
			m_vTargetRotation = m_v3RotationToCamera;
			m_eNextRotationState = eRotationState.CAMERA;

			m_qStartRotation = Quaternion.Euler(m_vInitialRotation);
			m_qTargetRotation = Quaternion.Euler(m_vTargetRotation);

			if (fRotationTime == -1)
			{
				m_fTargetRotationTime = Movement.Floating == null ?
					m_f90RotationTime :
					(Movement.Floating.IsFloating ? m_f90WaterRotationTime : m_f90RotationTime);

				m_bRotating = true;
			}
			else if (fRotationTime != 0)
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

			m_fRotationTimeElapsed = 0;

			if (m_bRotating && OnStartRotating != null)
			{
				OnStartRotating();
			}
		}
	}
	
	public void RotateToLeft(bool bForceNormalRotation = false, float fRotationTime = -1)
	{
		if (!bForceNormalRotation && m_bRotating)
		{
			m_eLaterRotateToState = eRotationState.LEFT;
		}
		else if (bForceNormalRotation || m_eRotationState != eRotationState.LEFT)
		{
			m_vInitialRotation = m_vCurrentRotation;
			m_eNextRotationState = eRotationState.LEFT;

			m_bRotating = true;

			m_vTargetRotation = m_v3RotationToLeft;

			// While floating and not forced, the water time wins over any passed time, including
			// 0.
			if (!bForceNormalRotation && Movement.Floating != null && Movement.Floating.IsFloating)
			{
				m_fTargetRotationTime = m_f90WaterRotationTime;
			}
			else if (fRotationTime == -1)
			{
				m_fTargetRotationTime = m_f90RotationTime;
			}
			else if (fRotationTime != 0)
			{
				m_fTargetRotationTime = fRotationTime;
			}
			else
			{
				m_eRotationState = m_eNextRotationState;

				ForceRotationTo(m_vTargetRotation);
				m_bRotating = false;
			}

			// Check if the rotation is made from right to left
			// and set double rotation time
			if (m_eRotationState == eRotationState.RIGHT)
			{
				m_fTargetRotationTime *= 2;
			}

			m_qStartRotation = Quaternion.Euler(m_vInitialRotation);
			m_qTargetRotation = Quaternion.Euler(m_vTargetRotation);

			m_fRotationTimeElapsed = 0;

			if (m_bRotating && OnStartRotating != null)
			{
				OnStartRotating();
			}
		}
	}

	public void RotateToRight(bool bForceNormalRotation = false, float fRotationTime = -1)
	{
		if (!bForceNormalRotation && m_bRotating)
		{
			m_eLaterRotateToState = eRotationState.RIGHT;
		}
		else if (bForceNormalRotation || m_eRotationState != eRotationState.RIGHT)
		{
			m_vInitialRotation = m_vCurrentRotation;
			m_eNextRotationState = eRotationState.RIGHT;

			m_bRotating = true;

			m_vTargetRotation = m_v3RotationToRight;

			// Same timing rules as RotateToLeft, including the water time taking priority over a
			// passed time.
			if (!bForceNormalRotation && Movement.Floating != null && Movement.Floating.IsFloating)
			{
				m_fTargetRotationTime = m_f90WaterRotationTime;
			}
			else if (fRotationTime == -1)
			{
				m_fTargetRotationTime = m_f90RotationTime;
			}
			else if (fRotationTime != 0)
			{
				m_fTargetRotationTime = fRotationTime;
			}
			else
			{
				m_eRotationState = m_eNextRotationState;

				ForceRotationTo(m_vTargetRotation);
				m_bRotating = false;
			}

			m_qStartRotation = Quaternion.Euler(m_vInitialRotation);
			m_qTargetRotation = Quaternion.Euler(m_vTargetRotation);

			// Check if the rotation is made from left to right
			// and set double rotation time
			if (m_eRotationState == eRotationState.LEFT)
			{
				m_fTargetRotationTime *= 2;
			}

			m_fRotationTimeElapsed = 0;

			if (m_bRotating && OnStartRotating != null)
			{
				OnStartRotating();
			}
		}
	}

	/// <summary>
	/// Routes to the matching method without force; NONE does nothing, and CUSTOM logs an error if
	/// no target is given.
	/// </summary>
	public void RotateTo(eRotationState eRotationToReach, float fRotationTime = -1, GameObject oCustomTarget = null)
	{
		if (eRotationToReach == eRotationState.CAMERA)
		{
			RotateToCamera(false, fRotationTime);
		}
		else if (eRotationToReach == eRotationState.BACK)
		{
			RotateToBack(false, fRotationTime);
		}
		else if (eRotationToReach == eRotationState.LEFT)
		{
			RotateToLeft(false, fRotationTime);
		}
		else if (eRotationToReach == eRotationState.RIGHT)
		{
			RotateToRight(false, fRotationTime);
		}
		else if (eRotationToReach == eRotationState.CUSTOM)
		{
			RotateToCustomTarget(oCustomTarget, false, fRotationTime);
		}
	}

	// -------------------------------------------------
	// Properties
	// -------------------------------------------------
	public float Direction
	{
		get
		{
			// Passes the root's yaw to MathUtils.Remap with the right (90) and left (270) headings
			// and the range 1 to -1, then rounds to two decimals.
			return (float)System.Math.Round(MathUtils.Remap(Movement.RootObj.transform.rotation.eulerAngles.y, m_v3RotationToRight.y, m_v3RotationToLeft.y, 1, -1), 2);
		}
	}

	public eRotationState CurrentState
	{
		get 
		{
			return m_eRotationState; 
		}
	}

	public eRotationState NextState
	{
		get 
		{ 
			return m_eNextRotationState; 
		}
	}

	public Quaternion LastRotation
	{
		get
		{
			// Holds the target of the latest turn or snap, not the pivot's current rotation.
			return m_qTargetRotation;
		}
	}

	public bool IsRotating
	{
		get 
		{ 
			return m_bRotating; 
		}
	}

}
