/*
 * Pushes a fixed set of materials through the renderer once at start-up. Start walks the shared
 * materials of the listed renderers and both material sets of each GraphicStateSwitch, reading the
 * main texture of any material that has one. It then parks Camera.main at a configured spot, with
 * this object 20 units further along world z, and renders three frames: normal materials, god
 * materials, then normal again. Afterwards the camera goes back to where it was, and in play mode
 * the object turns itself off.
 */
using UnityEngine;

/// <summary>
/// Because of this attribute Start also runs in the editor; only the final deactivation is limited
/// to play mode.
/// </summary>
[ExecuteInEditMode]
public class AntiShaderBug : MonoBehaviour
{
    [SerializeField]
    private Renderer[] m_aoRenderers;

    [SerializeField]
    private GraphicStateSwitch[] m_aoGSS;

    [SerializeField]
    private Vector3 m_vOutCameraPosition;

    void Start()
    {
        if (m_aoRenderers != null)
        {
            for (int i = 0; i < m_aoRenderers.Length; ++i)
            {
                if (m_aoRenderers[i] != null && m_aoRenderers[i].sharedMaterials != null)
                {
                    for (int j = 0; j < m_aoRenderers[i].sharedMaterials.Length; ++j)
                    {
                        if (m_aoRenderers[i].sharedMaterials[j] != null)
                        {
                            // HasProperty is checked first so mainTexture is read only on
                            // materials that declare _MainTex.
                            if (m_aoRenderers[i].sharedMaterials[j].HasProperty("_MainTex") && m_aoRenderers[i].sharedMaterials[j].mainTexture != null)
                            {
                                int size = m_aoRenderers[i].sharedMaterials[j].mainTexture.width;
                            }
                        }
                    }
                }
            }
        }

        // Both material sets of each switch are walked the same way as the renderers above.
        if (m_aoGSS != null)
        {
            for (int i = 0; i < m_aoGSS.Length; ++i)
            {
                if (m_aoGSS[i] != null)
                {
                    if (m_aoGSS[i].NormalStateMaterials != null)
                    {
                        for (int j = 0; j < m_aoGSS[i].NormalStateMaterials.Length; ++j)
                        {
                            if (m_aoGSS[i].NormalStateMaterials[j] != null)
                            {
                                if (m_aoGSS[i].NormalStateMaterials[j].HasProperty("_MainTex") && m_aoGSS[i].NormalStateMaterials[j].mainTexture != null)
                                {
                                    int size = m_aoGSS[i].NormalStateMaterials[j].mainTexture.width;
                                }
                            }
                        }
                    }

                    if (m_aoGSS[i].GodStateMaterials != null)
                    {
                        for (int j = 0; j < m_aoGSS[i].GodStateMaterials.Length; ++j)
                        {
                            if (m_aoGSS[i].GodStateMaterials[j] != null)
                            {
                                if (m_aoGSS[i].GodStateMaterials[j].HasProperty("_MainTex") && m_aoGSS[i].GodStateMaterials[j].mainTexture != null)
                                {
                                    int size = m_aoGSS[i].GodStateMaterials[j].mainTexture.width;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Camera.main is moved for the renders, so its position is cached here and put back after
        // the last render.
        Vector3 vCachedCameraPosition = Camera.main.transform.position;
        Camera.main.transform.position = m_vOutCameraPosition;
        Vector3 vPosition = m_vOutCameraPosition;
        // The object sits 20 units further along world z than the camera spot, e.g. a spot of (0,
        // 100, 0) places it at (0, 100, 20).
        vPosition.z += 20.0f;
        transform.position = vPosition;

        // Canvases are brought up to date before each render that shows the normal materials.
        Canvas.ForceUpdateCanvases();
        Camera.main.Render();
        
        // Only switches with god materials are switched, and the same filter is used when
        // switching back below.
        if (m_aoGSS != null)
        {
            for (int j = 0; j < m_aoGSS.Length; ++j)
            {
                if (m_aoGSS[j] != null && m_aoGSS[j].GodStateMaterials != null)
                    m_aoGSS[j].SwitchToGodMaterial();
            }
        }
        // This second render draws the god materials.
        Camera.main.Render();

        if (m_aoGSS != null)
        {
            for (int j = 0; j < m_aoGSS.Length; ++j)
            {
                if (m_aoGSS[j] != null && m_aoGSS[j].GodStateMaterials != null)
                    m_aoGSS[j].SwitchToHumanMaterial();
            }
        }
        Canvas.ForceUpdateCanvases();
        Camera.main.Render();
        Camera.main.transform.position = vCachedCameraPosition;

        if (Application.isPlaying)
        {
            gameObject.SetActive(false);
        }
    }
}
