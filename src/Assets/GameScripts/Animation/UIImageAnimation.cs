/*
 * Animates a UI Image by swapping its sprite each frame and resizing its RectTransform, so every
 * sprite keeps the same on-screen scale. Awake takes the frame count from the sprite array, finds
 * the Image if none is set, and precomputes one sizeDelta per sprite; ToFrame only looks these up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LantaRa
{
    public class UIImageAnimation : BaseAnimation
    {
        #region Private variables

        [SerializeField, HideInInspector]
        private Image m_kImage;

        [SerializeField]
        private Sprite[] m_aSprites;

        #endregion

        #region Private variables

        private Vector2 m_vOriginalSize;
        private Vector2[] m_avSizeDeltas;

        #endregion

        #region Monobehaviour methods

        protected override void Awake()
        {
            base.Awake();

            if(m_aSprites != null)
            {
                m_iFramesCount = m_aSprites.Length;

                if(m_kImage == null)
                {
                    m_kImage = GetComponent<Image>();
                }
            }

            m_vOriginalSize = new Vector2(m_kImage.rectTransform.rect.width, m_kImage.rectTransform.rect.height);

            // Scale is the Image rect divided by a reference sprite's pixel size: the first
            // sprite, or the one whose name matches the Image's current sprite. Example: a 200×100
            // rect showing a 100×50 sprite gives scale 2, so a 60×40 frame gets 120×80.
            Vector2 vSizeDeltaRelative = new Vector2(m_vOriginalSize.x / m_aSprites[0].rect.width, m_vOriginalSize.y / m_aSprites[0].rect.height);

            foreach(Sprite kSprite in m_aSprites)
            {
                if(m_kImage.sprite != null && kSprite.name == m_kImage.sprite.name)
                {
                    vSizeDeltaRelative = new Vector2(m_vOriginalSize.x / kSprite.rect.width, m_vOriginalSize.y / kSprite.rect.height);
                }
            }

            m_avSizeDeltas = new Vector2[m_aSprites.Length];

            for(int i = 0; i < m_aSprites.Length; i++)
            {
                m_avSizeDeltas[i] = new Vector2(m_aSprites[i].rect.width * vSizeDeltaRelative.x, m_aSprites[i].rect.height * vSizeDeltaRelative.y);
            }
        }

	    #endregion

        #region Public methods

        public override void ToFrame(int iFrame)
        {
            // Out-of-range indices are ignored, leaving the current sprite shown.
            if(m_kImage != null && m_aSprites != null && m_iFramesCount > iFrame && iFrame >= 0)
            {
                m_kImage.sprite = m_aSprites[iFrame];
                m_kImage.rectTransform.sizeDelta = m_avSizeDeltas[iFrame];
            }
        }
     
        #endregion
    }
}
