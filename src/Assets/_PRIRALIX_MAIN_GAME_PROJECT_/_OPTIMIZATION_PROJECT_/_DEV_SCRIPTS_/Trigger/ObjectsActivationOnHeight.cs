/*
 * Sets every listed object active or inactive, according to m_bActivate, in each frame where this
 * transform's y crosses a height. A minimum height above -1000 selects an upward crossing of
 * m_fMinHeight; otherwise a downward crossing of m_fMaxHeight is watched.
 */
using UnityEngine;

public class ObjectsActivationOnHeight : MonoBehaviour 
{
    [SerializeField]
    private GameObject[] m_aoObjects;
    [SerializeField]
    private bool m_bActivate = true;
    [SerializeField]
    private float m_fMinHeight = float.MinValue;
    [SerializeField]
    private float m_fMaxHeight = float.MaxValue;
    private const int mk_iMinValue = -1000;
    private bool m_bCheckMinHeight;
    private Transform m_oTransform;
    private float m_fLastHeight;

	void Start () 
    {
        m_bCheckMinHeight = m_fMinHeight > mk_iMinValue;
        m_oTransform = transform;
        // The starting value counts as already outside the range, so an object at or beyond the
        // height fires on the first Update. Example: with min 5, an object starting at y = 6
        // activates in the first frame.
        m_fLastHeight = m_bCheckMinHeight ? float.MinValue : float.MaxValue;
	}
	
	void Update () 
    {
        if (m_bCheckMinHeight)
        {
            // Fires only in the frame of crossing: last 4.8 and now 5.1 fires, but later frames
            // above 5 do not.
            if (m_fLastHeight < m_fMinHeight)
            {
                if (m_oTransform.position.y >= m_fMinHeight)
                {
                    ActivateObjects();
                }
            }
        }
        else
        {
            if (m_fLastHeight > m_fMaxHeight)
            {
                if (m_oTransform.position.y <= m_fMaxHeight)
                {
                    ActivateObjects();
                }
            }
        }

        m_fLastHeight = m_oTransform.position.y;
	}

    void ActivateObjects()
    {
        for (int i = 0; i < m_aoObjects.Length; i++)
        {
            m_aoObjects[i].SetActive(m_bActivate);
        }
    }
}
