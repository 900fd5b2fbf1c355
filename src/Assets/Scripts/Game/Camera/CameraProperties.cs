using UnityEngine;
/// <summary>
/// Scene volume describing how cameras behave: offsets, a forced God position, skate tracking and
/// screen limits. It needs a BoxCollider as the Collider GetComponent returns; otherwise
/// ComputeData throws in Awake.
/// </summary>
public class CameraProperties : MonoBehaviour
{
    /// <summary>
    /// Flag to know if this object will change the camera position
    /// </summary>
    [SerializeField]
    private bool m_bOverrideHumanOffset;

    /// <summary>
    /// Vector to aggregate to the camera position in Human mode
    /// </summary>
    [SerializeField]
    private Vector3 m_vHumanPositionOffset;

    /// <summary>
    /// Flag to know if this object will change the camera position in God mode
    /// </summary>
    [SerializeField]
    private bool m_bOverrideGodOffset;

    /// <summary>
    /// Vector to aggregate to the camera position in God mode
    /// </summary>
    [SerializeField]
    private Vector3 m_v3GodModePositionOffset;

    /// <summary>
    /// Flag to set the camera to a forced position
    /// </summary>
    [SerializeField]
    private bool m_bOverrideGodPosition;


    /// <summary>
    /// Vector to set the camera position
    /// </summary>
    [SerializeField]
    private Vector3 m_vGodModeForcedPosition;

    /// <summary>
    /// Which camera will affect
    /// </summary>
    [SerializeField]
    private CameraBehaviours m_eCamera = CameraBehaviours.NONE;

    /// <summary>
    /// Multipliers applies to the offset in skate mode
    /// </summary>
    [SerializeField]
    private float m_fSkateSpeedDistanceMultiplier = 1.0f;

    /// <summary>
    /// Game objects that will have magnets in human mode
    /// </summary>
    [SerializeField]
    private GameObject[] m_aoHumanMagnets;

    /// <summary>
    /// Game objects that will have magnets in god mode
    /// </summary>
    [SerializeField]
    private GameObject[] m_aoGodMagnets;

    /// <summary>
    /// Rigidbody to track in skate mode
    /// </summary>
    [SerializeField]
    private Rigidbody m_oSkate;

    /// <summary>
    /// Flags to know if this object will change the camera limits
    /// </summary>
    [SerializeField]
    private bool m_bLimitAsSize;

    /// <summary>
    /// Each limit flag needs its GameObject assigned: CameraBehaviour_Tramp reads the matching
    /// position whenever the flag is set.
    /// </summary>
    [SerializeField]
    private bool m_bIsUpLimit;
    [SerializeField]
    private GameObject m_oUpLimit;
    [SerializeField]
    private bool m_bIsDownLimit;
    [SerializeField]
    private GameObject m_oDownLimit;
    [SerializeField]
    private bool m_bIsLeftLimit;
    [SerializeField]
    private GameObject m_oLeftLimit;
    [SerializeField]
    private bool m_bIsRigthLimit;
    [SerializeField]
    private GameObject m_oRightLimit;

    /// <summary>
    /// Computed once in Awake from the four flags; changing a flag at runtime does not update it.
    /// </summary>
    private bool m_bHasLimits;

    /// <summary>
    /// Set once in Awake; the limit objects are placed from these values only then.
    /// </summary>
    private Vector3 m_vCenter;
    private Vector3 m_vSize;
    
    /// <summary>
    /// Limit points are placed here, before the cameras read them in LateUpdate.
    /// </summary>
    private void Awake()
    {
        ComputeData();
    }

    #region Public Properties

    /// <summary>
    /// Gets which camera will affect
    /// </summary>
    public CameraBehaviours CameraBehaviour
    {
        // NONE unless set in the inspector.
        get { return m_eCamera; }
    }

    /// <summary>
    /// Gets if this object will change the position in Human mode
    /// </summary>
    public bool OverrideHumanOffset
    {
        get
        {
            // Read by the Human camera, which averages the offsets of every property with this
            // set.
            return m_bOverrideHumanOffset;
        }
    }

    /// <summary>
    /// Gets the offset of this object in Human mode
    /// </summary>
    public Vector3 HumanOffset
    {
        get
        {
            return m_vHumanPositionOffset;
        }
    }

    /// <summary>
    /// Gets if this object will change the position in God mode
    /// </summary>
    public bool OverrideGodOffset
    {
        get
        {
            // Read by the God camera; offsets are averaged, not summed.
            return m_bOverrideGodOffset;
        }
    }

    /// <summary>
    /// Gets the offset of this object in God mode
    /// </summary>
    public Vector3 GodOffset
    {
        get
        {
            return m_v3GodModePositionOffset;
        }
    }

    /// <summary>
    /// Gets if this object will force the camera position
    /// </summary>
    public bool OverrideGodPosition
    {
        get
        {
            // Checked only by the God camera, where the first property with this set ends the
            // search.
            return m_bOverrideGodPosition;
        }
    }

    /// <summary>
    /// Gets the position to place the camera
    /// </summary>
    public Vector3 GodForcedPosition
    {
        get
        {
            return m_vGodModeForcedPosition;
        }
    }

    /// <summary>
    /// Gets all the objects that need magnets in human mode
    /// </summary>
    public GameObject[] HumanMagnets
    {
        get { return m_aoHumanMagnets; }
    }

    /// <summary>
    /// Gets all the objects that need magnets in god mode
    /// </summary>
    public GameObject[] GodMagnets
    {
        get { return m_aoGodMagnets; }
    }

    /// <summary>
    /// Gets the velocity multiplier for the skate
    /// </summary>
    public float SkateSpeedDistanceMultiplier
    {
        // Applied per unit of |x| + |y| skate speed to pull the camera back on z.
        get { return m_fSkateSpeedDistanceMultiplier; }
    }

    /// <summary>
    /// Return reference to the Skate for tracking
    /// </summary>
    public Rigidbody Skate
    {
        get
        {
            // Only matched when this body is the tramp's direct parent.
            return m_oSkate;
        }
    }

    /// <summary>
    /// Gets if any limit exists
    /// </summary>
    public bool HasLimits
    {
        get
        {
            return m_bHasLimits;
        }
    }

    /// <summary>
    /// Gets if the Up limit exists
    /// </summary>
    public bool IsUpLimit
    {
        get
        {
            return m_bIsUpLimit;
        }
    }

    /// <summary>
    /// Gets the position of the Up limit
    /// </summary>
    public Vector3 UpLimit
    {
        get
        {
            return m_oUpLimit.transform.position;
        }
    }

    /// <summary>
    /// Gets if the Down limit exists
    /// </summary>
    public bool IsDownLimit
    {
        get
        {
            return m_bIsDownLimit;
        }
    }

    /// <summary>
    /// Gets the position of the Down limit
    /// </summary>
    public Vector3 DownLimit
    {
        get
        {
            return m_oDownLimit.transform.position;
        }
    }

    /// <summary>
    /// Gets if the Left limit exists
    /// </summary>
    public bool IsLeftLimit
    {
        get
        {
            return m_bIsLeftLimit;
        }
    }

    /// <summary>
    /// Gets the position of the Left limit
    /// </summary>
    public Vector3 LeftLimit
    {
        get
        {
            return m_oLeftLimit.transform.position;
        }
    }

    /// <summary>
    /// Gets if the Right limit exists
    /// </summary>
    public bool IsRigthLimit
    {
        get
        {
            return m_bIsRigthLimit;
        }
    }

    /// <summary>
    /// Gets the position of the Right limit
    /// </summary>
    public Vector3 RightLimit
    {
        get
        {
            return m_oRightLimit.transform.position;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Computes the limits as size of the box collider
    /// </summary>
    private void ComputeData()
    {
        BoxCollider oCollider = gameObject.GetComponent<Collider>() as BoxCollider;

        // World size of the box: scale (2,1,1) with size (10,4,1) gives (20,4,1).
        m_vSize = new Vector3(transform.lossyScale.x * oCollider.size.x, transform.lossyScale.y * oCollider.size.y, transform.lossyScale.z * oCollider.size.z);
        m_bHasLimits = m_bIsUpLimit || m_bIsDownLimit || m_bIsLeftLimit || m_bIsRigthLimit;
        m_vCenter = oCollider.center + transform.position;

        // Without m_bLimitAsSize, the limit objects keep their own scene positions.
        if (m_bHasLimits && m_bLimitAsSize)
        {
            // set the points as the size of the box collider
            if(m_bIsUpLimit && m_oUpLimit != null)
            {
                Vector3 v3ColliderPoint = m_vCenter;
                v3ColliderPoint.y += m_vSize.y * 0.5f;
                // For example, center y 5 and size y 4 put the up limit at y 7 and the down limit
                // at y 3. Left and right use half the x size the same way.
                m_oUpLimit.transform.position = v3ColliderPoint;
             }

            if (m_bIsDownLimit && m_oDownLimit != null)
            {
                Vector3 v3ColliderPoint = m_vCenter;
                v3ColliderPoint.y -= m_vSize.y * 0.5f;
                m_oDownLimit.transform.position = v3ColliderPoint;
            }

            if (m_bIsLeftLimit && m_oLeftLimit != null)
            {
                Vector3 v3ColliderPoint = m_vCenter;
                v3ColliderPoint.x -= m_vSize.x * 0.5f;
                m_oLeftLimit.transform.position = v3ColliderPoint;
            }

            if (m_bIsRigthLimit && m_oRightLimit != null)
            {
                Vector3 v3ColliderPoint = m_vCenter;
                v3ColliderPoint.x += m_vSize.x * 0.5f;
                m_oRightLimit.transform.position = v3ColliderPoint;
            }
        }
    }
    #endregion
}
