/*
 * Drops a rigidbody piece when an object on the rock layer enters a trigger collider. Awake
 * attaches a TriggeredByLayerNoStay to that collider, records the piece's parent and local
 * position, and hides the grab objects. Rock entry releases the piece to physics, moves it up to
 * this object's parent, disables the trigger, shows the grab objects and plays a sound. Start puts
 * the piece at the solved position if the linked spawn point has fired, and Reset restores the
 * recorded state.
 */
using UnityEngine;

public class BreakingRift : BaseComponent 
{
	const string mk_sBreakRiftSound = "sfx_ambience_rockShatter";
	#region inspector values
	[SerializeField] Rigidbody m_oElementToDrop;
	[SerializeField] LayerMask m_lmRockLayer;
	[SerializeField] Collider m_oTriggerCollider;
	[SerializeField] BasedOnSpawnPoint m_oBasedOnSpawnPoint;
	[SerializeField] Vector3 m_v3PosPuzzleDone;
	[SerializeField] GameObject[] m_aoGrabToActive;
	#endregion
	
	#region private variables
	TriggeredByLayerNoStay m_oTriggeredByRock;
	Vector3 m_vElementToDropInitialLocalPosition;
	Transform m_trElementToDropParent;
	bool m_bActivated;
	#endregion
	
	protected override void Awake ()
	{	
		base.Awake();
		// Created in Awake because OnEnable subscribes to it, and Awake runs before OnEnable.
		m_oTriggeredByRock = m_oTriggerCollider.gameObject.AddComponent<TriggeredByLayerNoStay>();
		m_oTriggeredByRock.SetLayer(m_lmRockLayer);
		m_trElementToDropParent = m_oElementToDrop.transform.parent;
		m_vElementToDropInitialLocalPosition = m_oElementToDrop.transform.localPosition;
		
		for(int i = 0; i < m_aoGrabToActive.Length; ++i)
		{
			m_aoGrabToActive[i].SetActive(false);
		}
	}

	protected override void Start ()
	{
		base.Start();
		
		if(m_oBasedOnSpawnPoint != null && m_oBasedOnSpawnPoint.IsSpawnPointFired)
		{
			// Kinematic while teleporting to the solved position, then handed back to physics.
			m_oElementToDrop.isKinematic = true;
			
			// Reparenting is skipped when the rigidbody is on this object itself. Otherwise the
			// piece is detached from the rift so it falls independently.
			if(m_oElementToDrop.gameObject != gameObject)
			{
				m_oElementToDrop.transform.parent = transform.parent;
			}
			
			m_oElementToDrop.position = m_v3PosPuzzleDone;
			m_oElementToDrop.isKinematic = false;
			
			for(int i = 0; i < m_aoGrabToActive.Length; ++i)
			{
				m_aoGrabToActive[i].SetActive(true);
			}
		}
	}

	protected override void OnEnable ()
	{
		RespawnManager.OnRespawn += RestoreLastSpawnPointState;
		RespawnManager.OnSpawnPointFired += SpawnPointFired;
		GameManager.OnGameRestarted += GameRestarted;
		
		m_oTriggeredByRock.OnTriggerLayerEnter += TriggerRockEnter;
	}

	protected override void OnDisable ()
	{
		RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
		RespawnManager.OnSpawnPointFired -= SpawnPointFired;
		GameManager.OnGameRestarted -= GameRestarted;
		
		m_oTriggeredByRock.OnTriggerLayerEnter -= TriggerRockEnter;
	}
	
	protected override void RestoreLastSpawnPointState()
	{
		base.RestoreLastSpawnPointState();
		
		// Only a drop made since the last checkpoint is undone. A drop kept by a fired spawn point
		// survives respawns and restarts.
		if(m_oBasedOnSpawnPoint != null && !m_oBasedOnSpawnPoint.IsSpawnPointFired && m_bActivated)
		{
			Reset();
		}
	}
	
	protected override void GameRestarted()
	{
		base.GameRestarted();
		
		if(m_oBasedOnSpawnPoint != null && !m_oBasedOnSpawnPoint.IsSpawnPointFired && m_bActivated)
		{
			Reset();
		}
	}
	
	public override void ResetComponent ()
	{
		base.ResetComponent();
		
		Reset();
	}
	
	void Reset()
	{
		m_bActivated = false;
		// Made kinematic first so physics does not move the piece while its parent and position
		// are restored.
		m_oElementToDrop.isKinematic = true;
		
		if(m_oElementToDrop.gameObject != gameObject)
		{
			m_oElementToDrop.transform.parent = m_trElementToDropParent;
		}
		m_oElementToDrop.transform.localPosition = m_vElementToDropInitialLocalPosition;
		
		m_oTriggerCollider.enabled = true;
		
		for(int i = 0; i < m_aoGrabToActive.Length; ++i)
		{
			m_aoGrabToActive[i].SetActive(false);
		}
	}
	
	void TriggerRockEnter(GameObject oRock)
	{
		// The flag makes the drop happen once until Reset clears it.
		if(!m_bActivated)
		{
			m_oElementToDrop.isKinematic = false;
			
			if(m_oElementToDrop.gameObject != gameObject)
			{
				m_oElementToDrop.transform.parent = transform.parent;
			}
			
			m_oTriggerCollider.enabled = false;
			
			for(int i = 0; i < m_aoGrabToActive.Length; ++i)
			{
				m_aoGrabToActive[i].SetActive(true);
			}
			
			m_bActivated = true;
			AudioManager.Play3DSoundAtPosition(mk_sBreakRiftSound, transform.position);
		}
	}
}
