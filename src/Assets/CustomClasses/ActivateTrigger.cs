/*
 * Activates a list of GameObjects when an object on the tramp layer enters this object's trigger
 * and, with m_bReset, restores their active state and pose on respawn or restart. Awake records
 * the starting state, SpawnPointFired records a checkpoint copy, RestoreLastSpawnPointState writes
 * the checkpoint copy back and GameRestarted writes the starting copy back. All snapshot arrays
 * share their index with m_aoObjectsToDeactivate.
 */
using System;
using UnityEngine;

public class ActivateTrigger : BaseComponent
{
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    [SerializeField]
    private GameObject[] m_aoObjectsToDeactivate;

    [SerializeField]
    private bool m_bReset = false;

    private TriggeredByLayerNoStay m_oTriggeredByTramp;
    /// <summary>
    /// State captured at the most recent SpawnPointFired; allocated only when m_bReset is set.
    /// </summary>
    private bool[] m_abLastSpawnActiveState;
    private bool[] m_abInitActiveState;
    private Vector3[] m_av3InitPos;
    private Quaternion[] m_aqInitRot;

    private Vector3[] m_av3LastPos;
    /// <summary>
    /// Holds rotations, paired by index with m_av3LastPos.
    /// </summary>
    private Quaternion[] m_aqLastPos;

    protected override void Awake()
    {
        base.Awake();

        // trigger
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
        m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);

        // need before the next script test
        Vector3 v = transform.position;
        v.z = 0;
        transform.position = v;

        // The snapshot arrays exist only when m_bReset is set, and each method that reads them
        // checks the same flag first.
        if (m_bReset)
        {
            m_abInitActiveState = new bool[m_aoObjectsToDeactivate.Length];
            m_abLastSpawnActiveState = new bool[m_aoObjectsToDeactivate.Length];
            m_av3InitPos = new Vector3[m_aoObjectsToDeactivate.Length];
            m_av3LastPos = new Vector3[m_aoObjectsToDeactivate.Length];
            m_aqInitRot = new Quaternion[m_aoObjectsToDeactivate.Length];
            m_aqLastPos = new Quaternion[m_aoObjectsToDeactivate.Length];

            for (int i1 = 0; i1 < m_aoObjectsToDeactivate.Length; i1++)
            {
                if(m_aoObjectsToDeactivate[i1] != null)
                {
                    // activeInHierarchy also reflects parent objects, while the restore paths call
                    // SetActive on the object itself, so an object that was inactive only through
                    // its parent is restored as inactive itself.
                    m_abInitActiveState[i1] = m_aoObjectsToDeactivate[i1].activeInHierarchy;
                    m_av3InitPos[i1] = m_aoObjectsToDeactivate[i1].transform.position;
                    m_aqInitRot[i1] = m_aoObjectsToDeactivate[i1].transform.rotation;
                }
                else
                {
                    Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
                }
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // tramp enter trigger
        m_oTriggeredByTramp.OnTriggerLayerEnter += new Action<GameObject>(TriggerTrampEnter);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // tramp enter trigger
        m_oTriggeredByTramp.OnTriggerLayerEnter -= new Action<GameObject>(TriggerTrampEnter);
    }

    private void TriggerTrampEnter(GameObject oTramp)
    {
        // Activates every linked object; a repeated entry has no further effect on objects already
        // active.
        for (int i1 = 0; i1 < m_aoObjectsToDeactivate.Length; i1++)
        {
            if (m_aoObjectsToDeactivate[i1] != null)
            {
                m_aoObjectsToDeactivate[i1].SetActive(true);
            }
            else
            {
                Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
            }
        }
    }

    protected override void SpawnPointFired()
    {
        base.SpawnPointFired();

        if (m_bReset)
        {
            // Overwrites the checkpoint copy each time a spawn point fires, so only the latest one
            // is kept.
            for (int i1 = 0; i1 < m_aoObjectsToDeactivate.Length; i1++)
            {
                if (m_aoObjectsToDeactivate[i1] != null)
                {
                    m_abLastSpawnActiveState[i1] = m_aoObjectsToDeactivate[i1].activeInHierarchy;
                    m_av3LastPos[i1] = m_aoObjectsToDeactivate[i1].transform.position;
                    m_aqLastPos[i1] = m_aoObjectsToDeactivate[i1].transform.rotation;
                }
                else
                {
                    Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
                }

            }
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if(m_bReset)
        {
            for (int i1 = 0; i1 < m_aoObjectsToDeactivate.Length; i1++)
            {
                if (m_aoObjectsToDeactivate[i1] != null)
                {
                    m_aoObjectsToDeactivate[i1].SetActive(m_abLastSpawnActiveState[i1]);
                    m_aoObjectsToDeactivate[i1].transform.position = m_av3LastPos[i1];
                    m_aoObjectsToDeactivate[i1].transform.rotation = m_aqLastPos[i1];
                }
                else
                {
                    Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
                }
            }
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        // Restart ignores the checkpoint copy and returns to the state recorded in Awake.
        if (m_bReset)
        {
            for (int i1 = 0; i1 < m_aoObjectsToDeactivate.Length; i1++)
            {
                if (m_aoObjectsToDeactivate[i1] != null)
                {
                    m_aoObjectsToDeactivate[i1].SetActive(m_abInitActiveState[i1]);
                    m_aoObjectsToDeactivate[i1].transform.position = m_av3InitPos[i1];
                    m_aoObjectsToDeactivate[i1].transform.rotation = m_aqInitRot[i1];
                }
                else
                {
                    Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
                }
            
            }
        }
    }
}
