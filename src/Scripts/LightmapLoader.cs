/*
 * Swaps scene lighting between a human set and a god set as god mode starts or finishes: baked
 * lightmaps, two light root objects, and ambient color and intensity. Awake builds LightmapData
 * arrays from the assigned textures once and then applies the human set, so the scene starts in
 * human lighting. Light roots are toggled only when both are assigned, and ambient values are
 * applied only when the chosen color is not black.
 */
using UnityEngine;

public class LightmapLoader : BaseComponent
{
    [SerializeField]
    private GameObject              m_oHumanLights;
    [SerializeField]
    private GameObject              m_oGodLights;

    [SerializeField]
    private Texture2D[]              m_atxtGodLightMaps;
    [SerializeField]
    private Texture2D[]              m_atxtHumanLightMaps;

    [SerializeField]
    private float                   m_fHumanAmbientIntesity; 
    [SerializeField]
    private float                   m_fGodAmbientIntesity;

    [SerializeField]
    private Color                   m_cHumanAmbientColor = Color.black;
    [SerializeField]
    private Color                   m_cGodAmbientColor = Color.black;

    /// <summary>
    /// Built once by CreateLightMapsData; each entry carries only its far lightmap texture.
    /// </summary>
    LightmapData[]                  m_aoGodLightMaps;
    LightmapData[]                  m_aoHumanLightMaps;

    protected override void Awake()
    {
        base.Awake();

        CreateLightMapsData();

        // Called directly so human lighting is in place at startup, independent of any event.
        GodModeFinished();

        if (m_cHumanAmbientColor != Color.black)
        {
            RenderSettings.ambientLight = m_cHumanAmbientColor;
            RenderSettings.ambientIntensity = m_fHumanAmbientIntesity;
        }
    }

    protected override void OnEnable()
    {
        MaskManager.OnGodModeStarted += GodModeStarted;
        MaskManager.OnGodModeFinished += GodModeFinished;
    }

    protected override void OnDisable()
    {
        MaskManager.OnGodModeStarted -= GodModeStarted;
        MaskManager.OnGodModeFinished -= GodModeFinished;
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();

        // Assigning replaces the whole scene lightmap list; a renderer's lightmap index points
        // into whichever array is current.
        if(m_aoGodLightMaps != null)
        {
            LightmapSettings.lightmaps = m_aoGodLightMaps;
        }


        if ( m_oGodLights != null  &&  m_oHumanLights != null  )
        {
            m_oHumanLights.SetActive (false);
            m_oGodLights.SetActive (true);
        }

        // Black acts as the unset value, so pure black ambient light cannot be applied through
        // this component.
        if (m_cGodAmbientColor != Color.black)
        {
            RenderSettings.ambientLight = m_cGodAmbientColor;
            RenderSettings.ambientIntensity = m_fGodAmbientIntesity;
        }


    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();

        if(m_aoHumanLightMaps != null)
        {
            LightmapSettings.lightmaps = m_aoHumanLightMaps;
        }

        if ( m_oGodLights != null  &&  m_oHumanLights != null   )
        {
            m_oHumanLights.SetActive (true);
            m_oGodLights.SetActive (false);
        }

        if (m_cHumanAmbientColor != Color.black)
        {
            RenderSettings.ambientLight = m_cHumanAmbientColor;
            RenderSettings.ambientIntensity = m_fHumanAmbientIntesity;
        }

    }

    private void CreateLightMapsData()
    {
        // If either array already exists, nothing is rebuilt.
        if(m_aoHumanLightMaps != null || m_aoGodLightMaps != null)
        {
            return;
        }

        // Both texture arrays must be assigned. An empty one yields an empty list that clears the
        // scene's lightmaps when applied.
        m_aoHumanLightMaps = new LightmapData[m_atxtHumanLightMaps.Length];
        m_aoGodLightMaps = new LightmapData[m_atxtGodLightMaps.Length];

        for(int i = 0; i < m_atxtHumanLightMaps.Length; ++i)
        {
            m_aoHumanLightMaps[i] = new LightmapData();
            m_aoHumanLightMaps[i].lightmapFar = m_atxtHumanLightMaps[i];
        }
        for(int i = 0; i < m_atxtGodLightMaps.Length; ++i)
        {
            m_aoGodLightMaps[i] = new LightmapData();
            m_aoGodLightMaps[i].lightmapFar = m_atxtGodLightMaps[i];
        }
    }
}
