/*
 * Keeps a registry of grabbable colliders and, once per second, narrows it to those whose
 * transform lies within 6 units of a reference transform, so frequent queries scan only nearby
 * ones. AddGrabbable and RemoveGrabbable edit two index-aligned lists of colliders and their
 * transforms, and the coroutine started in Start rebuilds the filtered list from them.
 * GetCollidingGrabbable and GetNearestGrabbable search only that filtered list and return the
 * GFTerrain component of the match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrabbableManager : MonoBehaviour 
{
    [SerializeField]
    private Transform m_oTrampTransform;

    /// <summary>
    /// Index-aligned with m_aoGrabsTransforms: entry i of both lists describes the same collider,
    /// which the refresh loop relies on.
    /// </summary>
    private List<Collider> m_aoGrabbable = new List<Collider>();
    private List<Transform> m_aoGrabsTransforms = new List<Transform>();
    /// <summary>
    /// Nearby subset refreshed each second; queries between refreshes see the last result.
    /// </summary>
    private List<Collider> m_aoGrabbableColliders = new List<Collider>();

    /// <summary>
    /// OnEnable runs before Start, so the coroutine's first pass already refreshes the list.
    /// </summary>
    private bool m_bActive;

    private const float mk_fMinDistanceForValidate = 6.0f;

    void Start ()
    {
        StartCoroutine(UpdateColliderList());
	}

    protected void OnEnable()
    {
        m_bActive = true;
    }

    protected void OnDisable()
    {
        m_bActive = false;
    }

    public void AddGrabbable(Collider oCollider)
    {
        // Duplicate colliders are ignored, keeping both lists the same length.
        if (!m_aoGrabbable.Contains(oCollider))
        {
            m_aoGrabbable.Add(oCollider);
            m_aoGrabsTransforms.Add(oCollider.transform);
        }
    }

    public void RemoveGrabbable(Collider oCollider)
    {
        if (m_aoGrabbable.Contains(oCollider))
        {
            m_aoGrabbable.Remove(oCollider);
            m_aoGrabsTransforms.Remove(oCollider.transform);
        }
    }

    private IEnumerator UpdateColliderList()
    {
        while (true)
        {
            // While the component is disabled the coroutine keeps waking each second but leaves
            // the previous nearby list untouched.
            if (m_bActive)
            {
                m_aoGrabbableColliders.Clear();

                Vector3 vTrampPosition = m_oTrampTransform.position;

                for (int i = 0; i < m_aoGrabsTransforms.Count; ++i)
                {
                    if (Vector3.Distance(vTrampPosition, m_aoGrabsTransforms[i].transform.position) <= mk_fMinDistanceForValidate)
                    {
                        m_aoGrabbableColliders.Add(m_aoGrabbable[i]);
                    }
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    public GFTerrain GetCollidingGrabbable(Bounds oOtherBounds, bool bDebug = false)
    {
        GFTerrain oCollided = null;

        if (bDebug)
        {
            DrawBounds(oOtherBounds, Color.red);
        }

        // Stops at the first intersecting collider in list order that carries GFTerrain; a hit
        // without that component leaves the result null, so the scan goes on.
        for (int i = 0; i < m_aoGrabbableColliders.Count && oCollided == null; ++i)
        {
            if (bDebug)
            {
                DrawBounds(m_aoGrabbableColliders[i].bounds, Color.green);
            }

            if (m_aoGrabbableColliders[i].bounds.Intersects(oOtherBounds))
            {
                oCollided = m_aoGrabbableColliders[i].gameObject.GetComponent<GFTerrain>();
            }
        }

        return oCollided;
    }

    /// <summary>
    /// Compares transform positions, not bounds, over the nearby list only, and returns null when
    /// that list is empty.
    /// </summary>
    public GFTerrain GetNearestGrabbable(Vector3 vPosition)
    {
        GFTerrain oNearest = null;
        float fMinDistance = float.MaxValue;
        float fDistance;

        for (int i = 0; i < m_aoGrabbableColliders.Count; ++i)
        {
            fDistance = Vector3.Distance(m_aoGrabbableColliders[i].transform.position, vPosition);
            if (fDistance < fMinDistance)
            {
                oNearest = m_aoGrabbableColliders[i].gameObject.GetComponent<GFTerrain>();
                fMinDistance = fDistance;
            }
        }
        return oNearest;
    }

    /// <summary>
    /// Builds the eight corners from center plus or minus extents, maps each through this object's
    /// transform, and draws the twelve box edges as debug lines that last one frame.
    /// </summary>
    private void DrawBounds(Bounds oBounds, Color oColor)
    {
        Vector3 center = oBounds.center;
        Vector3 extents = oBounds.extents;

        Vector3 frontTopLeft = new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z);  // Front top left corner
        Vector3 frontTopRight = new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z);  // Front top right corner
        Vector3 frontBottomLeft = new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z);  // Front bottom left corner
        Vector3 frontBottomRight = new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z);  // Front bottom right corner
        Vector3 backTopLeft = new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z);  // Back top left corner
        Vector3 backTopRight = new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z);  // Back top right corner
        Vector3 backBottomLeft = new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z);  // Back bottom left corner
        Vector3 backBottomRight = new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z);  // Back bottom right corner

        frontTopLeft = transform.TransformPoint(frontTopLeft);
        frontTopRight = transform.TransformPoint(frontTopRight);
        frontBottomLeft = transform.TransformPoint(frontBottomLeft);
        frontBottomRight = transform.TransformPoint(frontBottomRight);
        backTopLeft = transform.TransformPoint(backTopLeft);
        backTopRight = transform.TransformPoint(backTopRight);
        backBottomLeft = transform.TransformPoint(backBottomLeft);
        backBottomRight = transform.TransformPoint(backBottomRight);

        Debug.DrawLine(frontTopLeft, frontTopRight, oColor);
        Debug.DrawLine(frontTopRight, frontBottomRight, oColor);
        Debug.DrawLine(frontBottomRight, frontBottomLeft, oColor);
        Debug.DrawLine(frontBottomLeft, frontTopLeft, oColor);

        Debug.DrawLine(backTopLeft, backTopRight, oColor);
        Debug.DrawLine(backTopRight, backBottomRight, oColor);
        Debug.DrawLine(backBottomRight, backBottomLeft, oColor);
        Debug.DrawLine(backBottomLeft, backTopLeft, oColor);

        Debug.DrawLine(frontTopLeft, backTopLeft, oColor);
        Debug.DrawLine(frontTopRight, backTopRight, oColor);
        Debug.DrawLine(frontBottomRight, backBottomRight, oColor);
        Debug.DrawLine(frontBottomLeft, backBottomLeft, oColor);
    }
}
