/*
 * Moves the platform vertically in step with a WaterMill's Z angular velocity, scaled by
 * m_fWaterMillAngularVelocityRatio, between the heights of m_oEnd below and m_oStart above.
 */
using UnityEngine;

public class WaterMillPlatform : Platform
{
    [SerializeField]
    private WaterMill m_oWaterMill;
    [SerializeField]
    private GameObject m_oStart;
    [SerializeField]
    private GameObject m_oEnd;

    [SerializeField]
    private bool m_bDebug;

    [SerializeField]
    private float m_fWaterMillAngularVelocityRatio = 1.0f;
    /// <summary>
    /// Sign applied to the mill's velocity, flipped when a step would pass a bound, so the platform
    /// bounces between the two heights.
    /// </summary>
    private int m_iDir=1;
    protected override void Update()
    {
       

        if(!Paused)
        {
            
            // With ratio 1, direction 1 and angular velocity 2, a 0.1-second frame gives fY =
            // -0.2, a step down toward m_oEnd.
            float fY = m_fWaterMillAngularVelocityRatio *  m_iDir * -m_oWaterMill.AngularVelocityZ * Time.deltaTime;
            float fYnew = fY + this.gameObject.transform.position.y;

            Vector3 vPos = this.gameObject.transform.position;
            if(fYnew >=m_oEnd.transform.position.y && fYnew <=m_oStart.transform.position.y)
            {
                vPos.y += fY;
            }
            else if( (fYnew<m_oEnd.transform.position.y && m_iDir==1) ||  (fYnew>m_oStart.transform.position.y && m_iDir==-1))
            {
                m_iDir = -m_iDir;
                vPos.y -= fY;
            }
            
            this.gameObject.transform.position = vPos;
        }
    }
}
