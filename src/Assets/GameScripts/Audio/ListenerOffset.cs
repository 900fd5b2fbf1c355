/*
 * Keeps this object at a target's position plus an offset, looking the target up by name whenever
 * it is unset. SetTarget can point it at another transform while depth stays tied to the previous
 * target, and RestoreTarget switches back.
 */
using UnityEngine;

public class ListenerOffset : MonoBehaviour
{
    [SerializeField]
    private Transform m_oTarget;

    private Transform m_oOrigTarget;

    [SerializeField]
    private Vector3 m_vOffset;

    [SerializeField]
    private string m_sTargetName;

    private Transform m_oTransform;

    void Start()
    {
        m_oOrigTarget = m_oTarget;
        m_oTransform = transform; 

        if (m_oTarget == null)
        {
            GameObject oBoy = GameObject.Find(m_sTargetName);
            if (oBoy != null)
            {
                m_oOrigTarget = m_oTarget = oBoy.transform;
            }
        }
    }

    public void SetTarget(Transform oTransform)
    {
        m_oOrigTarget = m_oTarget;
        m_oTarget = oTransform;
    }

    public void RestoreTarget()
    {
        m_oTarget = m_oOrigTarget;
    }

    void Update()
    {
        if (m_oTarget == null)
        {
            GameObject oBoy = GameObject.Find(m_sTargetName);
            if (oBoy != null)
            {
                m_oOrigTarget = m_oTarget = oBoy.transform;
            }
        }
        else
        {
            Vector3 vPosition = m_oTarget.position + m_vOffset;
            // Depth comes from m_oOrigTarget rather than the current target, so a temporary target
            // moves only x and y.
            vPosition.z = m_oOrigTarget.position.z + m_vOffset.z;
            m_oTransform.position = vPosition;
        }
    }
}
