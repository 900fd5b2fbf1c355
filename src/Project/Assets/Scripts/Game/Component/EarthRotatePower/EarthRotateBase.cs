/*
 * Defines one input variant of the earth rotation power: Init stores the input manager and the
 * owning power, after which the power calls enable, disable, reset and the angle query on it.
 */
using UnityEngine;
using LantaRa.InputSystem;

public abstract class EarthRotateBase : MonoBehaviour 
{
	protected InputManager m_oInputManager;
	protected EarthRotatePower m_oEarthRotatePower;

	public abstract void EnableComponent ();
	public abstract void DisableComponent ();

	public abstract bool IsEarthRotateWorking ();
	public abstract bool GetCurrentZRotation(float fZCurrentAngle, out float fZAngle);
	public abstract void Reset ();
	public abstract void ResetComponent ();

	public virtual void Init(InputManager oInputManager, EarthRotatePower oEarthRotatePower)
	{
		m_oInputManager = oInputManager;
		m_oEarthRotatePower = oEarthRotatePower;
	}
}
