/*
 * Lets touches select rifts, keeping selection exclusive with RainPower. A touch that goes down
 * without hitting a free rift is kept in m_aiNotUsedTouchID. Every Update it is tested again at
 * its current pointer position, so a finger slid onto a rift still selects it. A cursor rift set
 * through SetCursorRift is used in place of the hit test. On touch up, every selected rift
 * receives the release. The list then keeps only rifts still reporting IsSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LantaRa.InputSystem;
using UnityEngine.EventSystems;


public class RiftPower : BasePower
{
    [SerializeField]
    private LayerMask m_iRiftLayer;
    
    [SerializeField]
    private Sun m_oSun;

    private Rift m_oCurrentCursorRift = null;
    
    /// <summary>
    /// This list holds rifts that accepted a touch. It is pruned by IsSelected after each release.
    /// </summary>
    private List<Rift> m_aoRiftSelected = new List<Rift>();

    private List<Int32> m_aiNotUsedTouchID = new List<Int32>();
    private List<Int32> m_aiUsedTouchID = new List<Int32>();

    protected override void OnEnable()
    {
        base.OnEnable();
        InputSystem.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, this.SelectRift);
        InputSystem.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, this.DeselectRift);
        InputSystem.OnInputDeactivate += Reset;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InputSystem.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, this.SelectRift);
        InputSystem.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, this.DeselectRift);
        InputSystem.OnInputDeactivate -= Reset;
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();
        Reset();
    }

    private void SelectRift(Vector3 v3Point, Int32 iID)
    {
        if (this.m_bActive && (this.m_oSun == null || !this.m_oSun.SunCanRotate))
        {
            if (!GPManager.RainPower.IsRainPowerWorking && !m_aiNotUsedTouchID.Contains(iID) && !CheckRiftSelection(v3Point, iID))
            {
                m_aiNotUsedTouchID.Add(iID);
            }
        }
    }
    
    private bool CheckRiftSelection(Vector3 v3Point, Int32 iID)
    {
        // The cursor rift takes priority over the hit test. An already selected rift is refused,
        // so a second touch cannot take it.
        Rift oRift = (m_oCurrentCursorRift != null) ? m_oCurrentCursorRift : Misc.GetSelectedObject<Rift>(v3Point, this.m_iRiftLayer, 100.0f);
        if (oRift != null && !oRift.IsSelected)
        {
            oRift.SelectRift(v3Point, iID);
            m_aoRiftSelected.Add(oRift);
            return true;
        }

        return false;
    }

    private void DeselectRift(Vector3 v3Point, Int32 iID)
    {
        for (int i = 0;  i < m_aoRiftSelected.Count; i++)
        {
            m_aoRiftSelected[i].DeselectRift(v3Point, iID);
        }

        if(m_aiNotUsedTouchID.Contains(iID))
        {
            m_aiNotUsedTouchID.Remove(iID);
        }

        // Each rift decides for itself whether this release ends its selection; the list follows
        // IsSelected.
        m_aoRiftSelected.RemoveAll(RemoveNotSelected);
    }

    private void Reset()
    {
        for (int i = 0; i < m_aoRiftSelected.Count; i++)
        {
            m_aoRiftSelected[i].Reset();
        }
        
        m_aiNotUsedTouchID.Clear();
        m_aoRiftSelected.Clear();
        // Passing the current cursor rift always matches, so this clears it.
        ResetCursorRift(m_oCurrentCursorRift);
    }

    private bool RemoveNotSelected(Rift oRift)
    {
        return !oRift.IsSelected;
    }
    
    public bool IsRiftPowerWorking
    {
        get { return m_aoRiftSelected.Count > 0; }
    }
	
    public void SetCursorRift(Rift oRift)
    {
        m_oCurrentCursorRift = oRift;
    }

    public void ResetCursorRift(Rift oRift)
    {
        if (m_oCurrentCursorRift == oRift)
        {
            m_oCurrentCursorRift = null;
        }
    }

	protected override void GodModeStarted()
	{
		base.GodModeStarted();
		
		// Touches pending from before god mode started are dropped.
		m_aiNotUsedTouchID.Clear();
	}

	protected override void Update ()
	{
		base.Update ();

		if (m_bActive && !GPManager.RainPower.IsRainPowerWorking)
		{
			if(m_aiNotUsedTouchID.Count > 0)
			{
				// Matches are collected first and removed afterwards, so the list being indexed
				// does not shrink during the loop.
				m_aiUsedTouchID.Clear();
				PointerEventData oPointerEventData;

				for(int i = 0; i < this.m_aiNotUsedTouchID.Count; i++)
				{
					if(InputSystem.GetPointerEventData(m_aiNotUsedTouchID[i], out oPointerEventData) 
					   && CheckRiftSelection(oPointerEventData.position, m_aiNotUsedTouchID[i]))
					{
						m_aiUsedTouchID.Add(m_aiNotUsedTouchID[i]);
					}
				}

				for(int i = 0; i < m_aiUsedTouchID.Count; i++)
					m_aiNotUsedTouchID.Remove(m_aiUsedTouchID[i]);
			}
		}
	}
}
