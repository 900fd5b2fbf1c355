/*
 * Each frame, applies a local Z torque to a Rigidbody scaled by Time.deltaTime. The default of -5
 * turns it toward negative Z.
 */
using UnityEngine;

public class Level01_Balance : MonoBehaviour {
    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR
#pragma warning disable 0649
    [SerializeField]
    private Rigidbody m_oRigidbody;
    [SerializeField]
    private float m_fZTorque = -5;
#pragma warning restore 0649

    #endregion
	
	void Start ()
    {
	
	}
	
	void Update ()
    {
        m_oRigidbody.AddRelativeTorque( 0, 0, m_fZTorque * Time.deltaTime );
	}
}
