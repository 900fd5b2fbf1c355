/*
 * Forwards every trigger entry on this object to the linked BaseBouncing.
 */
using UnityEngine;

public class BMHead : MonoBehaviour {


    #region exposed editor variables
    [SerializeField]
    private BaseBouncing m_oBMask;
    #endregion


    private void OnTriggerEnter(Collider other)
    {
        m_oBMask.CollidedWithObject(other.gameObject);
    }
	
}
