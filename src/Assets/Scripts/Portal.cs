using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class Portal : BaseComponent
{
    [SerializeField]
    private LayerMask m_iPortalLayer;
    [SerializeField]
    private Portal m_oNewMoonPortal;
    [SerializeField]
    private Portal m_oWaxingMoonPortal;
    [SerializeField]
    private Portal m_oFullMoonPortal;
    [SerializeField]
    private Portal m_oWaningMoonPortal;
    [SerializeField]
    private Transform m_oPointToReach;
    [SerializeField]
    private ParticleSystem m_oNewMoonFX;
    [SerializeField]
    private ParticleSystem m_oWaxingMoonFX;
    [SerializeField]
    private ParticleSystem m_oFullMoonFX;
    [SerializeField]
    private ParticleSystem m_oWaningMoonFX;
    [SerializeField]
    private ParticleSystem m_oMoonGateFX;
    [SerializeField]
    private bool m_bChangeLevelPortal = false;
    [SerializeField]
    private string m_sNextLevelForTeleport = string.Empty;
    [SerializeField]
    private string m_sNextLevelSpawnPoint = string.Empty;
    [SerializeField]
    private Moon m_oMoon;
    [SerializeField]
    private SecretArea m_oSecretArea;

    private bool m_bMoonActive = false;
    private Renderer m_oParticleRenderer;

    private ParticleSystem m_oCurrentMoonFX;
    private Portal m_oCurrentPortal;

    protected override void Awake()
    {
        base.Awake();
        if (m_oMoon == null)
        {
            Debug.LogError("Moon not linked in Portal " + name);
            m_oMoon = FindObjectOfType<Moon>();
        }
        if (m_oMoonGateFX != null)
        {
            m_oParticleRenderer = m_oMoonGateFX.GetComponent<Renderer>();
        }
    }

    protected override void Start()
    {
        base.Start();

        if (m_bChangeLevelPortal)
        {
            m_oMoonGateFX.Play(true);
        }
    }

    protected override void OnEnable()
    {
        if (m_bChangeLevelPortal)
        {
            return;
        }
        if (m_oMoon == null)
        {
            m_oMoon = FindObjectOfType<Moon>();
        }
        if (m_oMoon != null)
        {
            m_oMoon.OnPhaseChanged += MoonPhaseChanged;
            m_oMoon.OnMoonShow += MoonShowed;
            m_oMoon.OnMoonHide += MoonHided;
        }
        else
        {
            Debug.LogError("No moon in the level, needed for MoonMovingPlatform");
        }
    }

    protected override void OnDisable()
    {
        if (m_bChangeLevelPortal)
        {
            return;
        }
        if (m_oMoon != null)
        {
            m_oMoon.OnPhaseChanged -= MoonPhaseChanged;
            m_oMoon.OnMoonShow -= MoonShowed;
            m_oMoon.OnMoonHide -= MoonHided;
        }
    }

    public void EnterIntoThePortal()
    {
        if (m_oSecretArea != null)
        {
            m_oSecretArea.FadeIn();
        }
    }

    public void ExitFromThePortal()
    {
        if (m_oSecretArea != null)
        {
            m_oSecretArea.FadeOut();
        }
    }

    private void MoonPhaseChanged(Moon.eMoonPhase eNewMoonPhase)
    {
        if (m_oCurrentMoonFX != null)
        {
            m_oCurrentMoonFX.Stop(true);

            if (!m_oParticleRenderer.isVisible)
            {
                m_oCurrentMoonFX.Clear();
            }
        }

        switch (eNewMoonPhase)
        {
            case Moon.eMoonPhase.NEW:
                m_oCurrentPortal = m_oNewMoonPortal;
                m_oCurrentMoonFX = m_oNewMoonFX;
                break;
            case Moon.eMoonPhase.WAXING:
                m_oCurrentPortal = m_oWaxingMoonPortal;
                m_oCurrentMoonFX = m_oWaxingMoonFX;
                break;
            case Moon.eMoonPhase.FULL:
                m_oCurrentPortal = m_oFullMoonPortal;
                m_oCurrentMoonFX = m_oFullMoonFX;
                break;
            case Moon.eMoonPhase.WANING:
                m_oCurrentPortal = m_oWaningMoonPortal;
                m_oCurrentMoonFX = m_oWaningMoonFX;
                break;
        }

        if (m_oCurrentMoonFX != null && m_oCurrentMoonFX.gameObject.activeInHierarchy)
        {
            m_oCurrentMoonFX.Play(true);
        }

        if (m_oCurrentPortal != null)
        {
            m_oMoonGateFX.Play(true);
        }
        else
        {
            m_oMoonGateFX.Stop(true);

            if (!m_oParticleRenderer.isVisible)
            {
                m_oMoonGateFX.Clear();
            }
        }
    }

    private void MoonShowed()
    {
        m_bMoonActive = true;
        MoonPhaseChanged(m_oMoon.CurrentPhase);
    }

    private void MoonHided()
    {
        m_bMoonActive = false;
        if (m_oCurrentMoonFX != null)
        {
            m_oCurrentMoonFX.Stop(true);
        }
        if (m_oMoonGateFX != null)
        {
            m_oMoonGateFX.Stop(true);
        }
    }

    public bool CanBeUsed()
    {
        return (m_bChangeLevelPortal || (m_bMoonActive && m_oCurrentPortal != null));
    }

    public Vector3 PointToReach
    {
        get { return m_oPointToReach.position; }
    }

    public bool IsChangeLevelPortal
    {
        get { return m_bChangeLevelPortal; }
    }

    public string LevelToLoadFromPortal
    {
        get { return m_sNextLevelForTeleport; }
    }

    public string LevelToLoadSpawnPoint
    {
        get { return m_sNextLevelSpawnPoint; }
    }

    public Portal DestinationPortal
    {
        get { return m_oCurrentPortal; }
    }
 
}
