/*
 * Base relay for water surfaces: Start reads GFWaterSimply from the parent, and particle hits,
 * cloud rain and waterfall contact are forwarded to it. Subclasses override these entry points to
 * drive other water types while reusing the serialized per-second rates.
 */
using UnityEngine;

public class WaterSimplyRainCollision : GameComponent
{
    [SerializeField] protected float m_fRainIncrementPerSecond;
    [SerializeField] protected float m_fStormIncrementPerSecond;
    [SerializeField] protected float m_fThunderstormIncrementPerSecond;
    [SerializeField] protected float m_fWaterFallIncrementPerSecond;
    private GFWaterSimply m_oMyWater;


    protected override void Start()
    {
         m_oMyWater = transform.parent.gameObject.GetComponent<GFWaterSimply>();
    }

    protected virtual void OnParticleCollision(GameObject other)
    {
        m_oMyWater.RainHitWater();
    }

    public virtual void CloudRainCollision(CloudState eCloudState)
    {
        // PEACE and COUNT match no case, so they add nothing.
        switch (eCloudState)
        {
            case CloudState.RAIN:
                m_oMyWater.RainHitWater(m_fRainIncrementPerSecond * Time.deltaTime); break;

            case CloudState.STORM:
                m_oMyWater.RainHitWater(m_fStormIncrementPerSecond * Time.deltaTime); break;

            case CloudState.THUNDERSTORM:
                m_oMyWater.RainHitWater(m_fThunderstormIncrementPerSecond * Time.deltaTime); break;
        }
    }

    public virtual void WaterFallCollision()
    {
        // The rate is per second, so multiplying by deltaTime keeps the total independent of frame
        // rate.
        m_oMyWater.RainHitWater(m_fWaterFallIncrementPerSecond * Time.deltaTime);
    }
}
