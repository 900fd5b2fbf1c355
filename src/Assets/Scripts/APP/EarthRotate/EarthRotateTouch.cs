/*
 * Rotates the Z angle with a two-finger twist. The first two touches that go down while allowed
 * fill two ID slots, where -1 marks an empty slot. Each query measures the angle between the line
 * joining the two touches' start positions and the line joining their latest positions. It then
 * applies the change since the previous query. m_fLastAngle set to float.MinValue means there is
 * no previous measurement, so the first query after a finger lifts applies no change.
 */
using System;
using LantaRa.InputSystem;
using UnityEngine;
using UnityEngine.EventSystems;

public class EarthRotateTouch : EarthRotateBase
{
    /// <summary>
    /// This holds the angle from the previous query. When it is float.MinValue, the next query
    /// applies no change. Reset sets it to 0 instead.
    /// </summary>
    private float m_fLastAngle;
    
    private Int32 m_iFirstTouchID;
    private Int32 m_iSecondTouchID;

    private bool m_bActive = false;

	public override void EnableComponent()
	{
		m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, SelectGroundTouch);
		m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, DeselectGroundTouch);

        m_bActive = true;
	}

	public override void DisableComponent()
	{
		m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, SelectGroundTouch);
		m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, DeselectGroundTouch);

        m_bActive = false;
	}
	
    public override bool IsEarthRotateWorking()
	{
        // Both slots must be filled; a single finger does not rotate.
        return m_iFirstTouchID != -1 && m_iSecondTouchID != -1;
	}

    public override bool GetCurrentZRotation(float fZCurrentAngle, out float fZAngle)
	{
		float fCurrentRotationAngle = 0;

		// This fails when the extra data for either ID is not found. The method then returns false
		// with 0.
		if (this.GetRotationDegree(m_iFirstTouchID, m_iSecondTouchID, out fCurrentRotationAngle))
		{
			if (m_fLastAngle != float.MinValue)
			{
				// The measured angle is subtracted, so its growth lowers Z. For example, last 10,
				// now 25 and current Z 100 give 85.
				fZAngle = fZCurrentAngle + m_fLastAngle - fCurrentRotationAngle;
			}
			else
			{
				fZAngle = fZCurrentAngle;
			}

            m_fLastAngle = fCurrentRotationAngle;

            return true;
		}
        
        fZAngle = 0;

        return false;
	}

    public override void Reset()
    {
        this.m_iFirstTouchID = -1;
		this.m_iSecondTouchID = -1;
        m_fLastAngle = 0.0f;
    }
	

	public override void ResetComponent()
	{
		// This releases through DeselectGroundTouch, which acts only while active and while touch
		// is the processed controller; otherwise the slots stay set.
		if (this.m_iFirstTouchID != -1)
        {
            this.DeselectGroundTouch(Vector3.zero, this.m_iFirstTouchID);
        }
        
        if (this.m_iSecondTouchID != -1)
        {
            this.DeselectGroundTouch(Vector3.zero, this.m_iSecondTouchID);
        }
	}

	private Boolean GetRotationDegree(Int32 iID1, Int32 iID2, out Single fDegree)
    {
		PointExtraData oTouchedPoint1;
		PointExtraData oTouchedPoint2;
		
		if(m_oInputManager.GetTouchPointExtraData(iID1, out oTouchedPoint1) 
		   && m_oInputManager.GetTouchPointExtraData(iID2, out oTouchedPoint2))
		{
			// Both vectors are normalized differences of screen-normalized positions, so only
			// direction matters and finger spacing does not.
			Vector3 v3StartVector = (oTouchedPoint1.StartScreenNormalizedPosition - oTouchedPoint2.StartScreenNormalizedPosition).normalized;
			Vector3 v3VectorToCompute = (oTouchedPoint1.LastScreenNormalizedPosition - oTouchedPoint2.LastScreenNormalizedPosition).normalized;
       
			fDegree = VectorUtils.Angle(v3StartVector, Vector3.forward, v3VectorToCompute);
			return true;
		}
		
		fDegree = 0;
		return false;
    }

    private void SelectGroundTouch(Vector3 v3Point, Int32 iID)
    {
		// A touch counts only while active, when the power's CheckSunAndMoon passes and touch is
		// the current controller. A third and later finger is ignored.
		if (this.m_bActive && this.m_oEarthRotatePower.CheckSunAndMoon() && m_oInputManager.GetCurrentInputControllerProcessed() == eInputController.TOUCH)
		{
			if (this.m_iFirstTouchID == -1)
			{
				this.m_iFirstTouchID = iID;
			}
			else if (this.m_iSecondTouchID == -1)
            {
                this.m_iSecondTouchID = iID;
			}
		}
    }

    private void DeselectGroundTouch(Vector3 v3Point, Int32 iID)
    {
		if (this.m_bActive && m_oInputManager.GetCurrentInputControllerProcessed() == eInputController.TOUCH)
		{
			// Lifting either finger frees its slot and clears the last angle, so a new pair starts
			// without a jump. The other finger keeps its slot.
			if (iID == this.m_iFirstTouchID)
			{
				this.m_iFirstTouchID = -1;
				this.m_fLastAngle = float.MinValue;
			}
			else if (iID == this.m_iSecondTouchID)
			{
				this.m_iSecondTouchID = -1;
				this.m_fLastAngle = float.MinValue;
			}
		}
    }
}
