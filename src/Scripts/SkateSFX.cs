/*
 * Plays the particle system while the non-kinematic skate has ground on the masked layers within
 * m_fCastDistance below it, and stops it otherwise. A spawn point restore stops and clears it.
 */
using UnityEngine;

public class SkateSFX : BaseComponent 
{
    #region DECLARATIONS
    [SerializeField]
    private Rigidbody m_oRigidBody;

    [SerializeField]
    private LayerMask m_lmRayMask;

    [SerializeField]
    private ParticleSystem m_oParticles;

    [SerializeField]
    private float m_fCastDistance = 1.0f;
    #endregion

    #region START
    protected override void Start ()
    {
        base.Start();
    }
	#endregion
	
	#region UPDATE
	private void Update () 
    {
        // Kinematic bodies skip the check, leaving the particles as they were.
        if (!m_oRigidBody.isKinematic)
        {
            CheckParticles();
        }
    }
    #endregion

    #region RESTORE
    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if (m_oParticles.isPlaying)
        {
            m_oParticles.Stop();
            // Stop alone lets live particles finish; Clear removes them at once.
            m_oParticles.Clear();
        }
    }
    #endregion

    #region PARTICLES
    private void CheckParticles()
    {
		if(Physics.Raycast(transform.position, -Vector3.up, m_fCastDistance, (int)m_lmRayMask))
		{
			if(!m_oParticles.isPlaying)
			{
				m_oParticles.Play();
			}
		}
		else
		{
			if(m_oParticles.isPlaying)
			{
				m_oParticles.Stop();
			}
		}
    }
    #endregion
}
