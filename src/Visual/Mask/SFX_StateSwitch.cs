/*
 * Keeps a particle effect's material and start color in step with god mode, reading MaskManager
 * through the assigned Keeper. On each enable it subscribes to the mode events and applies the
 * current state at once, so an effect enabled during god mode starts with god visuals. Material
 * switching and color switching can each be turned off.
 */
using UnityEngine;
public class SFX_StateSwitch : MonoBehaviour {

    [SerializeField]
    private Material      m_mHumanMat;
    [SerializeField]
    private Material      m_mGodMat;
    [SerializeField]
    private Color         m_cHumanCol;
    [SerializeField]
    private Color         m_cGodCol;
    [SerializeField]
    private Keeper              m_kKeeper;

    [SerializeField]
    private bool        m_bSwitchMaterial = true;
    [SerializeField]
    private bool        m_bSwitchColor = true;

    protected void Start()
    {
        // Only reports a missing system; the later switches still look it up and depend on it
        // being present.
        if (GetComponent<ParticleSystem>() == null)
        {
            Debug.LogError("SFX_StateSwitch - GameObject: " + gameObject.name + " has no Particle System attached.");
        }
    }

    protected void OnEnable()
    {
        MaskManager.OnGodModeStarted += GodModeStarted;
        MaskManager.OnGodModeFinished += GodModeFinished;

        if (MaskManager.IsInGodState == true)
        {
            SetGod();
        }
        else
        {
            SetHuman();
        }
    }

    protected void OnDisable()
    {
        MaskManager.OnGodModeStarted -= GodModeStarted;
        MaskManager.OnGodModeFinished -= GodModeFinished;
    }

    protected void GodModeStarted()
    {
        SetGod();
    }

    protected void GodModeFinished()
    {
        SetHuman();
    }
    
    protected void SetHuman()
    {
        if (m_bSwitchMaterial)
        {
            // Setting material rather than sharedMaterial gives this renderer its own material
            // instance.
            GetComponent<ParticleSystem>().GetComponent<Renderer>().material = m_mHumanMat;
        }
        if (m_bSwitchColor)
        {
            GetComponent<ParticleSystem>().startColor = m_cHumanCol;
        }
    }

    protected void SetGod()
    {
        if (m_bSwitchMaterial)
        {
            GetComponent<ParticleSystem>().GetComponent<Renderer>().material = m_mGodMat;
        }
        if (m_bSwitchColor)
        {
            GetComponent<ParticleSystem>().startColor = m_cGodCol;
        }
    }
    /// <summary>
    /// Resolved through m_kKeeper on every access, so the Keeper must be assigned before OnEnable
    /// runs.
    /// </summary>
    protected MaskManager MaskManager
    {
        get
        {
            return m_kKeeper.MaskManager;
        }
    }
}
