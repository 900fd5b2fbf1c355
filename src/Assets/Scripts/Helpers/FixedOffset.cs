/*
 * Keeps this object at the offset from the target that it had at Start, but only on the chosen
 * axes; unselected axes keep their current value.
 */
using UnityEngine;

public class FixedOffset : MonoBehaviour
{
	[SerializeField]
	private Transform m_oTransform;

	private Vector3 m_vOffset;

	[SerializeField]
	private bool m_bUseX;
	[SerializeField]
	private bool m_bUseY;
	[SerializeField]
	private bool m_bUseZ;

    void Start () 
	{
		m_vOffset = transform.position - m_oTransform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{

		// Example: with offset (0, 2, -10), target at (5, 0, 0) and only X used, x becomes 5 while
		// y and z stay where they are.
		Vector3 v3NextPos = m_oTransform.position + m_vOffset;
		v3NextPos.x = m_bUseX ? v3NextPos.x : this.transform.position.x;
		v3NextPos.y = m_bUseY ? v3NextPos.y : this.transform.position.y;
		v3NextPos.z = m_bUseZ ? v3NextPos.z : this.transform.position.z;
		this.transform.position = v3NextPos;
	}
}
