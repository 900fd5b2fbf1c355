/*
 * Rebuilds a physics rig after its joints break. Start records each target rigidbody's local pose
 * and, for each hinge and fixed joint, its settings and GameObject. A respawn or a restart, both
 * subscribed in OnEnable, only sets a request flag, and the next FixedUpdate performs the restore.
 * The restore puts the bodies back in place with zero velocity and re-adds any joint component
 * missing from its GameObject; joints still present are left as they are.
 */
using UnityEngine;

public class HingeJointRestore : BaseComponent
{
    [SerializeField]
    private Rigidbody[] m_aoTargetGameobjects;
    [SerializeField]
    private HingeJoint[] m_aoJoints;
    [SerializeField]
    private FixedJoint[] m_aoFixedJoints;

    private Vector3[] m_avRigidBodiesInitialPos;
    private Quaternion[] m_aqRigidBodiesInitialRotation;

    /// <summary>
    /// Kept separately because a broken joint component is destroyed, while its GameObject survives
    /// to host the replacement.
    /// </summary>
    private GameObject[] m_aoJointsGameobjects;
    private Rigidbody[] m_aoConnectedRigidBody;
    private Vector3[] m_avAnchor;
    private Vector3[] m_avConnectedAnchor;
    private float[] m_afBreakForce;

    private float[] m_afFixedBreakForce;
    private Rigidbody[] m_aoFixedConnectedRigidBody;
    private GameObject[] m_aoFixedJointsGameobjects;

    /// <summary>
    /// Defers the restore to FixedUpdate so it runs in step with physics rather than inside the
    /// event callback.
    /// </summary>
    private bool m_bRestoreRequested;

    protected override void Start()
    {
        base.Start();

        m_aoConnectedRigidBody = new Rigidbody[m_aoJoints.Length];
        m_avAnchor = new Vector3[m_aoJoints.Length];
        m_avConnectedAnchor = new Vector3[m_aoJoints.Length];
        m_afBreakForce = new float[m_aoJoints.Length];
        m_aoJointsGameobjects = new GameObject[m_aoJoints.Length];

        m_afFixedBreakForce = new float[m_aoFixedJoints.Length];
        m_aoFixedConnectedRigidBody = new Rigidbody[m_aoFixedJoints.Length];
        m_aoFixedJointsGameobjects = new GameObject[m_aoFixedJoints.Length];
        for (int i = 0; i < m_aoFixedJoints.Length; i++)
        {
            m_afFixedBreakForce[i] = m_aoFixedJoints[i].breakForce;
            m_aoFixedConnectedRigidBody[i] = m_aoFixedJoints[i].connectedBody;
            m_aoFixedJointsGameobjects[i] = m_aoFixedJoints[i].gameObject;
        }

        for (int i = 0; i < m_aoJoints.Length; i++)
        {
            m_aoJointsGameobjects[i] = m_aoJoints[i].gameObject;
            m_aoConnectedRigidBody[i] = m_aoJoints[i].connectedBody;
            m_avAnchor[i] = m_aoJoints[i].anchor;
            m_avConnectedAnchor[i] = m_aoJoints[i].connectedAnchor;
            m_afBreakForce[i] = m_aoJoints[i].breakForce;
        }

        m_avRigidBodiesInitialPos = new Vector3[m_aoTargetGameobjects.Length];
        m_aqRigidBodiesInitialRotation = new Quaternion[m_aoTargetGameobjects.Length];
        for (int i = 0; i < m_aoTargetGameobjects.Length; i++)
        {
            m_avRigidBodiesInitialPos[i] = m_aoTargetGameobjects[i].transform.localPosition;
            m_aqRigidBodiesInitialRotation[i] = m_aoTargetGameobjects[i].transform.localRotation;
        }
    }

    protected override void OnEnable()
    {
        // Respawn is routed to RestoreLastSpawnPointState, which only requests a restore;
        // GameRestarted is the base class handler.
        GameManager.OnGameRestarted += GameRestarted;
        RespawnManager.OnRespawn += RestoreLastSpawnPointState;
    }

    protected override void OnDisable()
    {
        GameManager.OnGameRestarted -= GameRestarted;
        RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
        
    }

    protected override void RestoreLastSpawnPointState()
    {
        ResetComponent();
    }

    private void InternalReset()
    {

        // Bodies are made kinematic while their pose is set and their joints are re-added. Each
        // body then gets its earlier flag back, so a body that was kinematic in the scene stays
        // kinematic.
        bool[] kinematicSavedValue = new bool[m_aoTargetGameobjects.Length];
        for (int i = 0; i < m_aoTargetGameobjects.Length; i++)
        {
            kinematicSavedValue[i] = m_aoTargetGameobjects[i].isKinematic;
            m_aoTargetGameobjects[i].isKinematic = true;
        }

        for (int i = 0; i < m_aoTargetGameobjects.Length; i++)
        {
            m_aoTargetGameobjects[i].velocity = Vector3.zero;
            m_aoTargetGameobjects[i].angularVelocity = Vector3.zero;
            m_aoTargetGameobjects[i].transform.localRotation = m_aqRigidBodiesInitialRotation[i];
            m_aoTargetGameobjects[i].transform.localPosition = m_avRigidBodiesInitialPos[i];
        }

        for (int i = 0; i < m_aoJointsGameobjects.Length; i++)
        {
            // The check is per GameObject, so a GameObject still carrying any HingeJoint gets no
            // new one. A re-created hinge gets back only its connected body, both anchors and its
            // break force; a fixed joint gets back its break force and connected body.
            if(m_aoJointsGameobjects[i].GetComponent<HingeJoint>() == null)
            {
                // Replaces the array slot, so later restores and other readers of m_aoJoints see
                // the new component.
                m_aoJoints[i] = m_aoJointsGameobjects[i].AddComponent<HingeJoint>();
                m_aoJoints[i].connectedBody = m_aoConnectedRigidBody[i];
                m_aoJoints[i].anchor = m_avAnchor[i];
                m_aoJoints[i].connectedAnchor = m_avConnectedAnchor[i];
                m_aoJoints[i].breakForce = m_afBreakForce[i];
            }
        }

        for (int i = 0; i < m_aoFixedJointsGameobjects.Length; i++)
        {
            if (m_aoFixedJointsGameobjects[i].GetComponent<FixedJoint>() == null)
            {
                m_aoFixedJoints[i] = m_aoFixedJointsGameobjects[i].AddComponent<FixedJoint>();
                m_aoFixedJoints[i].breakForce = m_afFixedBreakForce[i];
                m_aoFixedJoints[i].connectedBody = m_aoFixedConnectedRigidBody[i];
            }
        }


        for (int i = 0; i < m_aoTargetGameobjects.Length; i++)
        {
            m_aoTargetGameobjects[i].isKinematic = kinematicSavedValue[i];
        }
    }


    public override void ResetComponent()
    {
        m_bRestoreRequested = true;
    }

    public void FixedUpdate()
    {
        // Cleared before the reset runs, so several requests between physics steps cause only one
        // restore.
        if(m_bRestoreRequested)
        {
            m_bRestoreRequested = false;
            
            InternalReset();
        }
    }
}
