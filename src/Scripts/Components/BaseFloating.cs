/*
 * Tracks whether the character is inside a GFWater or GFWaterSimply object and makes it bob on the
 * surface. Awake adds a trigger component to the movement collider. Its enter, exit and optional
 * per-frame callbacks record the water object. Entering damps vertical speed and raises
 * OnWaterEnter. Leaving clears the water flags and raises OnWaterExit. Float runs each step: it
 * pulls vertical speed toward a target that blends gravity and buoyancy by how deep the collider
 * sits, and raises the start and finish floating events.
 */
using UnityEngine;

/// <summary>
/// This class manages speed and position when the character is floating in a GFWater.
/// It holds check for water detection, and events for GUI.
/// </summary>
public class BaseFloating : BaseMovementComponent
{
	[SerializeField]
	protected LayerMask m_lmFloatableLayer;
	/// <summary>
	/// Fixed for the component's life: Awake creates only the trigger component for this mode, and
	/// OnEnable and OnDisable wire only that same one. Only the continuous mode feeds
	/// TriggerFloatingUpdate.
	/// </summary>
	[SerializeField]
	private bool	    m_bContinuousFloatingCheck; // Is continuous floating check. Else only one check at entering
	[SerializeField]
	private float 		m_fMaxWaterUpSpeed = 5f;  // Max speed reached when floating
	[SerializeField]
	private float 		m_fFloatDensity = 9.8f;   // Speed change on floating
	[SerializeField]
	private float		m_fImpactSpeedRatio = 0.5f; // Attenuation of the speed y when you hit the water

	private TriggeredByLayer			m_oTriggeredByLayer;
	private TriggeredByLayerNoStay		m_oTriggeredByLayerNoStay;
	protected GameObject                m_oFloatableObj; // Floatable water object
	private GFWater						m_oWater;
	private GFWaterSimply				m_oWaterSimply;
	/// <summary>
	/// Read once in Awake. Float treats the collider bottom as the center height minus this value.
	/// </summary>
	private float 						m_fColliderYExtends; // Half height of the collider
	private bool						m_bFloating;
	private bool						m_bIsInWater;
	private bool						m_bForbidFloat;

	public delegate void FloatingEvent();
	public event FloatingEvent OnStartFloating;
	public event FloatingEvent OnFinishFloating;
	public event FloatingEvent OnWaterEnter;
	public event FloatingEvent OnWaterExit;

	protected override void Awake()
	{
		base.Awake ();
		// A missing Gravity is only logged, but Float reads Movement.Gravity directly, so Gravity
		// must exist before Float runs.
		if(Movement.Gravity == null)
		{
			Debug.LogError (this.gameObject.name + " - Floating can't be used without Gravity!");
		}
		if(Movement.Collision == null)
		{
			Debug.LogError (this.gameObject.name + " - Floating can't be used without Collision!");
		}

		if(m_bContinuousFloatingCheck){
			// Added to the collider's own object, so these callbacks report that collider's
			// overlaps with the floatable layer.
			m_oTriggeredByLayer = Movement.Collider.gameObject.AddComponent<TriggeredByLayer>();
			m_oTriggeredByLayer.SetLayer(m_lmFloatableLayer);
		}else{
			m_oTriggeredByLayerNoStay = Movement.Collider.gameObject.AddComponent<TriggeredByLayerNoStay>();
			m_oTriggeredByLayerNoStay.SetLayer(m_lmFloatableLayer);
		}
		m_fColliderYExtends = Movement.Collider.bounds.extents.y;
	}

	protected virtual void OnEnable()
	{
		if(m_bContinuousFloatingCheck){
			m_oTriggeredByLayer.OnTriggerLayerEnter += TriggerFloatingEnter;
			m_oTriggeredByLayer.OnTriggerLayerExit += TriggerFloatingExit;
			m_oTriggeredByLayer.OnTriggerLayerUpdate += TriggerFloatingUpdate;
		}else{
			m_oTriggeredByLayerNoStay.OnTriggerLayerEnter += TriggerFloatingEnter;
			m_oTriggeredByLayerNoStay.OnTriggerLayerExit += TriggerFloatingExit;
		}
	}

	protected virtual void OnDisable()
	{
		if(m_bContinuousFloatingCheck){
			m_oTriggeredByLayer.OnTriggerLayerEnter -= TriggerFloatingEnter;
			m_oTriggeredByLayer.OnTriggerLayerExit -= TriggerFloatingExit;
			m_oTriggeredByLayer.OnTriggerLayerUpdate -= TriggerFloatingUpdate;
		}else{
			m_oTriggeredByLayerNoStay.OnTriggerLayerEnter -= TriggerFloatingEnter;
			m_oTriggeredByLayerNoStay.OnTriggerLayerExit -= TriggerFloatingExit;
		}
	}

	/// <summary>
	/// Acts only while no water is recorded. A stay callback can therefore pick up water the enter
	/// callback missed, such as a GFWater that became active while overlapping. An inactive GFWater
	/// falls through to the GFWaterSimply check.
	/// </summary>
	protected virtual void TriggerFloatingUpdate(GameObject obj)
	{
		if(m_oWater == null && m_oWaterSimply == null)
		{
			GFWater oWater = obj.GetComponent<GFWater>();
			if(oWater != null && oWater.IsActive)
			{
				EnterInWater(obj);
				m_oWater = oWater;
			}
			else
			{
				GFWaterSimply oWaterSimply = obj.GetComponent<GFWaterSimply>();
				if(oWaterSimply != null)
				{
					EnterInWater(obj);
					m_oWaterSimply = oWaterSimply;	
				}
			}
		}
	}

	/// <summary>
	/// An inactive GFWater without a GFWaterSimply is ignored. EnterInWater does nothing if already
	/// in water, but the stored water reference is still replaced.
	/// </summary>
	protected virtual void TriggerFloatingEnter(GameObject obj)
	{
		GFWater oWater = obj.GetComponent<GFWater>();
		if(oWater != null && oWater.IsActive)
		{
			EnterInWater(obj);
			m_oWater = oWater;
		}
		else
		{
			GFWaterSimply oWaterSimply = obj.GetComponent<GFWaterSimply>();
			if(oWaterSimply != null)
			{
				EnterInWater(obj);
				m_oWaterSimply = oWaterSimply;
			}
		}
	}

	protected virtual void TriggerFloatingExit(GameObject obj)
	{
		GFWater oWater = obj.GetComponent<GFWater>();
		if(oWater != null && oWater.IsActive)
		{
			ExitFromWater(true);
			m_oWater = null;
		}
		else
		{
			GFWaterSimply oWaterSimply = obj.GetComponent<GFWaterSimply>();
			if(oWaterSimply != null)
			{
				ExitFromWater(true);
				m_oWaterSimply = null;
			}
		}
	}

	/// <summary>
	/// By default the water object's pivot height counts as the surface. Subclasses may override
	/// this.
	/// </summary>
	protected virtual float GetFloatLimit()
	{
		return m_oFloatableObj.transform.position.y;
	}
	
	protected virtual float GetCenterPos()
	{
		return Movement.CurrentPosition.y;
	}

	public void Float(float fDeltaTime)
	{
		// A GFWater that is deactivated while the character is inside ends the water state at
		// once, with the exit event.
		if(m_oWater != null && !m_oWater.IsActive)
		{
			ExitFromWater(true);
			m_oWater = null;
		}
		else if(m_bIsInWater && m_bForbidFloat == false)
		{
			if(Movement.Climbing == null || !Movement.Climbing.IsClimbing)
			{
				if(Movement.Grab == null || !Movement.Grab.IsGrabbed)
				{
					// During a jump, buoyancy only resumes once the character is falling.
					if(Movement.Jump == null || !Movement.Jump.IsJumping || Movement.Speed.y < 0f)
					{
						// Example: with a limit of y 5, center 4.5 and extents 1, the bottom is at
						// 3.5. Distance is 1.5 and ratio 0.75, so the target is 0.25 times gravity
						// plus 0.75 times 9.8.
						float fCenterDistanceFromFloatLimit = GetFloatLimit() - (GetCenterPos() - m_fColliderYExtends);
						float fRatio = fCenterDistanceFromFloatLimit / (m_fColliderYExtends * 2);
						fRatio = Mathf.Clamp01(fRatio);

						// if we are almost entirely out of the water
						float fDesireSpeed = (1-fRatio) * Movement.Gravity.GravityValue + fRatio * m_fFloatDensity;
						// Standing on ground with less than half the collider submerged stops
						// buoyancy and ends floating.
						if(Movement.Gravity.IsGrounded && fRatio < 0.5f)
						{
							fDesireSpeed = 0f;
							if(m_bFloating)
							{
								AllowFloat();
								m_bForbidFloat = false;
								m_bFloating = false;
								if(OnFinishFloating != null)
								{
									OnFinishFloating();
								}
							}
						}
						//We calculate the new speed Y
						Vector3 vSpeed = Movement.Speed;
						// Closes a deltaTime fraction of the gap each call. For example, 0.1
						// closes 10 percent, so speed approaches the target gradually.
						vSpeed.y = vSpeed.y + (fDesireSpeed-vSpeed.y) * fDeltaTime;
						if(vSpeed.y > m_fMaxWaterUpSpeed)
						{
							vSpeed.y = m_fMaxWaterUpSpeed;
						}
						Movement.Speed = vSpeed;

						// if we entering water and our speed is high enough don't go to float but let's just use gravity!
						if(!m_bFloating && !Movement.Gravity.IsGrounded && fDesireSpeed > 0)
						{
							// Floating starts only when airborne with a positive target, and only
							// if not rising or not jumping.
							if(vSpeed.y <= 0 || Movement.Jump == null || !Movement.Jump.IsJumping)
							{
								m_bFloating = true;
								if(OnStartFloating != null)
								{
									OnStartFloating();
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The guard makes repeated entries no-ops. With the default ratio 0.5, an entry speed of -10
	/// becomes -5.
	/// </summary>
	private void EnterInWater(GameObject oFloatableObj)
	{
		if(!m_bIsInWater)
		{
			m_bIsInWater = true;
			m_bFloating = false;
			m_oFloatableObj = oFloatableObj;
			Vector3 v3Speed = Movement.Speed;
			v3Speed.y = v3Speed.y * m_fImpactSpeedRatio;
			Movement.Speed = v3Speed;
			if(OnWaterEnter != null)
			{
				OnWaterEnter();
			}
		}
	}

	/// <summary>
	/// Also clears ForbidFloat. Passing false exits silently, which ResetFloating relies on.
	/// </summary>
	private void ExitFromWater(bool bLaunchEvent)
	{
		if(m_bIsInWater)
		{
			m_bIsInWater = false;
			m_bFloating = false;
			m_bForbidFloat = false;
			AllowFloat();
			if(bLaunchEvent && OnWaterExit != null)
			{
				OnWaterExit();
			}
		}
	}

	public void ResetFloating()
	{
		AllowFloat();
		ExitFromWater(false);
	}

	/// <summary>
	/// Blocks Float's whole buoyancy branch until AllowFloat or leaving the water.
	/// </summary>
	public void ForbidFloat()
	{
		m_bForbidFloat = true;
	}
	
	public void AllowFloat()
	{
		m_bForbidFloat = false;
	}


	// ============================= PROPERTIES ============================= //


	public bool IsFloating
	{ 
		get { return m_bFloating; }
	}

	public bool IsInWater
	{ 
		get { return m_bIsInWater; }
	}

}
