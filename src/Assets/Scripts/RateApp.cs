using UnityEngine;
using LantaRa;

/// <summary>
/// Asks the player, now and then on Android, to rate the game on the store
/// </summary>
public class RateApp : MonoBehaviour
{
    private const string mk_sRateThisAppURL = "market://details?id=com.solronia.thebeggarsride";
    private const string mk_sRateAppDone = "RateAppDone";
    private const string mk_sRateAppLaunches = "RateAppLaunches";
    private const int mk_iLaunchesBeforeAsking = 5;
    private const int mk_iRateValue = 1;

    /// <summary>
    /// Counts a level start and, every few starts until the player rated, shows the rate dialog
    /// </summary>
    public void RateThisAppDialog()
    {
        if (SaveLoad.GetInt(mk_sRateAppDone, 0) == 1)
        {
            return;
        }

        int iLaunches = SaveLoad.GetInt(mk_sRateAppLaunches, 0) + 1;
        SaveLoad.SetInt(mk_sRateAppLaunches, iLaunches);
        if (iLaunches % mk_iLaunchesBeforeAsking != 0 || Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        AndroidDialog.ShowDialog(LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_RATE_TITLE), LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_RATE_MESSAGE), true,
            LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_YES), mk_iRateValue, LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_NO), 0, string.Empty, 0, OnAnswer);
    }

    private void OnAnswer(int iValue)
    {
        if (iValue == mk_iRateValue)
        {
            SaveLoad.SetInt(mk_sRateAppDone, 1);
            Application.OpenURL(mk_sRateThisAppURL);
        }
    }
}
