/*
 * A rune that shows whether it is lit by the sun or in shadow, swapping its light and shadow
 * particles on each change. Meridian reads Status to judge the puzzle. Status starts at NORMAL,
 * the enum's first value.
 */
using UnityEngine;

public class MeridianRune : SunReactiveElement
{
    public enum RuneStatus
    {
        NORMAL,
        SUN,
        SHADOW
    }

    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR
#pragma warning disable 0649
    [SerializeField]
    private SunRay m_oSunRay;
    [SerializeField]
    private ParticleSystem m_oLightParticle;
    [SerializeField]
    private ParticleSystem m_oShadowParticle;
#pragma warning restore 0649
    private RuneStatus m_eRuneStatus;
    #endregion

    protected override void Start()
    {
        base.Start();
    }

    public override void HitBySun( Vector3 vHitPoint )
    {
        // Only a change of state restarts the particles, so repeated hits every frame do nothing.
        if ( m_eRuneStatus != RuneStatus.SUN )
        {
            m_eRuneStatus = RuneStatus.SUN;
            m_oLightParticle.Play();
            m_oShadowParticle.Stop();
        }
    }

    public void HitByShadow()
    {
        if ( m_eRuneStatus != RuneStatus.SHADOW )
        {
            // This is because the first ray defines the rune active
            if ( ( m_eRuneStatus == RuneStatus.SUN ) && m_oSunRay.IsObjectHitBySun( this.gameObject ) )
                return;

            // Reached from NORMAL, or from SUN once the sun ray no longer hits this object.
            m_eRuneStatus = RuneStatus.SHADOW;
            m_oLightParticle.Stop();
            m_oShadowParticle.Play();
        }
    }

    #region Properties

    public RuneStatus Status
    {
        get
        {
            return m_eRuneStatus;
        }
    }

    #endregion
}
