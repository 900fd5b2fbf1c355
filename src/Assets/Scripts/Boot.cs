using LantaRa;
using UnityEngine;

/// <summary>
/// Class that organizes the boot screen and starts the game
/// </summary>
public class Boot : BaseBoot
{
    /// <summary>
    /// Antialiasing shader tag
    /// </summary>
    private const string mk_sAAENABLED = "AA_ENABLED";

    /// <summary>
    /// Name of the level to load after boot
    /// </summary>
    [SerializeField]
    private string m_sLevelToLoad;

    /// <summary>
    /// Shader variant collection to warm up
    /// </summary>
    [SerializeField]
    private ShaderVariantCollection m_oSVCollection;
    #region Unity Hooks

    /// <summary>
    /// Awake hook of unity
    /// initializes the achievements
    /// </summary>
    protected override void Awake()
    {
        // Achievements initialize after the base Awake.
        base.Awake();
        UnityAchievementManager.Init();
    }

    /// <summary>
    /// When the loading is finished stores the level to play if there is none and saves
    /// </summary>
    protected override void LoadedDone()
    {
        base.LoadedDone();

        // A level saved earlier is kept; m_sLevelToLoad is only the fallback when none is stored.
        if(SaveLoad.GetString(Savenames.LatestPlayedLevel, string.Empty) == string.Empty)
        {
            SaveLoad.SetString(Savenames.LatestPlayedLevel, m_sLevelToLoad);
        }        
        // Saves even when nothing was changed here.
        SaveLoad.Save(false);
    }

    /// <summary>
    /// Start hook of Unity
    /// </summary>
    protected override void Start()
    {
        // Frame rate, antialiasing and shader warm-up are applied before base.Start begins its
        // work.
        Setup();
        Application.backgroundLoadingPriority = ThreadPriority.High;
        base.Start();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Initial setup of the game
    /// </summary>
    private void Setup()
    {
        Application.targetFrameRate = 60;

        // The keyword follows the value read back from QualitySettings after assignment. Shader
        // keywords are global, so every shader sees it.
        QualitySettings.antiAliasing = Quality.AALevel;
        if (QualitySettings.antiAliasing > 0)
        {
            Shader.EnableKeyword(mk_sAAENABLED);
        }
        else
        {
            Shader.DisableKeyword(mk_sAAENABLED);
        }

        if(m_oSVCollection != null)
        {
            if (!m_oSVCollection.isWarmedUp)
            {
                m_oSVCollection.WarmUp();
            }
            // Published even when it was already warm, so GameManager gets the collection whenever
            // one is assigned.
            GameManager.s_oSVCollection = m_oSVCollection;
        }
    }
    #endregion
}
