/*
 * Fades one UI Graphic between its authored color and a fully transparent copy over a given time,
 * with Update advancing the fade. A fade that ends transparent restores the color and deactivates
 * this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingFader : MonoBehaviour 
{
    [SerializeField]
    Graphic m_oGraphic;

    private float m_fFadeTime = 1.5f;

    private bool m_bFading;
    private float m_fTimeElapsed;

    private Color m_cOriginal;
    private Color m_cTransparent;
    private Color m_cFrom, m_cTo;

    void Awake() 
    {
        // Colors are captured in Awake, so the Graphic's color at that moment is what FadeIn
        // returns to.
        Reset();

        m_cOriginal = m_oGraphic.color;
        m_cTransparent = m_cOriginal;
        m_cTransparent.a = 0;
    }

    public void FadeIn(float fFadeTime)
    {
        if (!m_oGraphic.gameObject.activeSelf)
        {
            m_oGraphic.gameObject.SetActive(true);
        }

        m_cFrom = m_cTransparent;
        m_cTo = m_cOriginal;

        m_fFadeTime = fFadeTime;
        m_bFading = true;
        // FadeIn shows transparent at once; FadeOut sets no color, so its first Update jumps to
        // nearly the original color.
        m_oGraphic.color = m_cFrom;
    }

    public void FadeOut(float fFadeTime)
    {
        if (!m_oGraphic.gameObject.activeSelf)
        {
            m_oGraphic.gameObject.SetActive(true);
        }

        m_cFrom = m_cOriginal;
        m_cTo = m_cTransparent;

        m_fFadeTime = fFadeTime;
        m_bFading = true;
    }

    void OnDisable() 
    {
        // Disabling the object mid-fade drops the fade and leaves the Graphic at its current
        // color.
        Reset();
    }

    void Reset() 
    {
        m_bFading = false;
        m_fTimeElapsed = 0;
    }

    void Update() 
    {
        if (m_bFading)
        {
            // Uses scaled time, so while Time.timeScale is 0 a fade does not advance.
            m_fTimeElapsed += Time.deltaTime;

            // Example: a fade time of 0.3 with 0.1 s frames gives t = 0.33, 0.67, then 1;
            // Color.Lerp clamps any t above 1.
            float t = m_fTimeElapsed / m_fFadeTime;
            Color cLerp = Color.Lerp(m_cFrom, m_cTo, t);
            m_oGraphic.color = cLerp;

            if (t >= 1)
            {
                m_bFading = false;
                m_fTimeElapsed = 0;

                if(m_oGraphic.color.a <= 0)
                {
                    // Restoring the original color before deactivating leaves the Graphic visible
                    // the next time its object is shown without a fade.
                    m_oGraphic.color = m_cOriginal;
                    gameObject.SetActive(false);
                }
            }
        }
    }

    public bool IsFading
    {
        get
        {
            return m_bFading;
        }
    }

    public void TurnOff()
    {
        if(m_oGraphic.gameObject.activeSelf)
        {
            m_oGraphic.gameObject.SetActive(false);
        }
    }

    public void TurnOn()
    {
        if(!m_oGraphic.gameObject.activeSelf)
        {
            m_oGraphic.gameObject.SetActive(true);
        }
    }
}
