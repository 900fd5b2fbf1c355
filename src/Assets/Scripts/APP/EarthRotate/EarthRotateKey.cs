/*
 * Turns left and right key presses into a signed rotation speed for the Z angle. A left press or a
 * right release steps the speed down by m_fKeySpeed, and a right press or a left release steps it
 * up, so each release undoes its own press. The running value is clamped to ±m_fKeySpeed.
 * GetCurrentZRotation adds speed times Time.deltaTime to the angle it is given. Key events change
 * the speed only between EnableComponent and DisableComponent.
 */
using LantaRa.InputSystem;
using UnityEngine;

public class EarthRotateKey : EarthRotateBase
{
    private float m_iCurrentKeyboardSpeed = 0;

    private bool m_bActive = false;

    [SerializeField]
    private float m_fKeySpeed = 30.0f;

    public override void EnableComponent()
	{
        m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.LEFT, SubSpeed);
        m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.RIGHT, AddSpeed);
		m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.LEFT, AddSpeed);
		m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.RIGHT, SubSpeed);

        m_bActive = true;
	}

	public override void DisableComponent()
	{
        m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.LEFT, SubSpeed);
        m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.RIGHT, AddSpeed);
		m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.LEFT, AddSpeed);
		m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.RIGHT, SubSpeed);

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
		
		// The angle is 0 here, not the current angle, so callers must check the return value
		// before using it.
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

   /// <summary>
   /// With m_fKeySpeed 30: left down gives -30, right down gives 0, left up gives +30 and right up
   /// gives 0 again. The clamp means a second step in the same direction is lost, so 30 + 30 stays
   /// 30 and the later release then lands on 0.
   /// </summary>
   private void UpdateSpeed(int iSign)
   {
       if (m_bActive)
       {
           m_iCurrentKeyboardSpeed += m_fKeySpeed * iSign;
           m_iCurrentKeyboardSpeed = Mathf.Clamp(m_iCurrentKeyboardSpeed, -m_fKeySpeed, m_fKeySpeed);
       }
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
