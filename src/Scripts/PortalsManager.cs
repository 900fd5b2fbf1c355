/*
 * Returns the first level portal whose paired collider bounds contain a point and that reports it
 * can be used, or null. The arrays are parallel: collider i belongs to portal i.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PortalsManager : MonoBehaviour
{
    private const float mk_fPortalZ = 0.9f;

    [SerializeField]
    private Portal[] m_aoLevelPortals = null;
    [SerializeField]
    private Collider[] m_aoPortalColliders = null;

    void Start ()
    {
	
	}

	public Portal GetPortalValidInPoint(Vector3 vPoint)
    {
        // The point is moved to the portals' fixed depth, so the caller's z has no effect on the
        // test.
        vPoint.z = mk_fPortalZ;

        for (int i = 0; i < m_aoLevelPortals.Length; ++i)
        {
            if(m_aoPortalColliders[i].bounds.Contains(vPoint) && m_aoLevelPortals[i].CanBeUsed())
            {
                return m_aoLevelPortals[i];
            }
        }

        return null;
    }
}
