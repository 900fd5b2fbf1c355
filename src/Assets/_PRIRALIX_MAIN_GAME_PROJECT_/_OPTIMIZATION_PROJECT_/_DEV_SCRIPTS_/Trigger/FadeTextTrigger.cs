/*
 * Fades UI Text and Image alpha between zero and each element's starting alpha, started either by
 * a layer trigger on this object or by a call to Fade. Fade sets the start alpha and raises flags
 * that Update advances: first an optional delay, then a linear fade over m_fFadeTime. When the
 * fade ends, OnFinishFade is raised, and a once-only fade with a save name and no reference
 * progression writes a saved flag. On later loads, a completed once-only fade-in is jumped
 * straight to its end, whether it is recorded by that saved flag or by a fired reference spawn
 * point. Respawn and restart can return the elements to their start state.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeTextTrigger : GameComponent
{
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    [SerializeField]
    private Text[] m_aoTextToFade;
    [SerializeField]
    private Image[] m_aoImageToFade;
    [SerializeField]
    private bool m_bFadeIn = true;
    [SerializeField]
    private float m_fFadeDelay;
    [SerializeField]
    private float m_fFadeTime = 1f;
    [SerializeField]
    private bool m_bResetAtBegin;
    [SerializeField]
    private bool m_bReset = true;
    [SerializeField]
    private bool m_bExecuteOnce = true;
    [SerializeField]
    private bool m_bDebug;
    [SerializeField]
    private string m_sSaveName = string.Empty;
    [SerializeField]
    private BasedOnSpawnPoint m_oReferenceProgression;
    [SerializeField]
    private bool m_bSaveAtNextSpawnPoint;

    private bool m_bFading;
    private bool m_bFadeDone;
    private bool m_bFadedOnLastSpawnPoint;
    /// <summary>
    /// True only when this GameObject has a Collider; otherwise nothing subscribes and the fade
    /// starts only through Fade.
    /// </summary>
    private bool m_bUseCollisionTrigger;
    private bool m_bWaitingForDelay;
    private float m_fFadeElapsedTime;
    private float m_fFadeDelayElapsed;
    /// <summary>
    /// Texts come first, then images offset by the text count. Example: 2 texts and 3 images give 5
    /// entries, with image 0 at index 2.
    /// </summary>
    private float[] m_afOriginalAlphaValue;
    private TriggeredByLayerNoStay m_oTriggeredByTramp;

    /// <summary>
    /// Cleared by ResetObjects, so listeners must subscribe again after a reset.
    /// </summary>
    public System.Action OnFinishFade;

    protected override void Awake()
    {
        base.Awake();
        if (gameObject.GetComponent<Collider>() != null)
        {
            m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
            m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);
            m_bUseCollisionTrigger = true;
        }
        Vector3 v3Pos = transform.position;
        v3Pos.z = 0;
        transform.position = v3Pos;

        m_afOriginalAlphaValue = new float[m_aoTextToFade.Length + m_aoImageToFade.Length];
        for (int i = 0; i < m_aoTextToFade.Length; i++)
        {
            m_afOriginalAlphaValue[i] = m_aoTextToFade[i].color.a;
        }
        int iOffset = m_aoTextToFade.Length;
        for (int i = 0; i < m_aoImageToFade.Length; i++)
        {
            m_afOriginalAlphaValue[i + iOffset] = m_aoImageToFade[i].color.a;
        }
    }

    protected override void Start()
    {
        base.Start();
        // Puts the elements at the fade's start: zero alpha for a fade-in, original alpha for a
        // fade-out.
        if (m_bResetAtBegin)
        {
            Color c;
            for (int i = 0; i < m_aoTextToFade.Length; i++)
            {
                c = m_aoTextToFade[i].color;
                c.a = m_afOriginalAlphaValue[i] * (m_bFadeIn ? 0f : 1f);
                m_aoTextToFade[i].color = c;
            }
            int iOffset = m_aoTextToFade.Length;
            for (int i = 0; i < m_aoImageToFade.Length; i++)
            {
                c = m_aoImageToFade[i].color;
                c.a = m_afOriginalAlphaValue[i + iOffset] * (m_bFadeIn ? 0f : 1f);
                m_aoImageToFade[i].color = c;
            }
        }

        // Requires m_oReferenceProgression to be assigned when m_bSaveAtNextSpawnPoint is set.
        // Calling Fade and then FadeToEnd completes the fade in one frame and fires OnFinishFade.
        if( (m_bSaveAtNextSpawnPoint && m_bExecuteOnce && m_bFadeIn && m_oReferenceProgression.IsSpawnPointFired) ||
            (m_bExecuteOnce && m_bFadeIn && m_sSaveName != string.Empty && LantaRa.SaveLoad.GetInt(m_sSaveName, 0) == 1) )
        { // si on a deja fait le fade il y a plus d'un level on le fait d'office
            Fade();
            FadeToEnd();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_bUseCollisionTrigger)
            m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (m_bUseCollisionTrigger)
            m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
    }

    protected override void Update()
    {
        base.Update();

        if (!Paused)
        {
            // The frame in which the delay passes m_fFadeDelay only clears the flag; fading
            // advances from the next frame, with m_fFadeElapsedTime still at zero.
            if (m_bWaitingForDelay)
            {
                m_fFadeDelayElapsed += Time.deltaTime;
                if (m_fFadeDelayElapsed > m_fFadeDelay)
                {
                    m_bWaitingForDelay = false;
                }
            }
            else if (m_bFading)
            {
                UpdateFading();
            }
        }
    }

    /// <summary>
    /// Derives a linear factor t from elapsed time and scales each original alpha by it. Example:
    /// m_fFadeTime 2 and elapsed 0.5 give t = 0.25, so a fade-in sets alpha to a quarter of the
    /// original and a fade-out to three quarters.
    /// </summary>
    private void UpdateFading()
    {
        m_fFadeElapsedTime += Time.deltaTime;
        float t = m_fFadeElapsedTime / m_fFadeTime;
        // Completion is handled only once, because m_bFading turns false here and Update then
        // stops calling this method.
        if (t >= 1)
        {
            t = 1;
            m_bFadeDone = true;
            m_bFading = false;
            // Only a once-only fade with a save name and no reference progression is recorded in
            // saved data, which Start and ResetObjects read back to skip the fade.
            if (m_oReferenceProgression == null && m_bExecuteOnce && m_sSaveName != string.Empty)
            {
                LantaRa.SaveLoad.SetInt(m_sSaveName, 1);
            }
            if (OnFinishFade != null)
            {
                OnFinishFade();
            }
        }
        if (!m_bFadeIn)
        {
            t = 1 - t;
        }
        
        Color c;
        for (int i = 0; i < m_aoTextToFade.Length; i++)
        {
            c = m_aoTextToFade[i].color;
            c.a = m_afOriginalAlphaValue[i] * t;
            m_aoTextToFade[i].color = c;
        }
        int iOffset = m_aoTextToFade.Length;
        for (int i = 0; i < m_aoImageToFade.Length; i++)
        {
            c = m_aoImageToFade[i].color;
            c.a = m_afOriginalAlphaValue[i + iOffset] * t;
            m_aoImageToFade[i].color = c;
        }
    }

    private void TriggerTrampEnter(GameObject oTramp)
    {
        Fade();
    }

    /// <summary>
    /// Ignored while a fade is running or after a once-only fade has finished; otherwise it
    /// restarts from the start alpha even if an earlier fade completed.
    /// </summary>
    public void Fade()
    {
        if ((m_bExecuteOnce && m_bFadeDone) || m_bFading)
        {
            return;
        }

        Color c;
        for (int i = 0; i < m_aoTextToFade.Length; i++)
        {
            c = m_aoTextToFade[i].color;
            c.a = m_afOriginalAlphaValue[i] * (m_bFadeIn ? 0f : 1f);
            m_aoTextToFade[i].color = c;
        }
        int iOffset = m_aoTextToFade.Length;
        for (int i = 0; i < m_aoImageToFade.Length; i++)
        {
            c = m_aoImageToFade[i].color;
            c.a = m_afOriginalAlphaValue[i + iOffset] * (m_bFadeIn ? 0f : 1f);
            m_aoImageToFade[i].color = c;
        }
        m_fFadeElapsedTime = 0.0f;
        m_bFading = true;

        // With no delay, the next Update starts fading at once.
        if (m_fFadeDelay > 0)
        {
            m_bWaitingForDelay = true;
            m_fFadeDelayElapsed = 0;
        }
    }

    /// <summary>
    /// Does nothing unless a fade is running. Moving elapsed time to m_fFadeTime makes UpdateFading
    /// reach t = 1 and finish, and clearing the delay flag skips any remaining wait.
    /// </summary>
    public void FadeToEnd()
    {
        if (!m_bFading)
        {
            return;
        }

        m_fFadeElapsedTime = m_fFadeTime;
        m_bWaitingForDelay = false;
        UpdateFading();
    }

    protected override void SpawnPointFired()
    {
        base.SpawnPointFired();

        // Records completion at each spawn point, so a respawn can tell whether the fade happened
        // after it.
        m_bFadedOnLastSpawnPoint = m_bFadeDone;
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        // Resets only a fade that finished after the last spawn point; a fade already done by then
        // stays in its end state.
        if (!m_bFadedOnLastSpawnPoint && m_bFadeDone && m_bReset)
        {
            ResetObjects();
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        if (m_bReset)
        {
            ResetObjects();
        }
    }

    /// <summary>
    /// Returns the elements to the start alpha and clears the fade state, then applies the
    /// skip-to-end rule from Start again, so saved once-only fade-ins stay complete.
    /// </summary>
    private void ResetObjects()
    {
        Color c;
        for (int i = 0; i < m_aoTextToFade.Length; i++)
        {
            c = m_aoTextToFade[i].color;
            c.a = m_afOriginalAlphaValue[i] * (m_bFadeIn ? 0f : 1f);
            m_aoTextToFade[i].color = c;
        }
        int iOffset = m_aoTextToFade.Length;
        for (int i = 0; i < m_aoImageToFade.Length; i++)
        {
            c = m_aoImageToFade[i].color;
            c.a = m_afOriginalAlphaValue[i + iOffset] * (m_bFadeIn ? 0f : 1f);
            m_aoImageToFade[i].color = c;
        }
        m_bFading = false;
        m_bFadeDone = false;
        m_fFadeElapsedTime = 0.0f;
        OnFinishFade = null;

        if ((m_bSaveAtNextSpawnPoint && m_bExecuteOnce && m_bFadeIn && m_oReferenceProgression.IsSpawnPointFired) ||
            (m_bExecuteOnce && m_bFadeIn && m_sSaveName != string.Empty && LantaRa.SaveLoad.GetInt(m_sSaveName, 0) == 1))
        { // si on a deja fait le fade il y a plus d'un level on le fait d'office
            Fade();
            FadeToEnd();
        }
    }

    /// <summary>
    /// Nominal seconds from Fade to completion; for example, a 0.5 s delay and a 1 s fade give 1.5.
    /// </summary>
    public float GetEndTime()
    {
        return m_fFadeDelay + m_fFadeTime;
    }

    public bool FadeFinished
    {
        get { return m_bFadeDone; }
    }
}
