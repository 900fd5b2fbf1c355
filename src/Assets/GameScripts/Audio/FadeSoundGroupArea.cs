/*
 * Fades a named sound group when the object's trigger reports a tramp entering or leaving. Awake
 * adds a TriggeredByTramp component, and OnEnable and OnDisable attach and detach the enter and
 * exit handlers together with the game-restart handler. With m_bFadeInOutOnTrigger off, entering
 * fades to m_fFadeToVolume and leaving does nothing; with it on, entering fades to full volume and
 * leaving fades to silence.
 */
using UnityEngine;

public class FadeSoundGroupArea : BaseComponent
{
    [SerializeField]
    private string m_sSpundToPlay = string.Empty;

    [SerializeField]
    private float m_fFadeToVolume = 1.0f;

    [SerializeField]
    private float m_fFadeTime = 1.0f;

    [SerializeField]
    private bool m_bFadeInOutOnTrigger = false;

    [SerializeField]
    private bool m_bDebug = false;

    private TriggeredByTramp m_oTriggeredByTramp = null;

    protected override void Awake()
    {
        base.Awake();

        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
    }

    protected override void OnEnable()
    {
        GameManager.OnGameRestarted += GameRestarted;
        m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
        m_oTriggeredByTramp.OnTriggerTrampExit += TrampExit;
    }

    protected override void OnDisable()
    {
        GameManager.OnGameRestarted -= GameRestarted;
        m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
        m_oTriggeredByTramp.OnTriggerTrampExit -= TrampExit;
    }

    private void TrampEnter()
    {
        // An empty sound name turns the area off.
        if (m_sSpundToPlay != string.Empty)
        {
            if (!m_bFadeInOutOnTrigger)
            {
                AudioManager.FadeToVolume(m_sSpundToPlay, m_fFadeToVolume, m_fFadeTime);
            }
            else
            {
                AudioManager.FadeToVolume(m_sSpundToPlay, 1.0f, m_fFadeTime);
            }
        }
    }

    private void TrampExit()
    {
        if (m_sSpundToPlay != string.Empty && m_bFadeInOutOnTrigger)
        {
            AudioManager.FadeToVolume(m_sSpundToPlay, 0.0f, m_fFadeTime);
        }
    }

    protected override void GameRestarted()
    {

    }
}
