/*
 * While the rain mill moves and the right pool's surface sits above the left pool's, water is
 * moved each frame. The right pool is decremented and the left incremented at their own per-second
 * rates. The right pool's RainIncreaseLimit follows the left pool's height plus a margin, and any
 * other case sets that limit to float.MinValue.
 */
using UnityEngine;

public class Sluice : MonoBehaviour {

    #region CONSTANTS
    private const float mk_fMinWaterHeightDistance = 0.6f;
    #endregion
    
    #region DECLARATIONS
    [SerializeField]
    private GFWaterSimply m_oRightPool;

    [SerializeField]
    private GFWaterSimply m_oLeftPool;

    [SerializeField]
    private RainMillMove m_oRainMill;

    [SerializeField]
    private float m_fLeftIncreasePerSecond;

    [SerializeField]
    private float m_fLeftDecreasePerSecond;

    [SerializeField]
    private float m_fRightIncreasePerSecond;

    [SerializeField]
    private float m_fRightDecreasePerSecond;

    [SerializeField]
    private bool m_bDebug;

    private Transform m_oLeftPoolTr;
    private Transform m_oRightPoolTr;
    #endregion

    #region UNITY
    private void Start()
    {
        m_oLeftPoolTr = m_oLeftPool.transform;
        m_oRightPoolTr = m_oRightPool.transform;
    }

    private void Update()
    {
        if(m_oRainMill.MoveRatio > 0)
        {
            float fDistance = m_oRightPoolTr.position.y - m_oLeftPoolTr.position.y;
            if(fDistance > 0)
            {
                // E.g. a left pool at y 1 gives a limit of 1.6.
                m_oRightPool.RainIncreaseLimit = m_oLeftPoolTr.position.y + mk_fMinWaterHeightDistance;
                // Rates are scaled by frame time, and because each side has its own rate, the
                // amount taken and the amount added need not match.
                m_oRightPool.DecrementWaterVolume(m_fRightDecreasePerSecond * Time.deltaTime);
                m_oLeftPool.IncrementWaterVolume(m_fLeftIncreasePerSecond * Time.deltaTime, false);
            }//if
            else
            {
                m_oRightPool.RainIncreaseLimit = float.MinValue;
            }//else
        }//if
        else
        {
            m_oRightPool.RainIncreaseLimit = float.MinValue;
        }//else
    }
    #endregion

}//class Sluice
