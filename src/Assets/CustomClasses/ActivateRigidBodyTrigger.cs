/*
 * Keeps a set of Rigidbodies kinematic until an object on the tramp layer enters this object's
 * trigger, then lets them simulate. Awake adds a TriggeredByLayerNoStay for that entry. Per
 * option, it also adds a TriggeredOnBecameVisible on a Renderer found under each body, and
 * OnEnable and OnDisable attach and detach their events. Per-body arrays share their index with
 * m_aoRigidbodies and hold visibility, a pending freeze and a one-time freeze latch, which Update
 * reads through CheckKinematic to make sleeping bodies kinematic again. With m_bReset, a respawn
 * or restart puts the bodies back to their Awake pose.
 */
using System;
using UnityEngine;

public class ActivateRigidBodyTrigger : BaseComponent
{
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    [SerializeField]
    private Rigidbody[] m_aoRigidbodies;
    [SerializeField]
    private bool m_bIsKinematicWhenInvisibleAndSleeping = false;
    [SerializeField]
    private bool m_bIsAlwaysKinematicAfterSleeping = false;
    [SerializeField]
    private BasedOnSpawnPoint m_oReferenceProgression = null;

    [SerializeField]
    private bool m_bReset = false;
    [Header("Debug")]
    [SerializeField]
    private bool m_bDebug;

    private TriggeredByLayerNoStay m_oTriggeredByTramp;
    private Vector3[] m_av3InitPos;
    private Quaternion[] m_aqInitRot;
    private TriggeredOnBecameVisible[] m_aoTriggeredOnBecameVisible;
    private bool[] m_abVisible;
    /// <summary>
    /// Per-body latch used only when m_bIsAlwaysKinematicAfterSleeping is set: once true,
    /// CheckKinematic has frozen that body and TriggerTrampEnter no longer releases it until Reset
    /// clears it.
    /// </summary>
    private bool[] m_abIsAlwaysKinematicAfterSleeping;
    /// <summary>
    /// True while a body is invisible, so CheckKinematic freezes it as soon as it sleeps; cleared
    /// when the body becomes visible or once it is frozen.
    /// </summary>
    private bool[] m_abCheckKinematic;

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
        
        // Each optional array is sized to m_aoRigidbodies so index i1 names the same body
        // everywhere; arrays for options that are off stay null, and every later read checks the
        // same flag first.
        if(m_bReset)
        {
            m_av3InitPos = new Vector3[m_aoRigidbodies.Length];
            m_aqInitRot = new Quaternion[m_aoRigidbodies.Length];
        }

        if (m_bIsKinematicWhenInvisibleAndSleeping)
        {
            m_abCheckKinematic = new bool[m_aoRigidbodies.Length];
            m_abVisible = new bool[m_aoRigidbodies.Length];
            m_aoTriggeredOnBecameVisible = new TriggeredOnBecameVisible[m_aoRigidbodies.Length];
        }

        if(m_bIsAlwaysKinematicAfterSleeping)
        {
            m_abIsAlwaysKinematicAfterSleeping = new bool[m_aoRigidbodies.Length];
        }

        for (int i1 = 0; i1 < m_aoRigidbodies.Length; i1++)
        {
            if (m_aoRigidbodies[i1] != null)
            {
                // on became visible
                if(m_bIsKinematicWhenInvisibleAndSleeping)
                {
                    // A body with no Renderer found gets no visibility component and leaves a null
                    // slot that OnEnable and OnDisable skip; its visible and pending flags keep
                    // the default false.
                    Renderer oRenderer = m_aoRigidbodies[i1].gameObject.GetComponentInChildren<Renderer>();
                    if (oRenderer != null)
                    {
                        m_aoTriggeredOnBecameVisible[i1] = oRenderer.gameObject.AddComponent<TriggeredOnBecameVisible>();
                        m_abCheckKinematic[i1] = false;
                        m_abVisible[i1] = false;
                    }
                }
                if(m_bIsAlwaysKinematicAfterSleeping)
                {
                    m_abIsAlwaysKinematicAfterSleeping[i1] = false;
                }

                // activate
                m_aoRigidbodies[i1].isKinematic = true;
                // Captures the starting world pose that Reset writes back.
                if(m_bReset)
                {
                    m_av3InitPos[i1] = m_aoRigidbodies[i1].transform.position;
                    m_aqInitRot[i1] = m_aoRigidbodies[i1].transform.rotation;
                }
            }
            else
            {
                Debug.LogError(gameObject.name + " have a Rigidbody not linked!");
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // tramp enter trigger
        m_oTriggeredByTramp.OnTriggerLayerEnter += new Action<GameObject>(TriggerTrampEnter);

        if (m_bIsKinematicWhenInvisibleAndSleeping)
        {
            for (int i1 = 0; i1 < m_aoTriggeredOnBecameVisible.Length; i1++)
            {
                if (m_aoTriggeredOnBecameVisible[i1] != null)
                {
                    m_aoTriggeredOnBecameVisible[i1].OnVisibleWithRigidbody += new Action<Rigidbody>(RigidbodyVisible);
                    m_aoTriggeredOnBecameVisible[i1].OnInvisibleWithRigidbody += new Action<Rigidbody>(RigidbodyInvisible);
                }
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // tramp enter trigger
        m_oTriggeredByTramp.OnTriggerLayerEnter -= new Action<GameObject>(TriggerTrampEnter);

        // Removing a freshly built Action still matches the one added in OnEnable, because
        // delegate equality compares target object and method.
        if (m_bIsKinematicWhenInvisibleAndSleeping)
        {
            for (int i1 = 0; i1 < m_aoTriggeredOnBecameVisible.Length; i1++)
            {
                if (m_aoTriggeredOnBecameVisible[i1] != null)
                {
                    m_aoTriggeredOnBecameVisible[i1].OnVisibleWithRigidbody -= new Action<Rigidbody>(RigidbodyVisible);
                    m_aoTriggeredOnBecameVisible[i1].OnInvisibleWithRigidbody -= new Action<Rigidbody>(RigidbodyInvisible);
                }
            }
        }
    }

    private void RigidbodyVisible(Rigidbody oRigidbody)
    {
        // Visibility events are ignored unless the invisible-and-sleeping mode is on, since
        // m_abVisible and m_abCheckKinematic exist only then.
        if (!m_bIsKinematicWhenInvisibleAndSleeping)
        {
            return;
        }
        // Finds the body by reference; the first matching index wins and an unknown Rigidbody is
        // ignored.
        for(int i1 = 0; i1 < m_aoRigidbodies.Length; i1++)
        {
            if(m_aoRigidbodies[i1] == oRigidbody)
            {
                IndexVisible(i1);
                return;
            }
        }
    }

    private void IndexVisible(int iIndex)
    {
        m_abVisible[iIndex] = true;
        // Becoming visible cancels any pending freeze, so a body on screen keeps simulating.
        m_abCheckKinematic[iIndex] = false;
    }

    private void RigidbodyInvisible(Rigidbody oRigidbody)
    {
        if (!m_bIsKinematicWhenInvisibleAndSleeping)
        {
            return;
        }
        for (int i1 = 0; i1 < m_aoRigidbodies.Length; i1++)
        {
            if (m_aoRigidbodies[i1] == oRigidbody)
            {
                IndexInvisible(i1);
                return;
            }
        }
    }

    private void IndexInvisible(int iIndex)
    {
        m_abVisible[iIndex] = false;
        // Arms the freeze; CheckKinematic makes the body kinematic once it also reports sleeping.
        m_abCheckKinematic[iIndex] = true;
    }

    protected void Update()
    {
        CheckKinematic();
    }

    private void TriggerTrampEnter(GameObject oTramp)
    {    
        for (int i1 = 0; i1 < m_aoRigidbodies.Length; i1++)
        {
            if (m_aoRigidbodies[i1] != null)
            {
                // Releases each body unless latch mode is on and that body was already frozen
                // after sleeping. Example: with latch mode on and entry 2 latched true, body 2
                // stays kinematic while the others become dynamic.
                if (!m_bIsAlwaysKinematicAfterSleeping || !m_abIsAlwaysKinematicAfterSleeping[i1])
                {
                    m_aoRigidbodies[i1].isKinematic = false;
                    continue;
                }
            }
                
            // Null slots fall through the check above and are reported here instead.
            if(m_aoRigidbodies[i1] == null)
            {
                Debug.LogError(gameObject.name + " have a Rigidbody not linked!");
            }
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if (m_bReset)
        {
            // Resets only when no reference progression is set or its spawn point has not fired,
            // so bodies past a fired checkpoint keep their current state.
            if (m_oReferenceProgression == null || !m_oReferenceProgression.IsSpawnPointFired)
            {
                Reset();
            }
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        if(m_bReset)
        {
            if (m_oReferenceProgression == null || !m_oReferenceProgression.IsSpawnPointFired)
            {
                Reset();
            }
        }
    }

    private void Reset()
    {
        // Holds a body's kinematic state from before Reset forced it kinematic, so it can be put
        // back when visibility tracking is off.
        bool bKinematic = false;

        for (int i1 = 0; i1 < m_aoRigidbodies.Length; i1++)
        {
            if (m_aoRigidbodies[i1] != null)
            {
                // Clearing the latch lets the next tramp entry release this body again.
                if (m_bIsAlwaysKinematicAfterSleeping)
                {
                    m_abIsAlwaysKinematicAfterSleeping[i1] = false;
                }
                if (!m_bIsKinematicWhenInvisibleAndSleeping)
                {
                    bKinematic = m_aoRigidbodies[i1].isKinematic;
                }

                m_aoRigidbodies[i1].isKinematic = true;
                if(m_bReset)
                {
                    m_aoRigidbodies[i1].transform.position = m_av3InitPos[i1];
                    m_aoRigidbodies[i1].transform.rotation = m_aqInitRot[i1];
                }

                // With visibility tracking, the body stays kinematic and its pending-freeze flag
                // is rebuilt from its last known visibility; otherwise it returns to the kinematic
                // state read before the move.
                if (m_bIsKinematicWhenInvisibleAndSleeping)
                {
                    if(m_abVisible[i1])
                    {
                        IndexVisible(i1);
                    }
                    else
                    {
                        IndexInvisible(i1);
                    }
                }
                else
                {
                    m_aoRigidbodies[i1].isKinematic = bKinematic;
                }
            }
            else
            {
                Debug.LogError(gameObject.name + " have a Rigidbody not linked!");
            }
        }
    }

    private void CheckKinematic()
    {
        // Nothing is frozen while TrampController.IsDead is true; the mode flag also ensures the
        // visibility arrays exist before they are indexed.
        if ((m_bIsKinematicWhenInvisibleAndSleeping) && !TrampController.IsDead)
        {
            for (int i1 = 0; i1 < m_aoRigidbodies.Length; i1++)
            {
                // Two cases freeze a sleeping body: without latch mode it must be invisible with a
                // freeze pending; with latch mode it must still be dynamic and not yet latched,
                // whatever its visibility. Example: latch mode on, body 0 asleep, not kinematic
                // and latch false, so it turns kinematic and its latch becomes true, after which
                // TriggerTrampEnter leaves it kinematic.
                if ((m_aoRigidbodies[i1].IsSleeping()) && (((!m_bIsAlwaysKinematicAfterSleeping) && (!m_abVisible[i1]) && m_abCheckKinematic[i1]) || ((m_bIsAlwaysKinematicAfterSleeping) && (!m_abIsAlwaysKinematicAfterSleeping[i1]) && (!m_aoRigidbodies[i1].isKinematic))))
                {
                    if(m_bIsAlwaysKinematicAfterSleeping)
                    {
                        m_abIsAlwaysKinematicAfterSleeping[i1] = true;
                    }
                    m_aoRigidbodies[i1].isKinematic = true;
                    m_abCheckKinematic[i1] = false;
                }
            }
        }
    }
}
