/*
 * Plays one sound group at this object's position on every collision, scaling volume and pitch
 * from two inspector curves.
 */
using UnityEngine;

public class CollisionSound : MonoBehaviour
{
    [SerializeField]
    private string m_sSoundToTrigger;

    [SerializeField]
    private AnimationCurve m_cCollisionVolume;

    [SerializeField]
    private AnimationCurve m_cCollisionPitchValue;

    [SerializeField]
    private bool m_bDebug = false;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter(Collision collision)
    {
        // Both curves are sampled at the squared relative speed, so a hit at 2 units per second
        // reads the curves at 4.
        AudioManager.PlaySound(m_sSoundToTrigger, transform.position, m_cCollisionVolume.Evaluate(collision.relativeVelocity.sqrMagnitude), m_cCollisionPitchValue.Evaluate(collision.relativeVelocity.sqrMagnitude));
    }
}
