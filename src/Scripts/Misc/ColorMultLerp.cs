/*
 * Animates the _MultColor shader property of one skinned mesh's material from the color it shows
 * now toward a target color over a set time. StartMultEffect stores the start color, target and
 * duration. On each unpaused frame, Update advances the timer and writes the interpolated color.
 * Once the duration passes, it writes the exact target and stops; Pause keeps the elapsed time.
 */
using UnityEngine;
/// <summary>
/// Class to multiply a material to a  color over time.
/// </summary>
public class ColorMultLerp : MonoBehaviour
{
    //Can't use logger here due to circular references when calling methods from Utils inside Logger.
    #region GENERAL
    [Header("Setup")]
    [SerializeField]
    private     SkinnedMeshRenderer     m_oTargetRenderer;
    private     Color                   m_cTargetColor                = Color.white;         //Usually it's the shader's multcolor.
    /// <summary>
    /// Start color of the running lerp, read from the material by StartMultEffect so a new effect
    /// begins from what is on screen.
    /// </summary>
    private     Color                   m_cCurrentColor               = Color.white;
    /// <summary>
    /// Progress of the current effect from 0 to 1; it stays at 1 after an effect ends.
    /// </summary>
    private     float                   m_fCurrentRatio;
    private     float                   m_fCurrentTime;
    private     float                   m_fTargetTime;
    private     bool                    m_bEnabled;
    private     int                     m_iColorHash;
    private     Material                m_oTargetMaterial;
    private     bool                    m_bPaused;
    //--------------------------------------------------------------------------------------------
    #endregion
    #region PROPERTIES
    #endregion
    #region EVENTS
    #endregion
    #region UNITY_METHODS
    //--------------------------------------------------------------------------------------
    private void Awake()
    {
        m_iColorHash = Shader.PropertyToID("_MultColor");
        m_oTargetMaterial = m_oTargetRenderer.material;
    }
    //--------------------------------------------------------------------------------------
    private void Update()
    {
        if (m_bEnabled && !m_bPaused)
        {
            m_fCurrentTime += Time.deltaTime;
            // Past the duration the exact target is written, so the effect doesn't stop short of
            // it, and the effect switches itself off.
            if (m_fCurrentTime > m_fTargetTime)
            {
                m_fCurrentRatio = 1f;
                m_oTargetMaterial.SetColor(m_iColorHash, m_cTargetColor);
                m_bEnabled = false;
            }
            else
            {
                // For example, 0.5 s elapsed of a 2 s effect gives 0.25, a quarter of the way to
                // the target color.
                m_fCurrentRatio = m_fCurrentTime / m_fTargetTime;
                Color cAux = Color.Lerp(m_cCurrentColor, m_cTargetColor, m_fCurrentRatio);
                m_oTargetMaterial.SetColor(m_iColorHash, cAux);
            }
        }
    }
    #endregion
    #region PRIVATE_METHODS
    #endregion
    #region PUBLIC_METHODS
    public void StartMultEffect(float fTargetTime, Color cTargetMultColor, bool bReset = false)
    {
        m_bEnabled = true;
        m_fCurrentTime = 0;
        // An effect started while another is part-way gets a duration scaled by that progress: a 2
        // s request at ratio 0.4 runs 0.8 s. With bReset, or a ratio of 0 or 1, it gets the full
        // time.
        if (!bReset && m_fCurrentRatio != 0f && m_fCurrentRatio != 1f)
        {
            m_fTargetTime = fTargetTime * m_fCurrentRatio; //To continue lerping in case a 2n effect overlaps with the first effect. 
        }
        else
        {
            m_fTargetTime = fTargetTime;
        }
        m_cCurrentColor = m_oTargetMaterial.GetColor(m_iColorHash);
        m_cTargetColor = cTargetMultColor;
    }

    public Color GetCurrentColor()
    {
        return m_oTargetMaterial.GetColor(m_iColorHash);
    }

    public void Pause()
    {
        m_bPaused = true;
    }

    public void UnPause()
    {
        m_bPaused = false;
    }
    #endregion
    #region MEMBER_CLASSES
    //--------------------------------------------------------------------------------------------
    #endregion
}
