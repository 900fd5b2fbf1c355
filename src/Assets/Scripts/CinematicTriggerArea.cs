/*
 * Starts its cinematic when the tramp enters this object's collider. The collider is turned off to
 * block further triggers when the cinematic finishes, when the cinematic runs only once, or when
 * saved progress shows it already ran. A game restart turns the collider back on.
 */
using UnityEngine;
using LantaRa;

/// <summary>
/// A cinematic that is triggered by the player.
/// </summary>
public class CinematicTriggerArea : Cinematic
{
	[SerializeField]
	private bool m_bExecuteOnce = false;
	[SerializeField]
	private BasedOnSpawnPoint m_oReferenceProgression = null;
	[SerializeField]
	private bool m_bSaveAtNextSpawnPoint = false;
	[SerializeField]
	private string m_sSaveName = string.Empty;
	
	private TriggeredByTramp m_oTriggeredByTramp = null;
	private Collider m_oCollider = null;
	
	protected override void Awake ()
	{
		base.Awake();
		
		// Added in Awake so that it exists before OnEnable subscribes to its enter event.
		m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
		m_oCollider = GetComponent<Collider>();
	}
	
	protected override void Start()
	{
		base.Start();
		
		// m_oReferenceProgression is read only when both m_bSaveAtNextSpawnPoint and
		// m_bExecuteOnce are set, so it may be left null otherwise.
		if((m_bSaveAtNextSpawnPoint && m_bExecuteOnce && m_oReferenceProgression.IsSpawnPointFired) 
		|| (m_bExecuteOnce && m_sSaveName != string.Empty && SaveLoad.GetInt(m_sSaveName, 0) == 1))
		{
			m_oCollider.enabled = false;
		}
	}
	
	protected override void OnEnable()
	{
		GameManager.OnGameRestarted += GameRestarted;
		m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
	}

	protected override void OnDisable()
	{
		GameManager.OnGameRestarted -= GameRestarted;
		m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
	}
	
	protected override void GameRestarted()
	{
		base.GameRestarted();
		
		m_oCollider.enabled = true;
	}
	
	private void TrampEnter()
	{
		if(m_bExecuteOnce)
		{
			// The save key is written only when no reference progression is assigned.
			if(m_oReferenceProgression == null && m_sSaveName != string.Empty)
			{
				SaveLoad.SetInt(m_sSaveName, 1);
			}
			
			m_oCollider.enabled = false;
		}
		
		StartCinematic();
	}
	
	protected override void Finished()
	{
		base.Finished();
		
		m_oCollider.enabled = false;
	}
}
