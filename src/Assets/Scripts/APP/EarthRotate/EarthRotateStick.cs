/*
 * Drives the Z rotation speed from the right stick's horizontal axis. Any x beyond ±m_fThreashold
 * steps the speed by m_fKeySpeed, clamped to ±m_fKeySpeed, so full speed is reached at once and
 * stick depth does not scale it. Inside the dead zone the speed drops to zero. GetCurrentZRotation
 * then adds speed times Time.deltaTime to the given angle.
 */
using LantaRa.InputSystem;
using UnityEngine;

public class EarthRotateStick : EarthRotateBase
{
    private float m_iCurrentKeyboardSpeed = 0;

    private bool m_bActive = false;

    [SerializeField]
    private float m_fKeySpeed = 30.0f;

    [SerializeField]
    private float m_fThreashold = 0.2f;

    public override void EnableComponent()
	{
		m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.STICK, eInputCommand.RIGHT_STICK, RightStick);

        m_bActive = true;
	}

	public override void DisableComponent()
	{
		m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.STICK, eInputCommand.RIGHT_STICK, RightStick);

        m_bActive = false;
	}
	
    public override bool IsEarthRotateWorking()
	{
        return m_iCurrentKeyboardSpeed != 0;
	}

    public override bool GetCurrentZRotation(float fZCurrentAngle, out float fZAngle)
	{
		if(m_iCurrentKeyboardSpeed != 0)
		{
			fZAngle = fZCurrentAngle + m_iCurrentKeyboardSpeed * Time.deltaTime;
			return true;
		}
		
		fZAngle = 0;
		return false;
	}
    
    public override void Reset()
    {
        m_iCurrentKeyboardSpeed = 0;
    }

	public override void ResetComponent()
	{
		Reset();
	}

    private void UpdateSpeed(int iSign)
    {
        if (m_bActive)
        {
            m_iCurrentKeyboardSpeed += m_fKeySpeed * iSign;
            m_iCurrentKeyboardSpeed = Mathf.Clamp(m_iCurrentKeyboardSpeed, -m_fKeySpeed, m_fKeySpeed);
        }
    }

    /// <summary>
    /// With threshold 0.2 and speed +30, pushing to x = -0.5 first steps to 0, and only the next
    /// stick event reaches -30.
    /// </summary>
    private void RightStick(Vector3 v3Point, int iID)
    {
		if(v3Point.x < -m_fThreashold)
		{
			SubSpeed(v3Point, iID);
		}
		else if(v3Point.x > m_fThreashold)
		{
			AddSpeed(v3Point, iID);
		}
		else
			m_iCurrentKeyboardSpeed = 0;
    }
   
   private void AddSpeed(Vector3 v3Point, int iID)
   {
	   UpdateSpeed(1);
   }
   
   private void SubSpeed(Vector3 v3Point, int iID)
   {
	   UpdateSpeed(-1);
   }
}
