/*
 * Drives a level's lifetime through an FSM with Start, Play, Pause, Cinematic and EndLevel states,
 * and raises events so other objects can react to start, pause, finish, restart, stop and
 * level-load requests. Start builds the states, disables input and starts the level music; the
 * Start state's update plays the intro movie on a first play and moves to Play, and leaving Start
 * hooks the in-game menu callbacks. Music runs on three AudioFade components (level, god mode,
 * voice-over) that the god-mode handlers, option toggles and VO methods crossfade. The saved
 * first-play flag, set only in RespawnCompleted, gates the intro movie, first-time cinematic and
 * in-game menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using LantaRa;

public class GameManager : FSM
{
    /// <summary>
    /// The levels, in the order of Statistics' level names
    /// </summary>
    public enum GameLevel { LEVEL_01, LEVEL_02a, LEVEL_03, LEVEL_04, LEVEL_02b, LEVEL_05 }

    public delegate void GameEvent();
    public event GameEvent OnGameStarted;
    public event GameEvent OnGameFinished;
    public event GameEvent OnGameRestarted;
    public event GameEvent OnGameStopped;

    public event GameEvent OnPause;
    public event GameEvent OnUnPause;

    public event GameEvent OnLoadLevelRequest;

    public delegate void MusicEvent(bool bMusicOn);
    public event MusicEvent OnMusicChange;
    public event MusicEvent OnSoundChange;

    private const string mk_sGodMusicName = "mx_god_mode";
    private const string mk_sTransitionAudioName = "sfx_transition";
    private const string mk_sFirstPlay = "FirstPlayCinematic";
    [SerializeField]
    private bool m_bAvoidLoadBoot = false;

    [SerializeField]
    private ShaderVariantCollection m_oSVCollection;

    [SerializeField]
    private GUI_IngameMenu m_oIngameMenu;

    [SerializeField]
    private Cinematic m_oFirstTimeCinematic;
    [SerializeField]
    private Transform m_oInitialCameraTarget;

    [SerializeField]
    private LantaRa.InputSystem.InputManager m_oInputSystem;

    [SerializeField]
    private string m_sLevelMusicGroupName = string.Empty;
    /// <summary>
    /// Name of the music group now on the level fade; it starts as m_sLevelMusicGroupName and is
    /// swapped by SetAndPlayCurrentLevelMusic, so mute, unmute and replay calls follow whichever
    /// track is current.
    /// </summary>
    private string m_sCurrentLevelMusic;

    [SerializeField]
    private GUI_Options m_oOptions;

    [SerializeField]
    private GameObject m_oText_ANDROID_TV;
    [SerializeField]
    private GameObject m_oText_ANDROID;

    /// <summary>
    /// Added as components in Start, so the music methods below depend on Start having run first.
    /// </summary>
    private AudioFade m_oLevelMusicFade;
    private AudioFade m_oGodMusicFade;
    private AudioFade m_oVOMusicFade;

    /// <summary>
    /// Set by StartCinematic and cleared by StopCinematic; while true, RespawnCompleted leaves
    /// player input off.
    /// </summary>
    private bool m_bCinematicExecuting;

    private static string mk_sIntro = "PRIRALIX_INTRO";

    private LantaRa.LevelLoader m_oLoading;
    private Loading m_oLoadingGraphics;

    private Keeper m_oKeeper;

    /// <summary>
    /// True from leaving the Start state until Restart or the next entry into Start; read through
    /// GameStarted.
    /// </summary>
    private bool m_bGameStarted = false;

    private const string m_csFSM_Start = "Start";
    private const string m_csFSM_Play = "Play";
    private const string m_csFSM_Pause = "Pause";
    private const string m_csFSM_Cinematic = "Cinematic";
    private const string m_csFSM_EndLevel = "EndLevel";

    /// <summary>
    /// Set in PauseExit so that a following PlayEnter keeps the player where they were instead of
    /// reloading the last spawn point.
    /// </summary>
    private bool m_bCameFromPause = false;
    /// <summary>
    /// Tracks god mode so that PlayLevelMusic resumes the god-mode track rather than the level
    /// track.
    /// </summary>
    private bool m_bGodState = false;
    /// <summary>
    /// While true, the god-mode handlers only switch the menu and the flag, and leave the music
    /// alone.
    /// </summary>
    private bool m_bFinalBoss = false;

    private Timer m_oTimer;

    private const float m_kfTime = 0.175f;

    private const string mk_sKeeper = "Keeper";

    /// <summary>
    /// Marks a pause caused by losing application focus, so regaining focus undoes only that pause
    /// and not one the player chose.
    /// </summary>
    private bool m_bPausedByFocusLost = false;

    /// <summary>
    /// Copy of Time.deltaTime taken at the start of this object's Update.
    /// </summary>
    public static float s_fDeltaTime;

    public static ShaderVariantCollection s_oSVCollection;

    /// <summary>
    /// Builds the intro movie file name from the current language; a language whose string form is
    /// "English" gives "PRIRALIX_INTRO_ENGLISH.mp4".
    /// </summary>
    public static string Intro
    {
        get
        {
            string sIntroMovie = mk_sIntro;

            sIntroMovie += "_" + LantaRa.LocalizationManager.CurrentLanguage.ToString().ToUpper();

            sIntroMovie = sIntroMovie + ".mp4";
          
            return sIntroMovie;
        }
    }

    private static string ms_sKeyUnseenMemory = "GUI_Unseen_memories";
    public static string KeyUnseenMemory
    {
        get { return ms_sKeyUnseenMemory; }
    }

    /// <summary>
    /// Unity runs Awake before OnEnable on the same object, so m_oKeeper has already been found
    /// when these subscriptions are made.
    /// </summary>
    private void OnEnable()
    {
        m_oKeeper.MaskManager.OnGodModeStarted += GodModeStarted;
        m_oKeeper.MaskManager.OnGodModeFinished += GodModeFinished;

        m_oOptions.OnMusicChange += MusicChanged;
        m_oOptions.OnSoundChange += SoundChanged;
    }

    private void OnDisable()
    {
        m_oKeeper.MaskManager.OnGodModeStarted -= GodModeStarted;
        m_oKeeper.MaskManager.OnGodModeFinished -= GodModeFinished;

        m_oOptions.OnMusicChange -= MusicChanged;
        m_oOptions.OnSoundChange -= SoundChanged;
    }

    private void Awake()
    {
        if (m_oText_ANDROID_TV != null)
        {
            m_oText_ANDROID_TV.SetActive(false);
        }

        // Looked up once; OnEnable, Start, the respawn calls and the input calls all use this
        // reference.
        m_oKeeper = FindObjectOfType<Keeper>();

        m_oTimer = gameObject.AddComponent<Timer>();

        Accelerometer.Stop();
    }

    private void GodModeStarted()
    {
        if (m_oIngameMenu != null)
        {
            m_oIngameMenu.ShowGodModeMenu();
        }

        if (!m_bFinalBoss)
        {
            // One-second crossfade: god track fades in, transition sound plays, level track fades
            // out.
            m_oGodMusicFade.PlayAndFadeIn(mk_sGodMusicName, Vector3.zero, 1.0f, 0.0f);
            AudioManager.PlaySound(mk_sTransitionAudioName, Vector3.zero);
            m_oLevelMusicFade.FadeOutAndStop(1.0f);
        }

        m_bGodState = true;
    }

    private void GodModeFinished()
    {
        if (m_oIngameMenu != null)
        {
            m_oIngameMenu.ShowNormalModeMenu();
        }

        if (!m_bFinalBoss)
        {
            // Resumes whichever level track is current, which SetAndPlayCurrentLevelMusic may have
            // changed during god mode.
            m_oLevelMusicFade.PlayAndFadeIn(m_sCurrentLevelMusic, Vector3.zero, 1.0f, 0.0f);
            AudioManager.PlaySound(mk_sTransitionAudioName, Vector3.zero);
            m_oGodMusicFade.FadeOutAndStop(1.0f);
        }

        m_bGodState = false;
    }

    protected override void Start()
    {
        base.Start();

        // Save current level name
        SaveLoad.SetString(Savenames.LatestPlayedLevel, SceneManager.GetActiveScene().name);

        // Input stays off until RespawnCompleted turns it back on.
        m_oKeeper.InputSystem.DeactivateInput();

        // Must run before any state query; the entry state is Start.
        CreateFSM();

        // Warms up the shared shader variant collection once, skipping it when none is set or it
        // is already warm.
        if (s_oSVCollection != null && !s_oSVCollection.isWarmedUp)
        {
            s_oSVCollection.WarmUp();
        }

        m_oLoading = FindObjectOfType<LantaRa.LevelLoader>();
        m_oLoadingGraphics = FindObjectOfType<Loading>();

        // On later plays the loading screen fades out here; on a first play it stays up until
        // RespawnCompleted fades it out.
        if (SaveLoad.GetInt(mk_sFirstPlay, 0) != 0)
        {
            m_oLoadingGraphics.FadeOut();
        }

        m_oInputSystem.SetInputState(LantaRa.InputSystem.eInputState.HUMANSTATE);

        m_oLevelMusicFade = gameObject.AddComponent<AudioFade>();
        m_oGodMusicFade = gameObject.AddComponent<AudioFade>();
        m_oVOMusicFade = gameObject.AddComponent<AudioFade>();

        // Reset to the inspector's default group each time the scene starts.
        m_sCurrentLevelMusic = m_sLevelMusicGroupName;
        m_oLevelMusicFade.PlayAndFadeIn(m_sCurrentLevelMusic, Vector3.zero, 1.0f, 0.0f);

        gameObject.AddComponent<RateApp>().RateThisAppDialog();
    }

    protected override void Update()
    {
        // Cached before base.Update runs the state callbacks, so code reading the static value
        // sees this frame's time.
        s_fDeltaTime = Time.deltaTime;

        base.Update();
    }

    public void CheckRestart()
    {
        // Respawns at a checkpoint when the respawn manager allows it; otherwise the whole game
        // state is restarted.
        if (!m_oKeeper.RespawnManager.CanBeRespawned())
        {
            Restart();
        }
        else
        {
            m_oKeeper.RespawnManager.Respawn();
        }
    }

    public void LoadLevel(string sLevelToLoad)
    {
        if (m_oIngameMenu != null)
        {
            m_oIngameMenu.HideInGame();
        }

        // Level and god music are cut with zero fade time so nothing carries into the loading
        // screen.
        StopLevelMusic();
        m_oGodMusicFade.FadeOutAndStop(0.0f);

        if (OnLoadLevelRequest != null)
        {
            OnLoadLevelRequest();
        }

        // Leaving from the pause menu stops the game; leaving while playing ends the level
        if (IsInState(m_csFSM_Pause))
        {
            GameStopped();
        }
        else if (IsTransitionPermitted(m_csFSM_EndLevel))
        {
            GoToState(m_csFSM_EndLevel);
        }

        // The actual load waits in a coroutine until the loading screen has faded in.
        StartCoroutine(LaunchMidLevel(sLevelToLoad));
    }

    public void StopLevelMusic()
    {
        m_oLevelMusicFade.FadeOutAndStop(0.0f);
    }

    public void FadeOutLevelMusic(float fTime = 1.0f)
    {
        m_oLevelMusicFade.FadeOutAndStop(fTime);
    }

    private void MusicChanged(bool bMusicOn)
    {
        // Turning music on also restarts playback through PlayLevelMusic, which picks the god
        // track while god mode is active.
        if (bMusicOn)
        {
            AudioManager.UnMuteSound(m_sCurrentLevelMusic);
            PlayLevelMusic();
        }
        else
        {
            AudioManager.MuteSound(m_sCurrentLevelMusic);
        }

        if (OnMusicChange != null)
        {
            OnMusicChange(bMusicOn);
        }
    }

    private void SoundChanged(bool bSoundOn)
    {
        // With sound off everything is muted and the level music unmuted again if music is on;
        // with sound on everything is unmuted and the level music muted again if music is off, so
        // the two toggles stay independent.
        if (!bSoundOn)
        {
            AudioManager.MuteAll();
            if (AudioManager.MusicOn == true)
            {
                AudioManager.UnMuteSound(m_sCurrentLevelMusic);
            }
        }
        else
        {
            AudioManager.UnmuteAll();
            if (AudioManager.MusicOn == true)
            {
            }
            else
            {
                AudioManager.MuteSound(m_sCurrentLevelMusic);
            }
        }

        if (OnSoundChange != null)
        {
            OnSoundChange(bSoundOn);
        }
    }

    public void PlayLevelMusic(float fTime = 1.0f)
    {
        // fTime is the fade-in duration handed to the AudioFade.
        if (m_bGodState)
        {
            m_oGodMusicFade.PlayAndFadeIn(mk_sGodMusicName, Vector3.zero, fTime, 0.0f);
        }
        else
        {
            m_oLevelMusicFade.PlayAndFadeIn(m_sCurrentLevelMusic, Vector3.zero, fTime, 0.0f);
        }
    }

    public void PlayLevelMusicWithPitch(float fTime, float fPitch)
    {
        m_oLevelMusicFade.PlayAndFadeIn(m_sCurrentLevelMusic, Vector3.zero, fTime, 0.0f);
        m_oLevelMusicFade.SetPitch(fPitch);
    }

    /// <summary>
    /// Level music fades out over the same time the voice-over fades in; the handler below is
    /// hooked for one fade-in only.
    /// </summary>
    public void PlayVOFadeIn(string m_sVO, float fTime)
    {
        FadeOutLevelMusic(fTime);
        m_oVOMusicFade.OnAudioFadedIn += PlayVOChangeVolumeTransition;
        m_oVOMusicFade.PlayAndFadeIn(m_sVO, Vector3.zero, fTime, 0.0f);
    }

    private void PlayVOChangeVolumeTransition()
    {
        // Unsubscribes itself so each PlayVOFadeIn call triggers the volume transition once.
        m_oVOMusicFade.OnAudioFadedIn -= PlayVOChangeVolumeTransition;
        AudioManager.PlayVOChangeVolumeTransition();
    }

    /// <summary>
    /// The VO fades out while, by default, the level or god music fades back in over the same time;
    /// StopVO runs once the fade-out ends and then unhooks itself.
    /// </summary>
    public void StopVOFadeOut(float fTime, bool bReplayLevelMusic = true)
    {
        m_oVOMusicFade.OnAudioFadedOut += StopVO;
        m_oVOMusicFade.FadeOutAndStop(fTime);

        if (bReplayLevelMusic)
        {
            PlayLevelMusic(fTime);
        }
    }

    private void StopVO()
    {
        m_oVOMusicFade.OnAudioFadedOut -= StopVO;
        AudioManager.StopVO();
    }

    /// <summary>
    /// Waits frame by frame until the loading overlay finishes fading in, then hands the level name
    /// to the loader.
    /// </summary>
    IEnumerator LaunchMidLevel(string sLevelToLoad)
    {
        m_oLoading.gameObject.SetActive(true);

        m_oLoadingGraphics.FadeIn();

        while (m_oLoadingGraphics.IsFading)
        {
            yield return new WaitForEndOfFrame();
        }

        m_oLoading.LoadMidLevel(sLevelToLoad);
    }

    /// <summary>
    /// Transitions: Start to Play or Cinematic; Play to and from Pause, Cinematic and EndLevel;
    /// Pause to Start with GameStopped passed as that transition's callback.
    /// </summary>
    private void CreateFSM()
    {
        AddState(m_csFSM_Start, StartEnter, StartUpdate, StartExit);
        AddState(m_csFSM_Play, PlayEnter);
        AddState(m_csFSM_Pause, PauseEnter, null, PauseExit);
        AddState(m_csFSM_Cinematic);
        AddState(m_csFSM_EndLevel, EndLevelEnter);

        AddTransition(m_csFSM_Start, m_csFSM_Play);
        AddTransition(m_csFSM_Start, m_csFSM_Cinematic);

        AddTransition(m_csFSM_Play, m_csFSM_Pause);
        AddTransition(m_csFSM_Pause, m_csFSM_Play);
        AddTransition(m_csFSM_Pause, m_csFSM_Start, GameStopped);

        AddTransition(m_csFSM_Play, m_csFSM_Cinematic);
        AddTransition(m_csFSM_Cinematic, m_csFSM_Play);

        AddTransition(m_csFSM_Play, m_csFSM_EndLevel);
        AddTransition(m_csFSM_EndLevel, m_csFSM_Play);

        SetEntryState(m_csFSM_Start);
    }
    
    private void StartEnter()
    {
        m_bGameStarted = false;
    }

    /// <summary>
    /// Runs as the Start state's update and moves to Play on its first call, so Start lasts one
    /// update; the first-play flag is still 0 here until RespawnCompleted sets it.
    /// </summary>
    private void StartUpdate()
    {
        if (SaveLoad.GetInt(mk_sFirstPlay, 0) == 0)
        {
            // Playing cinematic
            Handheld.PlayFullScreenMovie(Intro, Color.black, FullScreenMovieControlMode.CancelOnInput);

            // Counts the intro as one more unseen memory and stores 1 under the intro chapter's
            // key.
            int iCurrentUnseenMomories = SaveLoad.GetInt(KeyUnseenMemory, 0);
            SaveLoad.SetInt(KeyUnseenMemory, iCurrentUnseenMomories + 1);

            SaveLoad.SetInt(StoryChapterName.MEMORY_INTRO.ToString(), 1);
        }

        GoToState(m_csFSM_Play);
    }

    private void GoToPlay()
    {
        GoToState(m_csFSM_Play);
    }

    /// <summary>
    /// Menu callbacks are hooked here and unhooked in Restart, which sends the FSM back to Start,
    /// so each pass through Start adds them once.
    /// </summary>
    private void StartExit()
    {
        if (m_oIngameMenu != null)
        {
            m_oIngameMenu.OnPausePressed += GoToPause;
            m_oIngameMenu.OnBackFromPausePressed += BackToPlay;
            m_oIngameMenu.OnBackFromtoMenuPressed += BackToMenu;
            m_oIngameMenu.OnMapPressed += ShowMap;

            // On a first play the flag is still 0 here, so the in-game menu stays hidden during
            // the intro.
            if (SaveLoad.GetInt(mk_sFirstPlay, 0) != 0)
            {
                m_oIngameMenu.ShowInGame();
            }
        }

        m_bGameStarted = true;
        m_bCameFromPause = false;

        if (OnGameStarted != null)
        {
            OnGameStarted();
        }
    }

    private void PlayEnter()
    {
        // Arriving from Start or EndLevel places the player at the last spawn point; returning
        // from Pause keeps the current position.
        if (!m_bCameFromPause)
        {
            m_oKeeper.RespawnManager.LoadLastSpawnPointOnCurrentLevel();
        }

        m_bCameFromPause = false;
    }

    private void PauseEnter()
    {
        if (OnPause != null)
        {
            OnPause();
        }

        // Tweens are frozen and progress is saved whenever a pause begins, including pauses from
        // focus loss.
        iTween.Pause();

        SaveLoad.Save();

        m_oTimer.Discard();
    }

    private void PauseExit()
    {
        if (OnUnPause != null)
        {
            OnUnPause();
        }

        m_bCameFromPause = true;

        iTween.Resume();
    }

    private void GameStopped()
    {
        if (OnGameStopped != null)
        {
            OnGameStopped();
        }
    }

    private void EndLevelEnter()
    {
        if (OnGameFinished != null)
        {
            OnGameFinished();
        }
    }

    /// <summary>
    /// Menu handlers are removed before ResetAndGoToState re-enters Start, because leaving Start
    /// subscribes them again.
    /// </summary>
    public void Restart()
    {
        if (m_oIngameMenu != null)
        {
            m_oIngameMenu.OnPausePressed -= GoToPause;
            m_oIngameMenu.OnBackFromPausePressed -= BackToPlay;
            m_oIngameMenu.OnBackFromtoMenuPressed -= BackToMenu;
            m_oIngameMenu.OnMapPressed -= ShowMap;

            m_oIngameMenu.HideInGame();
        }

        ResetAndGoToState(m_csFSM_Start);

        m_bGameStarted = false;

        if (OnGameRestarted != null)
        {
            OnGameRestarted();
        }
    }

    public void ResetAndRestart()
    {
        // Save data is deleted before restarting, so the Start state reads from the cleared save.
        ResetSavegame();
        Restart();
    }

    public void ResetSavegame()
    {
        SaveLoad.DeleteSave();
    }

    public void RespawnCompleted()
    {
        // Launch cinematic
        if (SaveLoad.GetInt(mk_sFirstPlay, 0) == 0)
        {
            // Set before the cinematic starts, so later respawns and scene starts take the normal
            // path.
            SaveLoad.SetInt(mk_sFirstPlay, 1);

            if (m_oInitialCameraTarget != null && m_oFirstTimeCinematic != null)
            {
                m_oKeeper.CameraManager.ForceCameraPosition(m_oInitialCameraTarget.position);

                m_oFirstTimeCinematic.StartCinematic();
            }
            else
            {
                // Without a configured camera target and cinematic, input is turned on directly
                // unless another cinematic is running.
                if (!m_bCinematicExecuting)
                {
                    m_oKeeper.InputSystem.ActivateInput();
                }
            }

            m_oLoadingGraphics.FadeOut();
        }
        else
        {
            // Normal respawn: input returns unless a cinematic started through StartCinematic is
            // still running.
            if (!m_bCinematicExecuting)
            {
                m_oKeeper.InputSystem.ActivateInput();
            }
        }


    }

    /// <summary>
    /// Focus loss outside the Pause state runs the pause side effects directly without changing the
    /// FSM state; focus gain runs PauseExit only if that pause came from focus loss, and focus loss
    /// while already in Pause changes nothing here.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus && !IsInState(m_csFSM_Pause))
        {
            PauseEnter();
            m_bPausedByFocusLost = true;
        }
        else
        {
            if (m_bPausedByFocusLost)
            {
                m_bPausedByFocusLost = false;
                PauseExit();
            }
        }
    }

    // GUI Callbacks

    private void GoToPause()
    {
        GoToState(m_csFSM_Pause);
    }

    private void BackToPlay()
    {
        GoToPlay();
    }

    public void BackToMenu()
    {
        LoadLevel(Savenames.MainMenu);
    }

    /// <summary>
    /// Opening the map pauses the game unless it is already paused.
    /// </summary>
    private void ShowMap()
    {
        if (!IsInState(m_csFSM_Pause))
        {
            GoToState(m_csFSM_Pause);
        }
    }

    /// <summary>
    /// Switching to a new group fades the old track over 1 s and then plays the new one with a 2 s
    /// fade at fPitch; asking for the current group again just replays it at the new pitch.
    /// </summary>
    public void SetAndPlayCurrentLevelMusic(string sLevelMusic, float fPitch)
    {
        if (!m_sCurrentLevelMusic.Equals(sLevelMusic))
        {
            FadeOutLevelMusic(1.0f);
            m_sCurrentLevelMusic = sLevelMusic;
        }

        PlayLevelMusicWithPitch(2.0f, fPitch);
    }

    /// <summary>
    /// Returns to the inspector's default group with a 1 s fade at pitch 1.0, fading out the
    /// current track first only if it differs.
    /// </summary>
    public void RestorDefaultLevleMusic()
    {
        if (!m_sCurrentLevelMusic.Equals(m_sLevelMusicGroupName))
        {
            FadeOutLevelMusic(1.0f);
            m_sCurrentLevelMusic = m_sLevelMusicGroupName;
        }

        PlayLevelMusicWithPitch(1.0f, 1.0f);
    }

    public void EnableFinalBossAudio(bool bEnable)
    {
        m_bFinalBoss = bEnable;
    }

    public void StartCinematic()
    {
        m_bCinematicExecuting = true;
    }

    public void StopCinematic()
    {
        m_bCinematicExecuting = false;
    }

    public bool GameStarted
    {
        get { return m_bGameStarted; }
    }
}
