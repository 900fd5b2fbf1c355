/*
 * Routes god-state input to the sun and moon: handlers registered on enable pass touch, mouse and
 * command input on to the Sun, Moon and SunMoonManager, and most of them act only while the power
 * is available and active. A Down on a visible moon records the start point and starts tracking
 * that pointer. Update then marks the coming tap-up as discarded once the pointer drifts too far,
 * so a drag does not also change the moon phase. Up stops tracking, and input deactivation resets
 * the sun, the moon and the tracking flags.
 */
using UnityEngine;
using LantaRa.InputSystem;

public class CelestialPower : BasePower 
{
	private const int m_kiLeftMouseButton = 0;

	[SerializeField]
	private GameObject[] m_aoGameObjectToActivateIfAvailable;

	[SerializeField]
	private SunMoonManager m_oSunMoonManager;	
	[SerializeField]
	private Sun m_oSun;
	[SerializeField]
	private Moon m_oMoon;

	private bool m_bIsMouse;
	private int m_iTouchID;
	private Vector3 m_v3BeginTouch;
	private bool m_bDiscardTapUp;
	private bool m_bCheckTouch;
	/// <summary>
	/// Compared against a squared distance, so a drift counts once the pointer is more than about
	/// 22.4 units (the square root of 500) from where it went down.
	/// </summary>
	private float m_kfMinDistToDiscardTapUp = 500;

	protected override void OnEnable()
	{
		base.OnEnable ();
		// Each registration here is mirrored by a deregistration with the same state, type,
		// command and handler in OnDisable, so the two lists must be changed together.
		InputSystem.InputDispatcher.RegisterTo ( eInputState.GODSTATE, eInputType.FLICK, eInputCommand.TOUCH, SunMoonFlick );
		InputSystem.InputDispatcher.RegisterTo ( eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.TOUCH, TapOnMoonPhaseChange );
		InputSystem.InputDispatcher.RegisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, Down );
		InputSystem.InputDispatcher.RegisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.SUNRAY, SunRotate );
		InputSystem.InputDispatcher.RegisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.SUNMOONCHANGERIGHT, SunMoonRight );
		InputSystem.InputDispatcher.RegisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.SUNMOONCHANGELEFT, SunMoonLeft );
		InputSystem.InputDispatcher.RegisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.MOONPHASECHANGE, MoonPhaseChange );
		InputSystem.InputDispatcher.RegisterTo ( eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, Up );
		InputSystem.OnInputDeactivate += Reset;
	}

	protected override void OnDisable()
	{
		base.OnDisable ();
		InputSystem.InputDispatcher.DeregisterTo ( eInputState.GODSTATE, eInputType.FLICK, eInputCommand.TOUCH, SunMoonFlick );
		InputSystem.InputDispatcher.DeregisterTo ( eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.TOUCH, TapOnMoonPhaseChange );
		InputSystem.InputDispatcher.DeregisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, Down );
		InputSystem.InputDispatcher.DeregisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.SUNRAY, SunRotate );
		InputSystem.InputDispatcher.DeregisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.SUNMOONCHANGERIGHT, SunMoonRight );
		InputSystem.InputDispatcher.DeregisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.SUNMOONCHANGELEFT, SunMoonLeft );
		InputSystem.InputDispatcher.DeregisterTo ( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.MOONPHASECHANGE, MoonPhaseChange );
		InputSystem.InputDispatcher.DeregisterTo ( eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, Up );
		InputSystem.OnInputDeactivate -= Reset;
	}

	protected override void Update ()
	{
		base.Update ();
		// Runs only between a moon Down and the next Up or Reset, reading the left mouse button or
		// the stored touch ID depending on which started the press.
		if (m_bCheckTouch) 
		{
			PointExtraData poPoint;
			if (m_bIsMouse) 
			{
				InputSystem.GetMousePointExtraData (m_kiLeftMouseButton, out poPoint);
			} 
			else 
			{
				InputSystem.GetTouchPointExtraData (m_iTouchID, out poPoint);
			} 

			// A missing point leaves tracking on until Up or Reset ends it.
			if (poPoint != null) 
			{
				if ((m_v3BeginTouch - poPoint.CurrentPosition).sqrMagnitude > m_kfMinDistToDiscardTapUp) 
				{
					m_bDiscardTapUp = true;
					m_bCheckTouch = false;
				}
			}
		}
	}

	private void SunMoonFlick(Vector3 v3Dir, int iID)
	{
		// Flicks are passed on only when the processed controller is touch, and not while the
		// manager is in transition.
		if (InputSystem.GetCurrentInputControllerProcessed () == eInputController.TOUCH && m_bAvailable  && m_bActive && !m_oSunMoonManager.IsInTransition) 
		{
			m_oSunMoonManager.SunMoonFlick (v3Dir, iID);
		}
	}

	private void Down (Vector3 v3Point, int iID)
	{
		if (m_bAvailable && m_bActive && !m_oSunMoonManager.IsInTransition) 
		{
			if (m_oSun.IsVisible) 
			{
				switch (InputSystem.GetCurrentInputControllerProcessed ()) 
				{
				case eInputController.TOUCH:
					m_oSun.SelectSun (v3Point, iID, false);
					break;

				case eInputController.MOUSE:
					if (iID == m_kiLeftMouseButton) 
					{
						m_oSun.SelectSun (v3Point, iID, true);
						// With the mouse, a left press that neither selected the sun nor left a
						// selection ID (MySelectionID is -1) starts mouse rotation of the sun
						// instead.
						if (!m_oSun.Selected && m_oSun.MySelectionID == -1) 	
						{
							m_oSun.RotateSunMouse ();
						}
					}
					break;
				}
			}

			if (m_oMoon.IsVisible) 
			{
				switch (InputSystem.GetCurrentInputControllerProcessed ()) 
				{
				case eInputController.MOUSE:
					// Mouse tracking starts only for the left button, while a touch of any ID is
					// tracked under its own ID.
					if (iID == m_kiLeftMouseButton) 
					{
						m_bIsMouse = true;
						m_bCheckTouch = true;
						m_oMoon.SelectMoon (v3Point, iID);
					}
					break;

				case eInputController.TOUCH:
					m_bIsMouse = false;
					m_bCheckTouch = true;
					m_iTouchID = iID;
					m_oMoon.SelectMoon (v3Point, iID);
					break;
				}
			}
				
			// Set for any accepted Down, even when neither body is visible, so the drift check
			// measures from the latest press.
			m_v3BeginTouch = v3Point;
			m_bDiscardTapUp = false;
		}
	}

	private void SunRotate(Vector3 v3Point, int iID)
	{
		// These command handlers need only availability (and, here, a visible sun), not m_bActive
		// or the transition state.
		if (Available && m_oSun.IsVisible) 
		{
			m_oSun.SunRotate ();
		}
	}

	private void SunMoonRight(Vector3 v3Point, int iID)
	{
		if (Available) 
		{
			m_oSunMoonManager.SunMoonChange (true);
		}
	}

	private void SunMoonLeft(Vector3 v3Point, int iID)
	{
		if (Available) 
		{
			m_oSunMoonManager.SunMoonChange (false);
		}
	}

	private void Up(Vector3 v3Point, int iID)
	{
		if (m_bAvailable && m_bActive) 
		{
			if (m_oSun.IsVisible) 
			{
				switch (InputSystem.GetCurrentInputControllerProcessed ()) 
				{
				case eInputController.TOUCH:
					m_oSun.DeselectSun (v3Point, iID);
					break;

				case eInputController.MOUSE:
					if (iID == m_kiLeftMouseButton) 
					{
						m_oSun.DeselectSun (v3Point, iID);
						m_oSun.StopRotationSunMouse ();
					}
					break;
				}
			}
			if (m_oMoon.IsVisible) 
			{
				switch (InputSystem.GetCurrentInputControllerProcessed ()) 
				{
				case eInputController.MOUSE:
					if (iID == m_kiLeftMouseButton) 
					{
						m_oMoon.DeselectMoon (v3Point, iID);
					}
					break;
					
				// Any controller other than the mouse deselects the moon whatever the ID.
				default:
					m_oMoon.DeselectMoon (v3Point, iID);
					break;
				}
			}
		}
		// Cleared even when the power is unavailable, so a release ends drift tracking in every
		// case.
		m_bCheckTouch = false;
	}

	private void Reset()
	{
		m_oSun.Reset ();
		m_oMoon.Reset ();
		m_bDiscardTapUp = false;
		m_bCheckTouch = false;
	}

	private void TapOnMoonPhaseChange(Vector3 v3Point, int iID)
	{
		// A drag that passed the drift threshold since the last Down sets m_bDiscardTapUp, so it
		// does not count as a tap on the moon.
		if (m_bAvailable && m_bActive && m_oMoon.IsVisible && !m_bDiscardTapUp) 
		{
			m_oMoon.TapOnMoonPhaseChange (v3Point, iID);
		}
	}

	private void MoonPhaseChange(Vector3 v3Point, int iID)
	{
		if (m_bAvailable && m_bActive && m_oMoon.IsVisible) 
		{
			m_oMoon.MoonPhaseChange ();
		}
	}

	public override void SetAvailable (bool bAvailable)
	{
		// The base call may set m_bActive during god state; the linked objects are only switched
		// on here, and losing availability leaves them as they are.
		base.SetAvailable (bAvailable);

		if (m_bAvailable)
		{
			for (int iGameObjectIterator = 0; iGameObjectIterator < m_aoGameObjectToActivateIfAvailable.Length; iGameObjectIterator++)
			{
				if (m_aoGameObjectToActivateIfAvailable [iGameObjectIterator] != null)
				{
					m_aoGameObjectToActivateIfAvailable [iGameObjectIterator].SetActive(true);
				}
			}
		}
	}
}
