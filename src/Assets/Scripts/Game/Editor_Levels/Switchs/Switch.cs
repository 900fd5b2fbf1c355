/*
 * Holds an on/off state and raises On or Off whenever SwitchOn or SwitchOff is called, even with
 * no change. It keeps the serialized start value for restarts and a snapshot taken at each spawn
 * point.
 */
using UnityEngine;

public class Switch : GameComponent {

	public delegate void SwitchEvent();
	public event SwitchEvent On;
	public event SwitchEvent Off;

	[SerializeField] protected bool m_bOn;
	
	private bool m_bInitOn;
	private bool m_bLastOn;
	protected bool m_bLastSpawnOn;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_bInitOn = m_bOn;
	}
	protected override void GameRestarted()
	{
		base.GameRestarted();
		
		m_bLastSpawnOn = m_bLastOn = m_bOn = m_bInitOn;
	}
	protected override void SpawnPointFired()
	{
		base.SpawnPointFired();
		
		m_bLastOn = m_bOn;
	}
	protected override void RestoreLastSpawnPointState()
	{
		base.RestoreLastSpawnPointState();
		
		// Restoring sets the state directly, so no On or Off event is raised.
		m_bOn = m_bLastOn;
	}
	public void SwitchOn()
	{
		m_bOn = true;
		if(On != null)
		{
			On();
		}
	}
	public void SwitchOff()
	{
		m_bOn = false;
		if(Off != null)
		{
			Off();
		}
	}
}
