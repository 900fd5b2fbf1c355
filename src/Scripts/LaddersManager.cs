/*
 * Returns the first inspector-assigned ladder, in array order, whose area contains the given
 * point, or null if none does.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LaddersManager : MonoBehaviour
{
    [SerializeField]
    private Ladder[] m_aoLevelLadders = null;

	void Start ()
    {
	
	}

    public Ladder GetLadderOnPoint(Vector3 vPoint)
    {
        for(int i = 0 ; i < m_aoLevelLadders.Length; ++ i)
        {
            if(m_aoLevelLadders[i].IsPointInLadder(vPoint))
            {
                return m_aoLevelLadders[i];
            }
        }
        return null;
    }




}
