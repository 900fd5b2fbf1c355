/*
 * Plays a sound with a fade once a collider on layer 19 enters this object's trigger, and stops it
 * when that collider leaves. Awake adds a TriggeredByLayer filtered to that layer and an AudioFade
 * that does the playing, and fixes the sound position at the object's position plus an offset.
 * m_bPlayed keeps enter from starting the sound twice and lets exit, restart and FadeOut stop it
 * only while it is playing.
 */
using UnityEngine;

/// <summary>
/// Script to Trigger and play sounds
/// </summary>
public class PlaySoundArea : BaseComponent 
{
    [SerializeField]
    private string m_sSpundToPlay = string.Empty;

    [SerializeField]
    private float m_fMaxDistance = 0.0f;

    [SerializeField]
    private float m_fFadeInTime = 1.0f;

    [SerializeField]
    private float m_fFadeOutTime = 1.0f;

    [SerializeField]
    private Vector3 m_vPositionOffset = Vector3.zero;

    [SerializeField]
    private bool m_bDebug = false;

    private TriggeredByLayer m_oTriggeredByTramp = null;
    private Vector3 m_vPosition = Vector3.zero;
    AudioFade m_oAudioFade;

    readonly LayerMask mk_lmCharLayer = 1 << 19; // Char layer is index 19
    bool m_bPlayed = false;

    protected override void Awake()
    {
        base.Awake();
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayer>();
        m_oTriggeredByTramp.SetLayer(mk_lmCharLayer);
        m_oAudioFade = gameObject.AddComponent<AudioFade>();
        // Taken once in Awake, so the sound does not follow the object if it later moves.
        m_vPosition = transform.position + m_vPositionOffset;
    }

    protected override void OnEnable()
    {
        GameManager.OnGameRestarted += GameRestarted;
        m_oTriggeredByTramp.OnTriggerLayerEnter += TrampEnter;
        m_oTriggeredByTramp.OnTriggerLayerExit += TrampExit;
    }

    protected override void OnDisable()
    {
        GameManager.OnGameRestarted -= GameRestarted;
        m_oTriggeredByTramp.OnTriggerLayerEnter -= TrampEnter;
        m_oTriggeredByTramp.OnTriggerLayerExit -= TrampExit;
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();
        // After a spawn-point restore the sound is stopped, and a one-shot update handler restarts
        // it on the next update report, which covers a character already standing inside.
        TrampExit(null);
        m_oTriggeredByTramp.OnTriggerLayerUpdate += TrampUpdate;
    }

    private void TrampEnter(GameObject oOther)
    {
        if (!m_bPlayed && m_sSpundToPlay != string.Empty)
        {
            PlaySound();
            m_bPlayed = true;
        }
    }

    private void TrampExit(GameObject oOther)
    {
        if (m_bPlayed)
        {
            StopSound();
            m_bPlayed = false;
        }
    }

    private void TrampUpdate(GameObject oOther)
    {
        TrampEnter(null);
        // Unsubscribes itself so it runs once per restore.
        m_oTriggeredByTramp.OnTriggerLayerUpdate -= TrampUpdate;
    }

    protected override void GameRestarted()
    {
        if (m_bPlayed)
        {
            StopSound();
            m_bPlayed = false;
        }
    }

    public void FadeOut()
    {
        if (m_bPlayed)
        {
            StopSound();
            m_bPlayed = false;
        }
    }

    private void PlaySound()
    {
        m_oAudioFade.PlayAndFadeIn(m_sSpundToPlay, m_vPosition, 0.0f, m_fMaxDistance, false);
    }

    private void StopSound()
    {
        m_oAudioFade.FadeOutAndStop(0.0f);
    }
}
