/*
 * Hides this object's renderer and the listed objects while god mode is active and restores them
 * when it ends. A game start turns the renderer back on. Handlers subscribe to MaskManager and
 * GameManager events while enabled, and each handler first calls the BaseComponent version.
 */
using UnityEngine;

public class HideInGodState : BaseComponent
{
    [SerializeField]
    private GameObject[]        m_aoObjectsToHide;
    [SerializeField]
    private Moon                m_oMoon;
    [SerializeField]
    private bool                m_bVisibleOnlyWithSun = false;

    /// <summary>
    /// Optional; without a Renderer, only the renderer toggles are skipped.
    /// </summary>
    private Renderer            m_oRenderer;

    protected override void Awake()
    {
        base.Awake();
        
        m_oRenderer = this.GetComponent<Renderer>();
    }

    protected override void OnEnable()
    {
        MaskManager.OnGodModeStarted += GodModeStarted;
        MaskManager.OnGodModeFinished += GodModeFinished;
        GameManager.OnGameStarted += GameStarted;
    }

    protected override void OnDisable()
    {
        MaskManager.OnGodModeStarted -= GodModeStarted;
        MaskManager.OnGodModeFinished -= GodModeFinished;
        GameManager.OnGameStarted -= GameStarted;
    }


    protected override void GameStarted()
    {
        base.GameStarted();

        if(m_oRenderer != null)
        {
            m_oRenderer.enabled = true;
        }
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();

        if(m_oRenderer != null)
        {
            m_oRenderer.enabled = false;
        }

        // Null entries are skipped, but the array itself must be assigned.
        for(int i = 0; i < m_aoObjectsToHide.Length; ++i)
        {
            if(m_aoObjectsToHide[i] != null)
            {
                m_aoObjectsToHide[i].SetActive(false);
            }
        }
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();
        // With m_bVisibleOnlyWithSun set and the moon visible, everything stays hidden after god
        // mode ends. The renderer then stays off until the next game start re-enables it, and the
        // listed objects stay inactive.
        if (m_bVisibleOnlyWithSun == true && m_oMoon != null && m_oMoon.IsVisible == true)
        {
            return;
        }

        if(m_oRenderer != null)
        {
            m_oRenderer.enabled = true;
        }

        for(int i = 0; i < m_aoObjectsToHide.Length; ++i)
        {
            if(m_aoObjectsToHide[i] != null)
            {
                m_aoObjectsToHide[i].SetActive(true);
            }
        }
    }

}
