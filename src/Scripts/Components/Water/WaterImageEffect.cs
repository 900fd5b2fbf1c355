/*
 * Camera image effect that blits the screen through a material whose _OriginalRender texture is
 * filled by a second camera at reduced resolution, scrolling the _Refraction offset each frame.
 * Start turns the component off when image effects are unsupported or quality is below the
 * minimum, and otherwise leaves it off unless it is flagged to begin on. EnableEffect and
 * DisableEffect switch both cameras at runtime, and Update rebuilds the texture whenever the
 * second camera has no target.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class WaterImageEffect : MonoBehaviour
{

    private const int mk_iHighQualityTextureFactor = 2;
    private const int mk_iLowTextureFactor = 2;
    private RenderTexture m_oRenderTexture;
    private Vector2 m_vRefractionScrollPosition;
    public Vector2 m_vRefractionScrollSpeed;
    public Material m_Material;
    public Camera m_oSecondCamera;
    public GameObject m_oPlane;
    [SerializeField]
    private bool m_bEnabledAtBegin;
    [SerializeField]
    private bool m_bUseEffect = true;
    [SerializeField]
    private LantaRa.QualityLevel m_eMinWaterQualityLevel = LantaRa.QualityLevel.BASE;

    protected virtual void Start()
    {
        if (!SystemInfo.supportsImageEffects || LantaRa.Quality.QualityLevel < m_eMinWaterQualityLevel)
        {
            enabled = false;
            return;
        }

        m_vRefractionScrollPosition = Vector2.zero;
        
        m_oSecondCamera.gameObject.SetActive(m_bUseEffect);

        SetupTextures();

        if (!m_bEnabledAtBegin)
        {
            enabled = false;
            m_oSecondCamera.enabled = false;
        }
        
    }



    private void SetupTextures()
    {
        // Both factors are 2, so either branch halves each side: 1920x1080 gives a 960x540 texture
        // with a 16-bit depth buffer.
        int textureFactor = LantaRa.Quality.QualityLevel == LantaRa.QualityLevel.HIGH ? mk_iHighQualityTextureFactor : mk_iLowTextureFactor;
        m_oRenderTexture = new RenderTexture(Screen.width / textureFactor, Screen.height / textureFactor, 16);

        if (m_bUseEffect)
        {
            m_oSecondCamera.targetTexture = null;
            m_oSecondCamera.targetTexture = m_oRenderTexture;
        }

        m_Material.SetTexture("_OriginalRender", m_oRenderTexture);

        if (m_oPlane != null)
        {
            m_oPlane.GetComponent<Renderer>().sharedMaterial.mainTexture = m_oRenderTexture;
        }
    }

    public void EnableEffect()
    {
        if (LantaRa.Quality.QualityLevel >= m_eMinWaterQualityLevel)
        {
            enabled = true;
            m_oSecondCamera.enabled = m_bUseEffect;
        }
    }

    public void DisableEffect()
    {
        enabled = false;
        m_oSecondCamera.enabled = false;
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.None;
    }

    protected virtual void OnDestroy()
    {
        if (m_oRenderTexture != null)
        {
            DestroyImmediate(m_oRenderTexture);
            m_oRenderTexture = null;
            m_oSecondCamera.targetTexture = null;
        }
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (m_bUseEffect && m_oRenderTexture != null)
        {
            // The offset keeps growing without wrapping: a speed of (0.1, 0) for 10 s gives (1,
            // 0).
            m_vRefractionScrollPosition += (m_vRefractionScrollSpeed * Time.deltaTime);
            m_Material.SetTextureOffset("_Refraction", m_vRefractionScrollPosition);

            Graphics.Blit(source, destination, m_Material);
            // Tells Unity the second camera's texture need not be kept once the blit has used it.
            m_oRenderTexture.DiscardContents();
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }

    private void Update()
    {
        // Covers a target cleared elsewhere, so the second camera keeps feeding the material.
        if (m_bUseEffect && m_oSecondCamera.targetTexture == null)
        {
            SetupTextures();
        }
    }

}
