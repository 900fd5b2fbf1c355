/*
 * Finds which level grab a given box overlaps and raises OnGrabFound for it. Grabs, their
 * colliders and their transforms are assigned as parallel inspector arrays; once per second a
 * coroutine copies those within 6 units of the character on both x and y into fixed-size nearby
 * arrays. CheckCollidingGrab then tests only that nearby set. In edit mode the component runs, but
 * Start skips setup, so the coroutine runs only while playing.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class GrabsManager : MonoBehaviour 
{
    public delegate void GrabFoundEvent(Grab oGrabFound);
    public event GrabFoundEvent OnGrabFound;

    [SerializeField]
    private Grab[] m_aoLevelGrabs;
    [SerializeField]
    private Collider[] m_aoGrabsColliders;
    [SerializeField]
    private Transform[] m_aoGrabsTransform;
    [SerializeField]
    private Transform m_oCharTransform;

    /// <summary>
    /// Sized to the number of level grabs, so even when every grab is near, the count cannot exceed
    /// the capacity.
    /// </summary>
    private Collider[] m_aoNearestGrabsColliders;
    private Grab[] m_aoNearestGrabs;
    /// <summary>
    /// Number of valid entries at the front of the nearby arrays; slots past it hold stale data and
    /// are never read.
    /// </summary>
    private int m_iNearesGrabsCount = 0;

    private const float mk_fMinDistanceForValidateX = 6.0f, mk_fMinDistanceForValidateY = 6.0f;

    void Start ()
    {
        // ExecuteInEditMode also calls Start in the editor, where this setup is skipped.
        if (Application.isPlaying == true)
        {
            m_aoNearestGrabsColliders = new Collider[m_aoLevelGrabs.Length];
            m_aoNearestGrabs = new Grab[m_aoLevelGrabs.Length];
            StartCoroutine(UpdateColliderList());
        }
	}
	
    void Update()
    {

    }

    private IEnumerator UpdateColliderList()
    {
        while (true)
        {
            // Reset before refilling, so the nearby arrays are rewritten from index 0.
            m_iNearesGrabsCount = 0;
            Vector3 vTrampPosition = m_oCharTransform.position;
            for (int i = 0; i < m_aoLevelGrabs.Length; ++i)
            {
                // Square test on x and y with z ignored; a character at (0,0) and a grab at (5,5)
                // differ by 5 on each axis, so the grab passes though its straight-line distance
                // is about 7.07.
                if (Mathf.Abs(vTrampPosition.x - m_aoGrabsTransform[i].transform.position.x) <= mk_fMinDistanceForValidateX)
                {
                    if (Mathf.Abs(vTrampPosition.y - m_aoGrabsTransform[i].transform.position.y) <= mk_fMinDistanceForValidateY)
                    {
                        m_aoNearestGrabsColliders[m_iNearesGrabsCount] = m_aoGrabsColliders[i];
                        m_aoNearestGrabs[m_iNearesGrabsCount] = m_aoLevelGrabs[i];
                        ++m_iNearesGrabsCount;
                    }
                }
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void CheckCollidingGrab(Bounds oOtherBounds, bool bDebug = false)
    {
        if (bDebug)
        {
            DrawBounds(oOtherBounds, Color.red);
        }

        // Only the first intersecting grab is reported, after which the method returns.
        for (int i = 0; i < m_iNearesGrabsCount; ++i)
        {
            if (bDebug)
            {
                DrawBounds(m_aoNearestGrabsColliders[i].bounds, Color.green);
            }

            if (m_aoNearestGrabsColliders[i].bounds.Intersects(oOtherBounds) == true)
            {
                if (OnGrabFound != null)
                {
                    OnGrabFound(m_aoNearestGrabs[i]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Maps the box's eight corners through this object's transform and draws its twelve edges as
    /// debug lines that last one frame.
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
