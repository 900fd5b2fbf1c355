/*
 * Plays a one-time story sequence when the player character enters a trigger: text faders fade in,
 * voice-over plays, fog eases in and the character enters a cinematic. TrampEnter starts the story
 * and a skip timer; Update waits for the last fade-in text to finish, then a further delay, then
 * calls HideStory, which reverses the fog, fades texts out, restores the menu, records the chapter
 * as seen and raises OnStoryFinished. The cinematic stops a short moment after HideStory. Fog
 * easing runs through iTween callbacks sharing m_bFogFadingIn and m_fCurrentRatio, so a fade-out
 * resumes from wherever the fade-in stopped.
 */
using UnityEngine;
using LantaRa.InputSystem;

public class StoryEvent : GameComponent {

    [Header("General")]

    [SerializeField]
    private StoryChapterName m_eName;

    [SerializeField]
    private GameObject[] m_aoObjectsToDisable;

    [SerializeField]
    private bool m_bDisableAtBegin;

    [SerializeField]
    private NewMaskInput m_oNewMaskInput;

    [Header("Fog settings")]

    [SerializeField]
    private AnimationCurve m_acFogActivation;

    [SerializeField]
    private AnimationCurve m_acFogDeactivation;

    [SerializeField]
    private Color m_cFogColor;

    /// <summary>
    /// Fog distances forced at start when existing fog is not reused; the fade-out returns to them.
    /// </summary>
    [SerializeField]
    private float m_fDisableFogStart;

    [SerializeField]
    private float m_fDisableFogEnd;

    [SerializeField]
    private float m_fEnableFogStart;

    [SerializeField]
    private float m_fEnabledFogEnd;

    /// <summary>
    /// When set and fog is already on, the story starts from the scene's current fog and also lerps
    /// the color, instead of forcing its own fog.
    /// </summary>
    [SerializeField]
    private bool m_bCheckFogStatus;

    [SerializeField]
    private float m_fFogFadeTime = 1.0f;

    [Header("Texts to fade")]

    [SerializeField]
    private FadeTextTrigger[] m_aoTextsFaderIn;

    [SerializeField]
    private FadeTextTrigger[] m_aoTextsFaderOut;

    [SerializeField]
    [Header("Necessary links")]
    private GUI_IngameMenu m_oInGameMenu;

    [SerializeField]
    private bool m_bShowInGameMenuAtTheEnd = true;

    [Header("Skip times")]

    [SerializeField]
    private float m_fTimeBeforeStopAfterTexts = 2.0f;

    [Tooltip("Set time to wait before skip enable")]
    [SerializeField]
    private float m_fTapToSkipTime = 3.0f;

    [Header("Voice Over")]

    [SerializeField]
    private string m_sStoryVO;

    [SerializeField]
    private float m_fFadeInVO = 2.0f;

    [SerializeField]
    private float m_fFadeOutVO = 1.0f;

    private TriggeredByTramp m_oTriggeredByTramp;

    private Timer m_oTapToSkipTimer;

    private Collider m_oCollider;

    private bool m_bStarted;

    /// <summary>
    /// Set once a tap jumped the texts to their end, so the next tap hides the story.
    /// </summary>
    private bool m_bTextFadeSkipped;
    private bool m_bTextFadeFinished;

    private bool m_bWaitingStopTrampCinematic;
    private bool m_bSkipEnable;

    private float m_fWaitStopCinematicElapsed;
    private float m_fElapsedTime;

    /// <summary>
    /// Last ratio given to UpdateFogFade, used by HideFog to reverse from that point.
    /// </summary>
    private float m_fCurrentRatio;
    /// <summary>
    /// Remaining scheduled time, counted down while the texts fade in.
    /// </summary>
    private float m_fTotalFadeTime;

    /// <summary>
    /// Fog distances where the fade-in starts and the fade-out ends.
    /// </summary>
    private float m_fInitialFogStart;
    private float m_fInitialFogEnd;
    private Color m_cOriginalFogColor;
    private bool m_bLerpFogColor;

    /// <summary>
    /// Scene fog distances captured in Awake, restored by UpdateFogFadeFinish.
    /// </summary>
    private float m_fPreviousFogStart;
    private float m_fPreviousFogEnd;

    private const string mk_sStoryEventSave = "_StoryEvent_";

    /// <summary>
    /// Direction flag shared by the fog callbacks: true eases toward the story fog, false back from
    /// it.
    /// </summary>
    private bool m_bFogFadingIn = true;



    private const float mk_fTimeBeforeStopTrampCinematic = 0.2f;

    public delegate void StoryExecutionEvent();
    public event StoryExecutionEvent OnStoryFinished;

    protected override void Awake() 
    {
 	    base.Awake();

        // Added here so the trigger exists before OnEnable subscribes to it.
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();

        m_oTapToSkipTimer = gameObject.AddComponent<Timer>();

        m_oCollider = GetComponent<Collider>();

        if (m_oInGameMenu == null)
        {
            m_oInGameMenu = FindObjectOfType<GUI_IngameMenu>();
            Debug.LogWarning("InGameMenu not linked in StoryEvent " + gameObject.name);
        }

        // Captured before any story changes the fog, as the final target of UpdateFogFadeFinish.
        m_fPreviousFogStart = RenderSettings.fogStartDistance;
        m_fPreviousFogEnd = RenderSettings.fogEndDistance;
    }

    protected override void Start()
    {
        base.Start();

        // A chapter already saved as seen turns off its trigger and collider so it never replays.
        if ((m_eName > StoryChapterName.NONE) && (m_eName < StoryChapterName.COUNT) && (LantaRa.SaveLoad.GetInt(m_eName.ToString(), 0) == 1))
        {
            m_oTriggeredByTramp.enabled = false;

            if (m_oCollider != null)
            {
                m_oCollider.enabled = false;
            }
        }

        // Deactivating also runs OnDisable, dropping the event subscriptions until re-enabled.
        if ( m_bDisableAtBegin )
        {
            gameObject.SetActive(false);
        }
    }

    protected override void OnEnable() 
    {
        GameManager.OnGameRestarted += GameRestarted;

        m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
    }

    protected override void OnDisable() 
    {
        GameManager.OnGameRestarted -= GameRestarted;

        m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
    }

    private void RegisterSkipInput()
    {
        // Touches and the skip command both go to ScreenSelected while in human state.
        InputSystem.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.TOUCH, ScreenSelected);
        InputSystem.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.SKIP, ScreenSelected);
    }

    private void UnregisterSkipInput()
    {
        InputSystem.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.TOUCH, ScreenSelected);
        InputSystem.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.SKIP, ScreenSelected);
    }

    protected override void Update()
    {
        base.Update();

        if (m_bStarted)
        {
            if (!m_bTextFadeFinished)
            {
                // Tracks the last fade-in text; the countdown leaves m_fTotalFadeTime as the time
                // still scheduled.
                m_bTextFadeFinished = m_aoTextsFaderIn[m_aoTextsFaderIn.Length - 1].FadeFinished;

                m_fTotalFadeTime -= Time.deltaTime;
            }
            else
            {
                // After the texts finish, waits m_fTimeBeforeStopAfterTexts, e.g. 2 s, then hides.
                m_fElapsedTime -= Time.deltaTime;

                if (m_fElapsedTime <= 0.0f)
                {
                    m_fWaitStopCinematicElapsed = mk_fTimeBeforeStopTrampCinematic;
                    m_bWaitingStopTrampCinematic = true;

                    HideStory();
                }
            }
        }
        else if ( m_bWaitingStopTrampCinematic )
        {
            // HideStory clears m_bStarted, so this branch stops the cinematic 0.2 s after the
            // story hides.
            m_fWaitStopCinematicElapsed -= Time.deltaTime;

            if ( m_fWaitStopCinematicElapsed <= 0.0f )
            {
                m_bWaitingStopTrampCinematic = false;

                m_oKeeper.TrampController.StopCinematic();
            }
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();
    }

    public void StartSotry()
    {
        // Guards against restarting a running story.
        if ( m_bStarted )
        {
            return;
        }

        m_bStarted = true;

        m_fElapsedTime = m_fTimeBeforeStopAfterTexts;

        m_oNewMaskInput.OverrideTransitionToFromGodEnabled = false;

        // Example: the last text ending at 10 s with a 2 s wait gives 12 s.
        m_fTotalFadeTime = m_aoTextsFaderIn[m_aoTextsFaderIn.Length - 1].GetEndTime() + m_fTimeBeforeStopAfterTexts;

        for (int i = 0; i < m_aoTextsFaderIn.Length; ++i)
        {
            m_aoTextsFaderIn[i].Fade();
        }

        for (int i = 0; i < m_aoObjectsToDisable.Length; ++i)
        {
            m_aoObjectsToDisable[i].SetActive(false);
        }

        // Reuse the scene's fog and lerp its color, or force linear fog in the story color at the
        // disable distances.
        if ( m_bCheckFogStatus && RenderSettings.fog )
        {
            m_fInitialFogStart = RenderSettings.fogStartDistance;
            m_fInitialFogEnd = RenderSettings.fogEndDistance;

            m_cOriginalFogColor = RenderSettings.fogColor;
            m_bLerpFogColor = true;
        }
        else
        {
            RenderSettings.fog = true;
            RenderSettings.fogColor = m_cFogColor;
            RenderSettings.fogMode = FogMode.Linear;

            RenderSettings.fogStartDistance = m_fDisableFogStart;
            RenderSettings.fogEndDistance = m_fDisableFogEnd;

            m_fInitialFogStart = m_fDisableFogStart;
            m_fInitialFogEnd = m_fDisableFogEnd;

            m_bLerpFogColor = false;
        }

        // Eases the fog toward the enable distances over m_fFogFadeTime, ending in
        // FogFadeFinished.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", m_fFogFadeTime, "easetype", iTween.EaseType.linear,
            "onupdate", "UpdateFogFade", "onupdatetarget",
            gameObject, "oncomplete",
            "FogFadeFinished", "oncompletetarget",
            gameObject));

        m_bFogFadingIn = true;

        // Skipping stays off until the timer set in TrampEnter fires; a story started without
        // TrampEnter never enables skipping.
        m_bSkipEnable = false;

        m_oKeeper.TrampController.StartCinematic();

        GameManager.PlayVOFadeIn(m_sStoryVO + "EN", m_fFadeInVO);

        m_oInGameMenu.HideInGame();

        RegisterSkipInput();
    }

    private void TrampEnter()
    {
        StartSotry();

        // The skip timer is started only here.
        m_oTapToSkipTimer.Start(m_fTapToSkipTime, SkipEnable);

        if (m_oCollider != null)
        {
            m_oCollider.enabled = false;
        }
    }

    private void SkipEnable()
    {
        m_bSkipEnable = true;
    }

    private void ScreenSelected( Vector3 v3Point, int iID )
    {
        if ( m_bSkipEnable && m_bStarted )
        {
            // The first tap while the last text still fades jumps all texts to their end; a later
            // tap hides the story at once.
            if (!m_bTextFadeSkipped && !m_aoTextsFaderIn[m_aoTextsFaderIn.Length - 1].FadeFinished)
            {
                for (int i = 0; i < m_aoTextsFaderIn.Length; ++i)
                {
                    m_aoTextsFaderIn[i].FadeToEnd();
                }

                m_bTextFadeSkipped = true;
                m_bTextFadeFinished = true;

                // The wait becomes the time still scheduled: with 12 s total and a tap after 3 s,
                // the story hides 9 s later.
                m_fElapsedTime = m_fTotalFadeTime;
            }
            else
            {
                m_fWaitStopCinematicElapsed = mk_fTimeBeforeStopTrampCinematic;
                m_bWaitingStopTrampCinematic = true;

                HideStory();
            }
        }
    }

    private void UpdateFogFade( float fRatio )
    {
        // Fading out lerps from the enable distances back to the initial ones, so ratio 1 always
        // ends on the state opposite the fade's start.
        float fRealHermiteValue = m_bFogFadingIn ? m_acFogActivation.Evaluate(fRatio) : m_acFogDeactivation.Evaluate(fRatio);

        RenderSettings.fogStartDistance = m_bFogFadingIn ? Mathf.Lerp(m_fInitialFogStart, m_fEnableFogStart, fRealHermiteValue) : Mathf.Lerp(m_fEnableFogStart, m_fInitialFogStart, fRealHermiteValue);
        RenderSettings.fogEndDistance = m_bFogFadingIn ? Mathf.Lerp(m_fInitialFogEnd, m_fEnabledFogEnd, fRealHermiteValue) : Mathf.Lerp(m_fEnabledFogEnd, m_fInitialFogEnd, fRealHermiteValue);

        if ( m_bLerpFogColor )
        {
            RenderSettings.fogColor = m_bFogFadingIn ? Color.Lerp(m_cOriginalFogColor, m_cFogColor, fRealHermiteValue) : Color.Lerp(m_cFogColor, m_cOriginalFogColor, fRealHermiteValue);
        }

        m_fCurrentRatio = fRatio;
    }

    private void FogFadeFinished()
    {
        // Only after a fade-out with forced fog does a further one-second ease restore the fog
        // distances captured in Awake.
        if ( !m_bFogFadingIn && !m_bLerpFogColor )
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 1.0f, "easetype", iTween.EaseType.linear,
                "onupdate", "UpdateFogFadeFinish", "onupdatetarget",
                gameObject));
        }
    }

    private void UpdateFogFadeFinish( float fRatio )
    {
        RenderSettings.fogStartDistance = Mathf.Lerp(m_fInitialFogStart, m_fPreviousFogStart, fRatio);
        RenderSettings.fogEndDistance = Mathf.Lerp(m_fInitialFogEnd, m_fPreviousFogEnd, fRatio);
    }

    private void HideFog()
    {
        m_bFogFadingIn = false;

        // Stops every tween on this object, including an unfinished fade-in.
        iTween.Stop(gameObject);

        // Reverses from the current point: a fade-in stopped at 0.6 resumes out at 0.4 and runs
        // 0.6 of m_fFogFadeTime; with identity curves the fog does not jump.
        float fCurrentHermiteRatio = 1.0f - m_fCurrentRatio;

        iTween.ValueTo(gameObject, iTween.Hash("from", fCurrentHermiteRatio, "to", 1.0f, "time", ((1.0f - fCurrentHermiteRatio)*m_fFogFadeTime), "easetype", iTween.EaseType.linear,
            "onupdate", "UpdateFogFade", "onupdatetarget",
            gameObject, "oncomplete",
            "FogFadeFinished", "oncompletetarget",
            gameObject));

    }

    private void HideStory()
    {
        // Guard against hiding twice, since both Update and ScreenSelected call this.
        if ( !m_bStarted )
        {
            return;
        }

        UnregisterSkipInput();

        HideFog();

        GameManager.StopVOFadeOut(m_fFadeOutVO, true);

        for (int i = 0; i < m_aoTextsFaderOut.Length; ++i)
        {
            m_aoTextsFaderOut[i].Fade();
        }

        if ( m_bShowInGameMenuAtTheEnd )
        {
            m_oInGameMenu.ShowInGame();
        }

        m_bStarted = false;

        m_bSkipEnable = false;

        // A valid chapter bumps the unseen-memory counter once and is saved as seen, which Start
        // checks next time.
        if ((m_eName > StoryChapterName.NONE) && (m_eName < StoryChapterName.COUNT))
        {
            int iTipCounter = LantaRa.SaveLoad.GetInt(global::GameManager.KeyUnseenMemory, 0);
            LantaRa.SaveLoad.SetInt(global::GameManager.KeyUnseenMemory, iTipCounter + 1);
            LantaRa.SaveLoad.SetInt(m_eName.ToString(), 1);
        }

        if (OnStoryFinished != null)
        {
            OnStoryFinished();
        }

        // Restores the god transition override turned off in StartSotry.
        m_oNewMaskInput.OverrideTransitionToFromGodEnabled = true;
    }
}
