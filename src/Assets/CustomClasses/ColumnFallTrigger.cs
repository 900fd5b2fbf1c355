/*
 * Reacts to an object on the tramp layer entering any of several trigger colliders by playing
 * particles and an optional 3D sound and deactivating a list of objects. The objects go at once
 * or, when m_fDisableDelay is positive, after animations play and a Timer waits that delay.
 * m_bTriggered makes this happen once until Reset, and is already true at Awake when the
 * referenced spawn point has fired. Pause and UnPause freeze and restore the column's Rigidbody,
 * and Update makes it kinematic once the tramp controller reports death. Respawn or restart
 * returns the column and objects to their Awake pose.
 */
using System;
using PRIRALIX;
using UnityEngine;

public class ColumnFallTrigger : BaseComponent
{
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    // if not null, the activation of the element will be based on the status of the ref (see function)
    [SerializeField]
    private BasedOnSpawnPoint m_oBasedOnSpawnPoint;
    [SerializeField]
    private GameObject[] m_aoObjectsToDeactivate;
    [SerializeField]
    private GameObject m_oColumn;
    [SerializeField]
    private Collider[] m_aoFallingTrigger;
    [SerializeField]
    private Animation[] m_aoAnimationToTrigger;
    [SerializeField]
    private ParticleSystem[] m_aoParticlesToPlay;
    [SerializeField]
    private FSMTrampController m_oTrampController;
    [SerializeField]
    private float m_fDisableDelay;
	[SerializeField]
	private string m_sSoundToPlay = string.Empty;

    // for the reset
    private Timer m_oTimer;
    /// <summary>
    /// One trigger component per entry of m_aoFallingTrigger, all routed to the same
    /// TriggerTrampEnter.
    /// </summary>
    private TriggeredByLayerNoStay[] m_aoTriggeredByTramp;
    private Vector3[] m_av3InitPos;
    private Quaternion[] m_aqInitRot;
    private Quaternion m_oqInitColumnRotation;
    private Vector3 m_vInitColumnPosition;
    private Rigidbody m_oColumnRigidbody;
    private bool m_bTriggered;

    // for the velocity
    private Vector3 m_v3Velocity;
    private Vector3 m_v3AngularVelocity;
    /// <summary>
    /// Rigidbody state saved by Pause and written back by UnPause.
    /// </summary>
    private bool m_bWasKinematic;

    protected override void Awake()
    {
        base.Awake();

        // trigger
        m_aoTriggeredByTramp = new TriggeredByLayerNoStay[m_aoFallingTrigger.Length];
        for(int i1 = 0; i1 < m_aoFallingTrigger.Length; i1++)
        {
            m_aoTriggeredByTramp[i1] = m_aoFallingTrigger[i1].gameObject.AddComponent<TriggeredByLayerNoStay>();
            m_aoTriggeredByTramp[i1].SetLayer(m_lmTrampLayer);
        }

        // need before the next script test
        Vector3 v = transform.position;
        v.z = 0;
        transform.position = v;

        m_av3InitPos = new Vector3[m_aoObjectsToDeactivate.Length];
        m_aqInitRot = new Quaternion[m_aoObjectsToDeactivate.Length];

        for (int i1 = 0; i1 < m_aoObjectsToDeactivate.Length; i1++)
        {
            if(m_aoObjectsToDeactivate[i1] != null)
            {
                m_av3InitPos[i1] = m_aoObjectsToDeactivate[i1].transform.position;
                m_aqInitRot[i1] = m_aoObjectsToDeactivate[i1].transform.rotation;
            }
            else
            {
                Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
            }
        
        }

        m_oTimer = gameObject.AddComponent<Timer>();
        m_oqInitColumnRotation = m_oColumn.transform.rotation;
        m_vInitColumnPosition = m_oColumn.transform.position;
        m_oColumnRigidbody = m_oColumn.GetComponent<Rigidbody>();

        // If the referenced spawn point has already fired, the sequence counts as triggered, so
        // entering the triggers does nothing until a Reset.
        if(m_oBasedOnSpawnPoint != null)
        {
            if(m_oBasedOnSpawnPoint.IsSpawnPointFired)
            {
                m_bTriggered = true;
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        for (int i1 = 0; i1 < m_aoTriggeredByTramp.Length; i1++)
        {
            // tramp enter trigger
            m_aoTriggeredByTramp[i1].OnTriggerLayerEnter += new Action<GameObject>(TriggerTrampEnter);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
		
        for (int i1 = 0; i1 < m_aoTriggeredByTramp.Length; i1++)
        {
            // tramp enter trigger
            m_aoTriggeredByTramp[i1].OnTriggerLayerEnter -= new Action<GameObject>(TriggerTrampEnter);
        }
    }

    protected override void Pause()
    {
        base.Pause();

        m_v3Velocity = m_oColumnRigidbody.velocity;
        m_v3AngularVelocity = m_oColumnRigidbody.angularVelocity;
        m_bWasKinematic = m_oColumnRigidbody.isKinematic;
        // Making the column kinematic stops physics from moving it during the pause; the saved
        // velocities let UnPause resume the motion it had.
        m_oColumnRigidbody.isKinematic = true;
    }

    protected override void UnPause()
    {
        base.UnPause();

        m_oColumnRigidbody.isKinematic = m_bWasKinematic;
        m_oColumnRigidbody.velocity = m_v3Velocity;
        m_oColumnRigidbody.angularVelocity = m_v3AngularVelocity;
    }

    private void Update()
    {
        if (m_bTriggered)
        {
            // Once the sequence has started, the column is made kinematic on any frame the tramp
            // controller reports death.
            if (m_oTrampController.IsDead)
            {
                if (!m_oColumnRigidbody.isKinematic)
                {
                    m_oColumnRigidbody.isKinematic = true;
                }
            }
        }
    }

    private void TriggerTrampEnter(GameObject oTramp)
    {
        if(m_bTriggered)
        {
            return;
        }
        // A zero or negative delay deactivates the objects immediately and plays no animations; a
        // positive delay, say 1.5, plays the animations and hands 1.5 and DisableObjects to the
        // Timer.
        if(m_fDisableDelay <= 0)
        {
            DisableObjects();
        }
        else
        {
            for (int i1 = 0; i1 < m_aoAnimationToTrigger.Length; i1++)
                {
                    m_aoAnimationToTrigger[i1].Play();
                }
            // animation
            m_oTimer.Start(m_fDisableDelay, DisableObjects);
        }

        // Particles and sound run on every first entry, whatever the delay.
        for (int i1 = 0; i1 < m_aoParticlesToPlay.Length; i1++)
        {
            m_aoParticlesToPlay[i1].Play(true);
        }

		if(m_sSoundToPlay != string.Empty)
		{
			AudioManager.Play3DSound(m_sSoundToPlay, transform);
		}

        // Set last so any later entry, from this or another trigger collider, returns early.
        m_bTriggered = true;
    }

    private void DisableObjects()
    {
        // Stops the animations started on the delayed path before the objects are deactivated.
        for(int i1 = 0; i1 < m_aoAnimationToTrigger.Length; i1++)
        {
            m_aoAnimationToTrigger[i1].Stop();
        }
        for (int i1 = 0; i1 < m_aoObjectsToDeactivate.Length; i1++)
        {
            if(m_aoObjectsToDeactivate[i1] != null)
            {
                m_aoObjectsToDeactivate[i1].SetActive(false);
            }
            else
            {
                Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
            }
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        // Only a triggered sequence is reset on respawn, and only when no reference is set or its
        // spawn point has not fired.
        if (m_bTriggered)
        {
            if (m_oBasedOnSpawnPoint == null || !m_oBasedOnSpawnPoint.IsSpawnPointFired)
            {
                Reset();
            }
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        // Unlike respawn, restart resets even when nothing was triggered.
        if (m_oBasedOnSpawnPoint == null || !m_oBasedOnSpawnPoint.IsSpawnPointFired)
        {
            Reset();
        }
    }

    private void Reset()
    {
        for (int i1 = 0; i1 < m_aoAnimationToTrigger.Length; i1++)
        {
            m_aoAnimationToTrigger[i1].Stop();
        }
        for (int i1 = 0; i1 < m_aoObjectsToDeactivate.Length; i1++)
        {
            if(m_aoObjectsToDeactivate[i1] != null)
            {
                m_aoObjectsToDeactivate[i1].SetActive(true);

                m_aoObjectsToDeactivate[i1].transform.position = m_av3InitPos[i1];
                m_aoObjectsToDeactivate[i1].transform.rotation = m_aqInitRot[i1];
            }
            else
            {
                Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
            }
        
        }

        // The column is made kinematic while its pose is written back and is then left
        // non-kinematic, whatever its state was in Awake.
        m_oColumnRigidbody.isKinematic = true;
        m_oColumn.transform.rotation = m_oqInitColumnRotation;
        m_oColumn.transform.position = m_vInitColumnPosition;
        m_oColumnRigidbody.isKinematic = false;

        // Cleared so the triggers can start the sequence again.
        m_bTriggered = false;
    }
}
