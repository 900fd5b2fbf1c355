/*
 * Links a set of rifts so a dragged rift can find which other members overlap it. Start registers
 * the group with each rift, and GetCompenetration compares world axis-aligned bounds, so rotated
 * colliders are tested by their bounding boxes.
 */
using UnityEngine;
using System.Collections.Generic;

public class RiftGroup : MonoBehaviour
{
    [SerializeField]
    private Rift[] m_aoRiftToCheck;

    private List<Collider> m_aoCollision = new List<Collider>();

    // Use this for initialization
    void Start ()
    {
        for (int i = 0; i < m_aoRiftToCheck.Length; ++i)
        {
            m_aoRiftToCheck[i].RegisterRiftGroup(this);
        }
    }//Start()
	
	// Update is called once per frame
	private void Update () {
	
	}//Update

    public Collider[] GetCompenetration(Rift oRift)
    {
        // The shared list is cleared on each call and copied out with ToArray, so the result is
        // never null and is empty when nothing overlaps.
        m_aoCollision.Clear();

        Collider oThis = oRift.GetComponent<Collider>();
        for (int i = 0; i < m_aoRiftToCheck.Length; ++i)
        {
            if (oThis.bounds.Intersects(m_aoRiftToCheck[i].GetComponent<Collider>().bounds))
            {
                if(oRift != m_aoRiftToCheck[i])
                {
                    m_aoCollision.Add(m_aoRiftToCheck[i].GetComponent<Collider>());
                }
            }
        }//for

        return m_aoCollision.ToArray();
    }//GetCompenetration
}//class RiftGroup
