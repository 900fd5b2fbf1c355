/*
 * Feeds rain into a GFWater from a plane used while that water is inactive or while its parent
 * sits below this plane. Particle hits add a fixed amount per particle, and cloud rain adds a
 * per-second rate scaled by frame time, like the base class.
 */
using UnityEngine;

public class WaterDisabledPlane : WaterSimplyRainCollision
{
    [SerializeField]
    private GFWater m_oWater;

    [SerializeField]
    private float m_fIncreaseVolumePerParticle;

    protected override void OnParticleCollision(GameObject other)
    {
        // The parent's height is compared, not the water object's own.
        if (!m_oWater.IsActive || m_oWater.transform.parent.position.y < transform.position.y)
        {
            m_oWater.RainHitWater(other,m_fIncreaseVolumePerParticle);
        }
    }

    public override void CloudRainCollision(CloudState eCloudState)
    {
        if (!m_oWater.IsActive || m_oWater.transform.parent.position.y < transform.position.y)
        {
            switch (eCloudState)
            {
                case CloudState.RAIN:
                    // For example, a rate of 0.5 per second at 0.02 s per frame adds 0.01.
                    m_oWater.RainHitWater(null, m_fRainIncrementPerSecond * Time.deltaTime); break;

                case CloudState.STORM:
                    m_oWater.RainHitWater(null, m_fStormIncrementPerSecond * Time.deltaTime); break;

                case CloudState.THUNDERSTORM:
                    m_oWater.RainHitWater(null, m_fThunderstormIncrementPerSecond * Time.deltaTime); break;
            }
        }
    }
}
