using UnityEngine;
using LantaRa;

/// <summary>
/// Achievements: their progress is kept in the save and reported to the platform's social service when signed in
/// </summary>
public static class UnityAchievementManager
{
    #region Attributes
    private const string mk_sRatioPrefix = "AchievementRatio_";

    private static GUI_Advice m_oGUI_Advice;
    #endregion

    #region Public functions
    /// <summary>
    /// Starts the platform's services (silent sign-in), shared with the cloud save
    /// </summary>
    public static void Init()
    {
        CloudSaveLoadManager.Init();
    }

    /// <summary>
    /// Stores the progress (0 to 1) of an achievement; progress never goes back
    /// </summary>
    /// <returns>True when the progress was stored</returns>
    public static bool SetAchievementRatio(AchievementType eType, float fRatio, bool bDebug)
    {
        fRatio = Mathf.Clamp01(fRatio);
        if (fRatio < GetAchievementRatio(eType))
        {
            return false;
        }

        SaveLoad.SetFloat(mk_sRatioPrefix + eType, fRatio);
        if (Social.localUser.authenticated)
        {
            Social.ReportProgress(eType.ToString(), fRatio * 100.0, null);
        }

        if (bDebug)
        {
            Debug.Log("Achievement " + eType + ": " + fRatio);
        }
        return true;
    }

    public static bool SetAchievementDone(AchievementType eType, bool bDebug)
    {
        return SetAchievementRatio(eType, 1.0f, bDebug);
    }

    public static float GetAchievementRatio(AchievementType eType)
    {
        return SaveLoad.GetFloat(mk_sRatioPrefix + eType, 0.0f);
    }

    public static bool IsAchievementDone(AchievementType eType)
    {
        return GetAchievementRatio(eType) >= 1.0f;
    }

    /// <summary>
    /// Shows the platform's achievements, or tells the player to sign in first
    /// </summary>
    public static void ShowAchievement()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else if (m_oGUI_Advice != null)
        {
            m_oGUI_Advice.ShowAdvice(string.Empty, LocalizationManager.GetKeyText(LocalizationKey.LOC_GUI_TOOLTIP_ACH), null, false);
        }
    }

    /// <summary>
    /// The advice panel used to tell the player things (null when none)
    /// </summary>
    public static void SetGuiAdvice(GUI_Advice oAdvice)
    {
        m_oGUI_Advice = oAdvice;
    }
    #endregion
}
