/*
 * Routes rain into the GFWater on this object's parent, overriding the base class that drives
 * GFWaterSimply. Particle hits pass the hitting object with zero extra volume, while cloud rain
 * and waterfalls pass a per-second rate scaled by frame time.
 */
using UnityEngine;

public class WaterRainCollision : WaterSimplyRainCollision
{
    private GFWater m_oWater;


    protected override void Start()
    {
         m_oWater = transform.parent.gameObject.GetComponent<GFWater>();
    }
    
    protected override void OnParticleCollision(GameObject other)
    {
        // Ignores particle hits while this object or any parent is inactive.
        if(gameObject.activeInHierarchy)
        {
            m_oWater.RainHitWater(other, 0f);
        }
    }

    public override void CloudRainCollision(CloudState eCloudState)
    {
        switch (eCloudState)
        {
            case CloudState.RAIN:
                m_oWater.RainHitWater(null, m_fRainIncrementPerSecond * Time.deltaTime); break;

            case CloudState.STORM:
                m_oWater.RainHitWater(null, m_fStormIncrementPerSecond * Time.deltaTime); break;

            case CloudState.THUNDERSTORM:
                m_oWater.RainHitWater(null, m_fThunderstormIncrementPerSecond * Time.deltaTime); break;
        }
    }

    public override void WaterFallCollision()
    {
        m_oWater.RainHitWater(null, m_fWaterFallIncrementPerSecond * Time.deltaTime);
    }
}
