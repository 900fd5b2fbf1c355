/*
 * Marks a puzzle area. TriggeredByTramp entry registers this object with the scene's
 * PuzzleResetManager, and exit or reaching the reference spawn point unregisters it. The manager
 * may then call ResetPuzzle, which resets the listed components and respawns the player at the
 * puzzle spot. On respawn the area is left and the components are reset unless the puzzle counts
 * as saved. A game restart resets them all.
 */
using UnityEngine;

public class PuzzleReset : BaseComponent
{
	#region inspector parameters
	[SerializeField] private BaseComponent[] m_aoGameElementToReset;
	[SerializeField] private Transform m_oTrampPuzzlePosition;
	
	[SerializeField] private BasedOnSpawnPoint m_oReferenceProgression;
	[SerializeField] private bool m_bSaveAtNextSpawnPoint;
	#endregion
	
	#region private variables
	private bool m_bPuzzleDone;
	
	private TriggeredByTramp m_oTriggeredByTramp;
	private PuzzleResetManager	m_oPuzzleManager;
	#endregion

	protected override void Awake ()
	{
		base.Awake();
		
		m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
		m_oPuzzleManager = FindObjectOfType<PuzzleResetManager>();
		
		if(m_bSaveAtNextSpawnPoint)
		{
			// Only with the save option is the done flag read at load from the reference spawn
			// point, which must then be assigned.
			m_bPuzzleDone = m_oReferenceProgression.IsSpawnPointFired;
		}	
	}

	protected override void OnEnable ()
	{
		GameManager.OnGameRestarted += GameRestarted;
		RespawnManager.OnRespawn += RestoreLastSpawnPointState;
		
		m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
		m_oTriggeredByTramp.OnTriggerTrampExit += TrampExit;
		
		if(m_oReferenceProgression != null)
		{
			// Reaching the reference spawn point counts as leaving the area.
			m_oReferenceProgression.OnSpawnPoint += TrampExit;
		}	
	}

	protected override void OnDisable ()
	{
		GameManager.OnGameRestarted -= GameRestarted;
		RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
		
		m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
		m_oTriggeredByTramp.OnTriggerTrampExit -= TrampExit;
		
		if(m_oReferenceProgression != null)
		{
			m_oReferenceProgression.OnSpawnPoint -= TrampExit;
		}	
	}
	
	protected override void RestoreLastSpawnPointState()
	{
		base.RestoreLastSpawnPointState();
		
		// Leaves the area first, so no reset is offered right after respawning.
		m_oPuzzleManager.ExitFromPuzzleResetArea(this);
		
		if(!m_bPuzzleDone)
		{			
			// Resets when saving is not tied to a spawn point, or when that point has not fired.
			// With saving on and the point fired, the components keep their state.
			if(!m_bSaveAtNextSpawnPoint || !m_oReferenceProgression.IsSpawnPointFired)
			{
				for(int i = 0; i < m_aoGameElementToReset.Length; ++i)
				{
					if(m_aoGameElementToReset[i] == null)
					{
						// Null entries are logged and skipped in this path.
						Debug.LogWarning("Missing component reset i = " + i + " gameobject = " + gameObject.name);
					}
					else
					{
						m_aoGameElementToReset[i].ResetComponent();
					}
				}
			}
		}	
	}
	
	protected override void GameRestarted()
	{
		base.GameRestarted();
		
		for(int i = 0; i < m_aoGameElementToReset.Length; ++i)
		{
			m_aoGameElementToReset[i].ResetComponent();
		}
		
		m_bPuzzleDone = false;
	}
	
	void TrampEnter()
	{
		if(!m_bPuzzleDone)
		{
			if(!m_bSaveAtNextSpawnPoint || !m_oReferenceProgression.IsSpawnPointFired)
			{
				m_oPuzzleManager.EnteredInPuzzleResetArea(this);
			}
		}
	}
	
	void TrampExit()
	{
		m_oPuzzleManager.ExitFromPuzzleResetArea(this);
	}
	
	public void ResetPuzzle()
	{
		for(int i = 0; i < m_aoGameElementToReset.Length; ++i)
		{
			m_aoGameElementToReset[i].ResetComponent();
		}
		
		// The respawn position is optional. Without it, only the components are reset.
		if(m_oTrampPuzzlePosition != null)
		{
			TrampController.RespawnAtPosition(m_oTrampPuzzlePosition.position);
		}
	}
}
