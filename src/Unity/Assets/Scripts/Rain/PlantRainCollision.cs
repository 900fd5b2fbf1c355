/*
 * Forwards rain to a Plant: particle hits and cloud rain both call its Rain method. Start looks up
 * a parent Plant when none is assigned.
 */
using UnityEngine;

public class PlantRainCollision : WaterSimplyRainCollision
{
    [SerializeField]
    private Plant m_oPlant;

	protected override void Start () 
    {
        if (m_oPlant == null)
			m_oPlant = gameObject.GetComponentInParent<Plant>();
	}
	
    protected override void OnParticleCollision(GameObject other)
    {
        m_oPlant.Rain();
    }

    public override void CloudRainCollision(CloudState eCloudState)
    {
        m_oPlant.Rain();
    }
}
