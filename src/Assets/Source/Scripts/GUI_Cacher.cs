/*
 * Mirrors the progress of an ABCacher on a fill image each frame and turns on two glow objects
 * once the ratio reaches 0.33 and 0.66. Both glows are hidden only in Awake, so once lit they stay
 * on for the life of this object.
 */
using UnityEngine;

using UnityEngine.UI;

using LantaRa;
public class GUI_Cacher : MonoBehaviour
{
	#region Serialize Field

    [SerializeField]
    private ABCacher m_kCacher = null;

    [SerializeField]
    private Image m_imgFiller = null;

    [SerializeField]
    private GameObject m_oMediumGlow = null;

    [SerializeField]
    private GameObject m_oMajorGlow = null;

    #endregion

    private void Awake()
    {
        m_oMediumGlow.SetActive(false);
        m_oMajorGlow.SetActive(false);
    }

    private void Update()
    {
        m_imgFiller.fillAmount = m_kCacher.CachingRatio;

        // With a ratio of 0.5, only the medium glow is lit; reaching 0.7 also lights the major
        // one.
        if(m_oMediumGlow.activeInHierarchy == false && m_kCacher.CachingRatio >= 0.33f)
        {
            m_oMediumGlow.SetActive(true);
        }

        if(m_oMajorGlow.activeInHierarchy == false && m_kCacher.CachingRatio >= 0.66f)
        {
            m_oMajorGlow.SetActive(true);
        }
    }
}
