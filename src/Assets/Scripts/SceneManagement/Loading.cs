/*
 * Drives a loading screen: an image that spins and pulses, plus fade-in and fade-out of a panel,
 * that image and an optional random localized tip. The fades run through three LoadingFader
 * components.
 */
using UnityEngine;

using UnityEngine.UI;
using LantaRa;

public class Loading : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_oLoadingImage;

    [SerializeField]
    private float m_fFadeTime = 0.3f;

    [SerializeField]
    private LoadingFader m_oFaderPanel;
    [SerializeField]
    private LoadingFader m_oFaderImage;

    [SerializeField]
    private LoadingFader m_oFaderTips;
    [SerializeField]
    private Text m_oTipsText;
    [SerializeField]
    private LocalizationKey[] m_aoTips;
    bool m_bShowTips;

    float m_fCounter;
    [SerializeField]
    float m_fDeltaSize = 0.3f;
    private float m_fDeltaTime = 0.002f;
    float m_fInitialSize;

    void Start()
    {
        // Centers the pulse on the authored scale: with scale 1 and delta 0.3, the image swings
        // between 0.85 and 1.15.
        m_fInitialSize = m_oLoadingImage.transform.localScale.x - m_fDeltaSize * 0.50f;
    }

    void Update()
    {
        m_oLoadingImage.transform.Rotate(0, 0, 1);

        // The counter grows by a fixed step each frame, not by time, so one half-swing takes 0.3 /
        // 0.002 = 150 frames.
        m_fCounter += m_fDeltaTime;
        float fScaling = Mathf.PingPong(m_fCounter, m_fDeltaSize) + m_fInitialSize;
        m_oLoadingImage.transform.localScale = new Vector3(fScaling, fScaling, 1);
    }

    public void FadeIn(bool bTips = true)
    {
        // Remembered so that FadeOut fades the tips only if this fade-in showed them.
        m_bShowTips = bTips;
        FadeIn(m_fFadeTime);
    }

    void FadeIn(float fFadeTime)
    {
        m_oFaderPanel.FadeIn(fFadeTime);
        m_oFaderImage.FadeIn(fFadeTime);

        if(m_bShowTips)
        {
            // Integer Random.Range excludes its upper bound, so the index always falls within the
            // array.
            int iNextTip = Random.Range(0, m_aoTips.Length);
            m_oTipsText.text = LocalizationManager.GetKeyText(m_aoTips[iNextTip]);

            m_oFaderTips.FadeIn(fFadeTime);
        }
    }

    public void FadeOut()
    {
        FadeOut(m_fFadeTime);
    }

    void FadeOut(float fFadeTime)
    {
        m_oFaderPanel.FadeOut(fFadeTime);
        m_oFaderImage.FadeOut(fFadeTime);

        if(m_bShowTips)
        {
            m_oFaderTips.FadeOut(fFadeTime);
        }
    }

    public bool IsFading
    {
        get
        {
            // True while the panel fader or the image fader is still mid-fade.
            return m_oFaderPanel.IsFading || m_oFaderImage.IsFading || m_oFaderImage.IsFading;
        }
    }

    public float FadeTime
    {
        get
        {
            return m_fFadeTime;
        }
    }
}
