/*
 * Pulses an image's alpha while enabled. A coroutine started in OnEnable steps once per fixed
 * update and sets alpha to |lerp(-1, 1, elapsed / m_fPulseTime)|, keeping the RGB of the Awake
 * colour; OnDisable clears the flag that ends the loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUI_PulseEffect : MonoBehaviour
{
    [SerializeField]
    protected Image m_imgEffect = null;

    [SerializeField]
    protected float m_fPulseTime = default( float );

    private bool m_bPulsing = false;
    private float m_fPulseTimeElapsed = default( float );

    private Color m_clrOriginal = default( Color );

    protected virtual void Awake()
    {
        m_clrOriginal = m_imgEffect.color;
    }

    protected virtual void OnEnable()
    {
        StartCoroutine(Pulse());
    }

    protected virtual void OnDisable()
    {
        m_bPulsing = false;
    }

    protected IEnumerator Pulse()
    {
        m_bPulsing = true;
        // Starting at half the period gives alpha 0, so each pulse fades in first; with a period
        // of 2, elapsed 1 gives 0 and elapsed 2 gives 1.
        m_fPulseTimeElapsed = m_fPulseTime * 0.5f;

        while(m_bPulsing)
        {
            // Past the period the time wraps to 0, which is full alpha again.
            if(m_fPulseTimeElapsed > m_fPulseTime)
            {
                m_fPulseTimeElapsed = 0f;
            }
            m_clrOriginal.a = Mathf.Abs(Mathf.Lerp(-1f, 1f, m_fPulseTimeElapsed / m_fPulseTime));
            m_imgEffect.color = m_clrOriginal;
            yield return new WaitForFixedUpdate();
            m_fPulseTimeElapsed += Time.fixedDeltaTime;
        }

        yield break;
    }
}
