/*
 * Records the object's world position and rotation in Start and puts them back when ResetComponent
 * is called. OnEnable and OnDisable are overridden with empty bodies, so this component does not
 * subscribe to the manager events that BaseComponent subscribes to.
 */
using UnityEngine;


public class GameComponentReset : BaseComponent
{
    #region Structs and enumerations
    #endregion

    #region Attributes, properties
    private Vector3 m_vStartingPosition;
    private Quaternion m_qStartingRotation;
    private Rigidbody m_oRigidbody;
    #endregion

    #region Private funcitons
    protected override void Start()
    {
        base.Start();
        // Captured once in Start, so later resets return to the pose the object had when Start
        // ran, not to any pose set afterwards.
        m_vStartingPosition = transform.position;
        m_qStartingRotation = transform.rotation;
        m_oRigidbody = gameObject.GetComponent<Rigidbody>();
    }

    protected override void OnEnable()
    {
        
    }

    protected override void OnDisable()
    {
        
    }
    #endregion

    #region Public functions
    public override void ResetComponent()
    {
        base.ResetComponent();

        // An attached Rigidbody is made kinematic while the transform is moved and then given back
        // its earlier value, e.g. a non-kinematic body ends with isKinematic false again.
        bool bRigidbodyStartingValue = false;
        if (m_oRigidbody != null)
        {
            bRigidbodyStartingValue = m_oRigidbody.isKinematic;
            m_oRigidbody.isKinematic = true;
        }

        transform.position = m_vStartingPosition;
        transform.rotation = m_qStartingRotation;

        if (m_oRigidbody != null)
        {
            m_oRigidbody.isKinematic = bRigidbodyStartingValue;
        }
    }
    #endregion
}
