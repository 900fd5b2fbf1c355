/*
 * Turns this transform every frame to face the target's position, in edit mode too; the transform
 * is cached in Start.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class LookAt : MonoBehaviour 
{
	[SerializeField]
	private Transform m_oTarget;
	private Transform m_oTransfrom;

    private void Start()
    {
        m_oTransfrom = transform;
    }

    private void Update()
	{
		m_oTransfrom.LookAt(m_oTarget.position);
	}
}
