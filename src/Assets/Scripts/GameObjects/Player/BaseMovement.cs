/*
 * Each frame this moves a character's root object, either by stepping a fixed set of optional
 * movement components in a set order or, while a cinematic runs, by following the cinematic's
 * path. Frames longer than the allowed step are split into several fixed sub-steps. The working
 * position lives in m_v3CurrentPosition and is exposed through CurrentPosition. It is copied to
 * the root transform only at the end of a step or by ForcePositionUpdate. Nothing runs until
 * Activate is called, and Reset and RestoreLastSpawnState teleport the root and clear every
 * assigned component's state.
 */
using UnityEngine;

public class BaseMovement : MonoBehaviour
{
	public delegate void BaseMovementEvent();
	/// <summary>
	/// Raised from ExecuteCinematic once the path phase reaches 1; the cinematic flag stays set
	/// afterwards until StopCinematic, Reset or the Cinematic setter clears it.
	/// </summary>
	public event BaseMovementEvent OnCinematicFinished;

	/// <summary>
	/// Largest delta handed to the components in one step; longer frames are split by
	/// InterpolateMovement.
	/// </summary>
	private const float mk_fMaxValidDeltaTime = 0.03333f;

	/// <summary>
	/// Must be assigned: Awake reads its position, and every step writes the working position back
	/// to its transform.
	/// </summary>
	[SerializeField] protected GameObject m_oRootObj			= null;

	// Components
	[SerializeField] private BaseMove m_oMove 					= null;
	[SerializeField] private BaseGravity m_oGravity 			= null;
	[SerializeField] private BaseFloating m_oFloating			= null;
	[SerializeField] private BaseClimb m_oClimbing				= null;
	[SerializeField] private BaseGrab m_oGrab					= null;
	[SerializeField] private BaseCollision m_oCollision 		= null;
	[SerializeField] private BaseJump m_oJump 					= null;
	[SerializeField] private Collider m_oCollider 				= null;
	[SerializeField] private BaseRotation m_oRotation 			= null;
	[SerializeField] private BaseHit m_oHit						= null;

	[SerializeField] private GameObject m_oLeftFoot				= null;
	[SerializeField] private GameObject m_oRightFoot			= null;

	[SerializeField] private SkinnedMeshRenderer m_oMeshRenderer= null;
	[SerializeField] private Renderer m_oRenderer				= null;
	/// <summary>
	/// When true, a frame is skipped entirely (cinematics included) if any assigned renderer
	/// reports it is not visible.
	/// </summary>
	[SerializeField] private bool m_bUpdateWhenIsVisible		= false;

	[SerializeField] private GPowerManager m_oPowerManager		= null;

	[SerializeField] private bool m_bDebug						= false;

	// Position
	private Vector3 m_v3CurrentPosition;
	/// <summary>
	/// Root position captured at the start of each UpdateMovement call, before any component runs.
	/// </summary>
	private Vector3 m_v3LastPosition;
	private Vector3 m_v3Speed;
	private Vector3 m_v3Acceleration;

	/// <summary>
	/// Stays false until Activate, so Update does nothing before that.
	/// </summary>
	private bool m_bIsActive;

	// Cinematic
	private bool m_bIsCinematic;
	private CinematicContainer m_oCurrentCinematic;
	private float m_fCinematicTimeElapsed;
	private bool m_bCinematicRotationStarted;
	/// <summary>
	/// Cinematic options from StartCinematic: only X follows the path, and grounding is checked at
	/// the feet midpoint rather than at the root.
	/// </summary>
	private bool m_bOnlyX;
	private bool m_bCheckOnSkinnedMesh;

	// Delta time
	protected float m_fDeltaTime;
	/// <summary>
	/// Frame time still left to consume while InterpolateMovement splits a long frame.
	/// </summary>
	private float m_fOriginalDeltaTime;

	private Vector3 m_v3InitPos;
	/// <summary>
	/// Zero vector until SpawnPointFired is first called.
	/// </summary>
	private Vector3 m_v3LastSpawnPos;

	private bool m_bHaveSkinnedRenderer;
	private bool m_bHaveBaseRenderer;

	protected virtual void Awake() 
	{
		if (m_oMove == null)
		{
			Debug.LogError(gameObject.name + " - Movement must have at least Move!");
		}

		// Captured once here, so Reset always returns the root to where it stood when the object
		// woke up.
		m_v3InitPos = m_oRootObj.transform.position;
		m_bHaveSkinnedRenderer = m_oMeshRenderer != null;
		m_bHaveBaseRenderer = m_oRenderer != null;
	}

	protected virtual void OnEnable()
	{
		if (m_oPowerManager != null)
		{
			m_oPowerManager.OnRotationChanged += RotationChanged;
		}
	}

	protected virtual void OnDisable()
	{
		if (m_oPowerManager != null)
		{
			m_oPowerManager.OnRotationChanged -= RotationChanged;
		}
	}

	private void Update()
	{
		if (m_bIsActive)
		{
			if (m_bUpdateWhenIsVisible)
			{
				if (
					(m_bHaveSkinnedRenderer && !m_oMeshRenderer.isVisible) ||
					(m_bHaveBaseRenderer && !m_oRenderer.isVisible))
				{
					// Either renderer being invisible is enough to skip; a renderer that is not
					// assigned is ignored.
					return;
				}
			}

			if (m_bIsCinematic)
			{
				ExecuteCinematic();
			}
			else 
			{
				m_fDeltaTime = Time.deltaTime;
				// Re-read from the transform every frame, so moves made to the root by other code
				// between frames are kept rather than overwritten.
				m_v3CurrentPosition = RootObj.transform.position;

				// if execution is too slow, interpolate to not skip values
				if (m_fDeltaTime < mk_fMaxValidDeltaTime)
				{
					UpdateMovement();
				}
				else 
				{
					InterpolateMovement();
				}
			}
		}
	}

	public virtual void Activate()
	{
		m_bIsActive = true;
		m_bIsCinematic = false;

		// Resyncs the working position so the first step does not write a stale value back to the
		// transform.
		m_v3CurrentPosition = RootObj.transform.position;
	}

	public virtual void Deactivate()
	{
		m_bIsActive = false;
	}

	public void Reset()
	{
		// The transform and the working position are set together so the next step does not
		// restore the old spot.
		CurrentPosition = m_oRootObj.transform.position = m_v3InitPos;
		ResetValues();
	}

	public void SpawnPointFired(Vector3 vSpawnPosition)
	{
		m_v3LastSpawnPos = vSpawnPosition;
	}

	public void RestoreLastSpawnState()
	{
		CurrentPosition = m_oRootObj.transform.position = m_v3LastSpawnPos;
		ResetValues();
	}

	/// <summary>
	/// Clears shared motion values and the cinematic flag, then resets each assigned component;
	/// subclasses extending this should call the base.
	/// </summary>
	protected virtual void ResetValues()
	{
		m_v3Speed = Vector3.zero;
		m_v3Acceleration = Vector3.zero;
		m_bIsCinematic = false;

		if (m_oFloating != null)
		{
			m_oFloating.ResetFloating();
		}

		if (m_oGrab != null)
		{
			m_oGrab.ResetGrabbing();
		}

		if (m_oMove != null)
		{
			m_oMove.ResetMove();
		}
		
		if (m_oClimbing != null)
		{
			m_oClimbing.ResetClimbing();
		}
		
		if (m_oJump != null)
		{
			m_oJump.ResetJump();
		}

		if (m_oGravity != null)
		{
			m_oGravity.ResetGravity();
		}

		if (m_oRotation != null)
		{
			m_oRotation.ResetRotation();
		}

		if (m_oHit != null)
		{
			m_oHit.ResetHit();
		}
	}

	public void StartCinematic(CinematicContainer oCinematic)
	{
		StartCinematic(oCinematic, false, false);
	}

	public void StartCinematic(CinematicContainer oCinematic, bool bOnlyX)
	{
		StartCinematic(oCinematic, bOnlyX, false);
	}

	public void StartCinematic(CinematicContainer oCinematic, bool bOnlyX,  bool bCheckOnSkinnedMesh)
	{
		// Ignored while the flag is set, including after a cinematic has finished but not been
		// stopped.
		if (!m_bIsCinematic)
		{
			m_oCurrentCinematic = oCinematic;
			m_fCinematicTimeElapsed = 0;
			m_bCinematicRotationStarted = false;
			m_bIsCinematic = true;
			m_bOnlyX = bOnlyX;
			m_bCheckOnSkinnedMesh = bCheckOnSkinnedMesh;
		}
	}

	public void StopCinematic()
	{
		// Only logs a warning when no cinematic is flagged, so calling it twice is harmless.
		if (m_bIsCinematic) 
		{	
			m_bIsCinematic = false;
			m_oCurrentCinematic = null;
		} 
		else
		{
			Debug.LogWarning("Try to stop twice a cinematic!");
		}
	}

	private void ExecuteCinematic()
	{
		// After the path completes the container is null, so frames return here until the
		// cinematic is stopped.
		if (m_oCurrentCinematic == null)
		{
			return;
		}

		m_fCinematicTimeElapsed += Time.deltaTime;
		// Phase is elapsed time over the path's duration, clamped to 1; for example 0.5 s into a 2
		// s path gives 0.25.
		float fAnimationPhase = Mathf.Min(1.0f, m_fCinematicTimeElapsed / m_oCurrentCinematic.PathExectutionTime);

		// Position
		Vector3 v3NewPosition = m_oCurrentCinematic.GetPosOnPath(fAnimationPhase);

		Vector3 v3NewRootObjPos = CurrentPosition;
		// Only X (and Y unless m_bOnlyX) come from the path; Z always keeps the current value.
		v3NewRootObjPos.x = v3NewPosition.x;

		if (!m_bOnlyX)
		{
			v3NewRootObjPos.y = v3NewPosition.y;
		}

		if (!m_bCheckOnSkinnedMesh)
		{
			CurrentPosition = Gravity.CorrectIfWillBeGrounded(v3NewRootObjPos);
		}
		else
		{
			// Grounding is tested at the midpoint between the feet with Z forced to 0, and the
			// returned vector is added to the path position as an offset.
			Vector3 v3NewPosDueFeet = Vector3.Lerp(m_oLeftFoot.transform.position, m_oRightFoot.transform.position, 0.5f);
			v3NewPosDueFeet.z = 0;

			CurrentPosition = v3NewRootObjPos;
			CurrentPosition += Gravity.CorrectIfWillBeGrounded(v3NewPosDueFeet, true);
		}
		
		// Update new position
		ForcePositionUpdate();

		// Rotation
		if (!m_bCinematicRotationStarted &&
			m_oCurrentCinematic.UseRotation &&
			m_fCinematicTimeElapsed >= m_oCurrentCinematic.RotationDelay)
		{
			// Starts once, on the first frame where elapsed time reaches the delay; later frames
			// only advance it through Rotate.
			Rotation.RotateTo(m_oCurrentCinematic.Rotation, m_oCurrentCinematic.RotationTime);
			m_bCinematicRotationStarted = true;
		}
		else if (m_bCinematicRotationStarted)
		{
			Rotation.Rotate(Time.deltaTime);
		}

		// Finish
		if (fAnimationPhase >= 1.0f)
		{
			if (OnCinematicFinished != null)
			{
				OnCinematicFinished();
			}

			// Clearing the container stops further path updates, but the flag stays true so the
			// components do not run again until StopCinematic.
			m_oCurrentCinematic = null;
		}
	}

	private void RotationChanged(float fNewRotation)
	{
		// Keeps the current X and Y angles and replaces only Z with the power manager's value;
		// this applies to this component's transform, not to the root.
		Quaternion qTarget = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, fNewRotation);
		transform.rotation = qTarget;
	}

	private void InterpolateMovement()
	{
		// only with high time deltas
		m_fOriginalDeltaTime = Time.deltaTime;
		// Example: a 0.08 s frame runs two steps of 0.03333 (0.08 then 0.04667 remain), then one
		// last step with the remaining 0.01334.
		m_fDeltaTime = mk_fMaxValidDeltaTime;

		while (m_fOriginalDeltaTime > mk_fMaxValidDeltaTime)
		{
			UpdateMovement();
			m_fOriginalDeltaTime -= mk_fMaxValidDeltaTime;
		}

		// Restore the correct value and continue the last interpolation
		m_fDeltaTime = m_fOriginalDeltaTime;
		// The remainder is never above the limit; a frame of exactly the limit skips the loop and
		// runs a single step here.
		UpdateMovement();
	}

	protected virtual void UpdateMovement()
	{
		m_v3LastPosition = m_oRootObj.transform.position;

		// Checked on each call so that, if a sub-step starts a cinematic, later sub-steps skip the
		// components and only write the position back.
		if (!m_bIsCinematic)
		{

			// final force vector
			if (m_oFloating != null)
			{
				m_oFloating.Float(m_fDeltaTime);
			}

			// final force vector
			if (m_oGravity != null)
			{
				m_oGravity.Gravitate(m_fDeltaTime);
			}

			// final force vector
			// make sure this is called after gravity
			if (m_oCollision != null)
			{
				m_oCollision.Collide(m_fDeltaTime);
			}

			// climb / grab
			if (m_oGrab != null)
			{
				m_oGrab.CheckGrab();
			}

			if (m_oClimbing != null)
			{
				m_oClimbing.Climb();
			}

			// rotate
			if (m_oRotation != null)
			{
				m_oRotation.Rotate(m_fDeltaTime);
			}

			// move
			if (m_oMove != null)
			{
				m_oMove.Move(m_fDeltaTime);
			}

			if (m_oHit != null)
			{
				m_oHit.Hit();
			}
			
		}

		// Copies the working position to the root after all components have run, so the transform
		// changes once per step.
		m_oRootObj.transform.position = m_v3CurrentPosition;
	}

	// -------------------------------------------------
	// Properties
	// -------------------------------------------------
	public Vector3 CurrentPosition
	{
		get 
		{ 
			return m_v3CurrentPosition; 
		}
		
		set 
		{ 
			// Setting this does not move the transform; the move happens at the end of
			// UpdateMovement or through ForcePositionUpdate.
			if (value != m_v3CurrentPosition)
			{
				m_v3CurrentPosition = value; 
			}
		}
	}

	public void ForcePositionUpdate()
	{
		m_oRootObj.transform.position = m_v3CurrentPosition;
	}

	public Vector3 LastPosition
	{
		get 
		{ 
			return m_v3LastPosition; 
		}
	}
	
	public Vector3 Speed
	{
		get 
		{ 
			return m_v3Speed; 
		}

		set 
		{ 
			m_v3Speed = value;
		}
	}
	
	public Vector3 Acceleration
	{
		get 
		{ 
			return m_v3Acceleration; 
		}

		set 
		{ 
			if (value != m_v3Acceleration)
			{
				m_v3Acceleration = value;
			}
		}
	}

	public BaseMove Move
	{ 
		get 
		{ 
			return m_oMove; 
		}
	}
	
	public BaseGrab Grab
	{ 
		get 
		{ 
			return m_oGrab; 
		}  
	}

	public BaseClimb Climbing
	{ 
		get 
		{ 
			return m_oClimbing; 
		}  
	}

	public BaseGravity Gravity
	{
		get 
		{ 
			return m_oGravity; 
		}
	}

	public BaseFloating Floating
	{
		get
		{
			return m_oFloating;
		}
	}

	public BaseCollision Collision
	{
		get 
		{ 
			return m_oCollision; 
		}
	}

	public BaseJump Jump
	{
		get 
		{ 
			return m_oJump; 
		}
	}

	public GameObject RootObj
	{
		get 
		{ 
			return m_oRootObj; 
		}
	}

	public Collider Collider
	{
		get 
		{ 
			return m_oCollider; 
		}   
	}

	public BaseRotation Rotation
	{
		get
		{
			return m_oRotation;
		}
	}

	public BaseHit Hit
	{
		get
		{
			return m_oHit;
		}
	}

	public Vector3 AveragePosBetweenFeet
	{
		get 
		{
			// Midpoint of the two feet; if either foot is unassigned it falls back to the
			// collider's transform position.
			return (m_oLeftFoot != null && m_oRightFoot != null) ? Vector3.Lerp(m_oLeftFoot.transform.position, m_oRightFoot.transform.position, 0.5f) : Collider.transform.position;
		}
	}

	public bool Cinematic
	{
		get 
		{ 
			return m_bIsCinematic; 
		}
		
		set 
		{ 
			// Sets only the flag, skipping the path and option setup that StartCinematic does.
			m_bIsCinematic = value;
		}
	}

	public bool CheckOnSkinnedMesh
	{
		get
		{
			return m_bCheckOnSkinnedMesh;
		}
	}


}
