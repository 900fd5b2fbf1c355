/*
 * Loads a level when an object on the configured layer enters this trigger. Before loading, it
 * stores the spawn point name under a key for that level. It listens through a
 * TriggeredByLayerNoStay component added in Awake, which exists before OnEnable subscribes.
 */
using UnityEngine;

using LantaRa;

public class LoadingArea : MonoBehaviour 
{
	[SerializeField]	
	GameManager m_oGameManager;
	[SerializeField]
	LayerMask m_lmTrampLayer;
	[SerializeField]
	string m_sNextLevelToLoad;
	[SerializeField]
	string m_sSpawnPointToLoad = mk_sDefaultSpawnPoint;
	const string mk_sLastSpawnPointOnLevel = "LastSpawnPointOnLevel_";
	const string mk_sDefaultSpawnPoint = "SpawnPoint";

	TriggeredByLayerNoStay m_oTriggeredByTramp;

	bool m_bLoading;

	protected void Awake()
	{
		m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
		m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);

		Vector3 v3Pos = transform.position;
		// Places the area on the z = 0 plane.
		v3Pos.z = 0;
		transform.position = v3Pos;

		// A missing reference is logged, then searched for in the scene.
		if(m_oGameManager == null)
		{
			Debug.LogError("Object: " + gameObject.name + ". LoadingArea - GameManager missing!");
			m_oGameManager = FindObjectOfType<GameManager>();
		}

		m_bLoading = false;
	}

	protected void OnEnable()
	{
		m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
	}

	protected void OnDisable()
	{
		m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
	}

	void TriggerTrampEnter(GameObject oTramp)
	{
		// The flag makes the load fire once per instance, since nothing here clears it after
		// Awake.
		if(m_bLoading == false && m_sNextLevelToLoad != string.Empty)
		{
			// For a level named Forest, the key is LastSpawnPointOnLevel_Forest and by default
			// holds SpawnPoint.
			LantaRa.SaveLoad.SetString(mk_sLastSpawnPointOnLevel + m_sNextLevelToLoad, m_sSpawnPointToLoad);

			m_oGameManager.LoadLevel(m_sNextLevelToLoad);
			m_bLoading = true;
		}
	}
}
