/*
 * Reacts when a collider on the configured layer enters this object's trigger. It plays particles
 * and a sound at once, then, either immediately or after a Timer delay, deactivates objects,
 * disables renderers and colliders and makes rigidbodies kinematic. A TriggeredByLayerNoStay
 * component added in Awake raises the enter event, and this component listens only while enabled.
 * With m_bReset set, Awake records the objects' starting poses so that a game restart, or a
 * respawn before the referenced spawn point has fired, can undo every change. Without m_bReset the
 * trigger fires again on every entry.
 */
using UnityEngine;

public class DeactivateTrigger : BaseComponent
{
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    [SerializeField]
    private string m_sDeactivationSound = string.Empty;
    [SerializeField]
    private GameObject[] m_aoObjectsToDeactivate;
    [SerializeField]
    private ParticleSystem[] m_aoParticlesToPlay;
    [SerializeField]
    private Renderer[] m_aoRendererToDisable;
    [SerializeField]
    private Collider[] m_aoColliderToDisable;
    [SerializeField]
    private Rigidbody[] m_aoRigidbodyToSetKinematic;
    [SerializeField]
    private float m_fDisableDelay;
    [SerializeField]
    private bool m_bReset;
    [SerializeField]
    private bool m_bPlayNoFartherThan;
    [SerializeField]
    private float m_fDistanceNoFartherThan = 4f;
    [SerializeField]
    private Transform m_trNoFartherThanObject;
    [SerializeField]
    private BasedOnSpawnPoint m_oReferenceProgression;
    [SerializeField]
    private bool m_bDebug;
    private Timer m_oTimer;
    /// <summary>
    /// Added at runtime in Awake, so OnEnable, which runs after Awake, can subscribe to it.
    /// </summary>
    private TriggeredByLayerNoStay m_oTriggeredByTramp;
    private Vector3[] m_av3InitPos;
    private Quaternion[] m_aqInitRot;
    /// <summary>
    /// Copied into m_bTriggered on respawn and cleared on game restart.
    /// </summary>
    private bool m_bAllreadyTriggered;
    /// <summary>
    /// Set after each activation; with m_bReset it blocks further activations until GameRestarted
    /// clears it.
    /// </summary>
    private bool m_bTriggered;
    protected override void Awake()
    {
        base.Awake();
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
        m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);
        // Flattens the trigger onto the z = 0 plane, so a trigger placed at z = 3 in the scene
        // ends up at z = 0.
        Vector3 v3Pos = transform.position;
        v3Pos.z = 0;
        transform.position = v3Pos;

        // The pose arrays exist only when m_bReset is true, and Reset is called only under the
        // same flag, so nothing else reads them. A null slot keeps a default pose and is logged.
        if (m_bReset)
        {
            m_av3InitPos = new Vector3[m_aoObjectsToDeactivate.Length];
            m_aqInitRot = new Quaternion[m_aoObjectsToDeactivate.Length];

            for (int i = 0; i < m_aoObjectsToDeactivate.Length; i++)
            {
                if (m_aoObjectsToDeactivate[i] != null)
                {
                    m_av3InitPos[i] = m_aoObjectsToDeactivate[i].transform.position;
                    m_aqInitRot[i] = m_aoObjectsToDeactivate[i].transform.rotation;
                }
                else
                    Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
            }
        }

        // TriggerTrampEnter relies on this Timer for delayed disabling.
        m_oTimer = gameObject.AddComponent<Timer>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
    }

    private void TriggerTrampEnter(GameObject oTramp)
    {
        // Once triggered, a resettable trigger ignores further entries, while a non-resettable one
        // runs again on every entry.
        if (m_bReset && m_bTriggered)
            return;

        // A zero or negative delay disables within this call. Otherwise the Timer calls Disable
        // after m_fDisableDelay seconds, while the particles and sound below still start right
        // away.
        if (m_fDisableDelay <= 0)
            Disable();
        else
            m_oTimer.Start(m_fDisableDelay, Disable);

        for (int i = 0; i < m_aoParticlesToPlay.Length; i++)
        {
            m_aoParticlesToPlay[i].Play(true);
        }

        if (m_sDeactivationSound != string.Empty)
        {
            // When the trigger is farther than m_fDistanceNoFartherThan from
            // m_trNoFartherThanObject, the sound is placed on the line between the two at exactly
            // that distance. Example: reference at (0,0,0), trigger at (10,0,0) and limit 4 put
            // the sound at (4,0,0). m_trNoFartherThanObject must be assigned whenever
            // m_bPlayNoFartherThan is set.
            if (m_bPlayNoFartherThan && Vector3.Distance(transform.position, m_trNoFartherThanObject.position) > m_fDistanceNoFartherThan)
                AudioManager.Play3DSoundAtPosition(m_sDeactivationSound, m_trNoFartherThanObject.position + (transform.position - m_trNoFartherThanObject.position).normalized * m_fDistanceNoFartherThan);
            else
                AudioManager.Play3DSoundAtPosition(m_sDeactivationSound, transform.position);
        }

        m_bTriggered = true;
    }

    /// <summary>
    /// Applies each deactivation list in turn; null entries are logged and skipped, so the rest of
    /// that list is still applied.
    /// </summary>
    private void Disable()
    {
        for (int i = 0; i < m_aoObjectsToDeactivate.Length; i++)
        {
            if (m_aoObjectsToDeactivate[i] != null)
                m_aoObjectsToDeactivate[i].SetActive(false);
            else
                Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
        }

        for (int i = 0; i < m_aoRendererToDisable.Length; i++)
        {
            if (m_aoRendererToDisable[i] != null)
                m_aoRendererToDisable[i].enabled = false;
            else
                Debug.LogError(gameObject.name + " have an RendererToDisable not linked!");
        }

        for (int i = 0; i < m_aoColliderToDisable.Length; i++)
        {
            if (m_aoColliderToDisable[i] != null)
                m_aoColliderToDisable[i].enabled = false;
            else
                Debug.LogError(gameObject.name + " have an ColliderToDisable not linked!");
        }
        for (int i = 0; i < m_aoRigidbodyToSetKinematic.Length; i++)
        {
            if (m_aoRigidbodyToSetKinematic[i] != null)
                m_aoRigidbodyToSetKinematic[i].isKinematic = true;
            else
                Debug.LogError(gameObject.name + " have an ColliderToDisable not linked!");
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if (m_bReset)
        {
            // Restores only if no reference progression is set or its spawn point has not fired
            // yet; past that point the deactivated state stays.
            if (m_oReferenceProgression == null || !m_oReferenceProgression.IsSpawnPointFired)
            {
                Reset();
                m_bTriggered = m_bAllreadyTriggered;
            }
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        if (m_bReset)
        {
            if (m_oReferenceProgression == null || !m_oReferenceProgression.IsSpawnPointFired)
            {
                Reset();
            }
        }
        // Cleared whether or not a reset happened, so the trigger can fire again after a restart.
        m_bAllreadyTriggered = false;
        m_bTriggered = false;
    }

    /// <summary>
    /// Mirrors Disable: reactivates the objects and moves them back to their Awake poses,
    /// re-enables renderers and colliders, and makes the rigidbodies non-kinematic again.
    /// </summary>
    private void Reset()
    {
        for (int i = 0; i < m_aoObjectsToDeactivate.Length; i++)
        {
            if (m_aoObjectsToDeactivate[i] != null)
            {
                m_aoObjectsToDeactivate[i].SetActive(true);
                m_aoObjectsToDeactivate[i].transform.position = m_av3InitPos[i];
                m_aoObjectsToDeactivate[i].transform.rotation = m_aqInitRot[i];
            }
            else
                Debug.LogError(gameObject.name + " have an ObjectsToDeactivate not linked!");
        }

        for (int i = 0; i < m_aoRendererToDisable.Length; i++)
        {
            if (m_aoRendererToDisable[i] != null)
                m_aoRendererToDisable[i].enabled = true;
            else
                Debug.LogError(gameObject.name + " have an m_aoRendererToDisable not linked!");
        }

        for (int i = 0; i < m_aoColliderToDisable.Length; i++)
        {
            if (m_aoColliderToDisable[i] != null)
                m_aoColliderToDisable[i].enabled = true;
            else
                Debug.LogError(gameObject.name + " have an m_aoColliderToDisable not linked!");
        }
        for (int i = 0; i < m_aoRigidbodyToSetKinematic.Length; i++)
        {
            if (m_aoRigidbodyToSetKinematic[i] != null)
                m_aoRigidbodyToSetKinematic[i].isKinematic = false;
            else
                Debug.LogError(gameObject.name + " have an m_aoRigidbodyToSetKinematic not linked!");
        }
    }
}
