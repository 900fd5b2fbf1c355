/*
 * Marks a surface that bounces the sun beam along the negative up axis of its Reflection
 * transform, and runs a particle effect while the surface is lit.
 */
using UnityEngine;

public class SunReflectionSurface : MonoBehaviour 
{
    [SerializeField]
    private Transform m_oReflectionDirection;

    [SerializeField]
    private ParticleSystem m_oReflectionParticle;

    private float m_fTimeSinceLastShow;

    private const float mk_fTimeBeforeStop = 0.2f;

    private bool m_bParticleActive;

	private void Start () 
    {
	
	}
	
	private void Update()
    {
        if ( m_bParticleActive )
        {
            m_fTimeSinceLastShow -= Time.deltaTime;

            if ( m_fTimeSinceLastShow <= 0.0f )
            {
                m_bParticleActive = false;
                m_oReflectionParticle.Stop();
            }
        }
	}

    public void ShowReflectionEffect()
    {
        // Each call restarts a 0.2 second countdown, so the particle keeps playing while the
        // surface is hit every frame and stops in Update once the calls cease.
        m_fTimeSinceLastShow = mk_fTimeBeforeStop;

        if ( m_bParticleActive == false && m_oReflectionParticle != null )
        {
            m_bParticleActive = true;
            m_oReflectionParticle.Play();
        }
    }

    public Transform Reflection
    {
        get { return m_oReflectionDirection; }
    }
}
