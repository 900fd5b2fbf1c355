/*
 * A power acts while available and active; the god mode hooks toggle m_bActive, and becoming
 * available during god state activates it at once.
 */
using UnityEngine;

public abstract class BasePower : GameComponent 
{
	[SerializeField]
	protected CursorManager m_oCursorManager;
	[SerializeField]
	protected EPower m_ePowerType = EPower.INVALID;

	protected bool m_bActive;
	protected bool m_bAvailable;

	public bool Available
	{
		get{ return m_bAvailable; }
	}

	protected override void GodModeStarted ()
	{
		m_bActive = true;
	}

	protected override void GodModeFinished ()
	{
		m_bActive = false;
	}

	public virtual void SetAvailable(bool bAvailable)
	{
		m_bAvailable = bAvailable;
		if(MaskManager.IsInGodState && m_bAvailable)
		{
			m_bActive = true;
		}
	}
}
