/*
 * Runs an Android license check on start, using a result saved in PlayerPrefs and the assigned
 * LantaRa.AndroidLicenseChecker. A saved not-licensed result opens the store page and flags the
 * app to quit. Otherwise a request is sent when nothing is saved or on a random share of launches.
 * A coroutine waits for the answer while a timeout Timer runs. The callback records the answer and
 * ends the wait, and the coroutine then saves the answer and sets the licensed or not-licensed
 * flag.
 */
using UnityEngine;
using System.Collections;
using System;

public class PRIRALIXAndroidLicense : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key holding the last answer as the enum's integer value.
    /// </summary>
    const string    mk_sLicenseToken = "LicenseCheck";

    [SerializeField]
    protected LantaRa.AndroidLicenseChecker m_oLicenseChecker;

    private static bool             m_bLicensed = false;
    private static bool             m_bNOTLicensed = false;        
    private static bool             m_bDebug = true;

    private Timer                    m_oLicenseTimer;
    private bool                    m_bWaiting = true;
    private float                    m_fLicenseTimeout = 10.0f;
    /// <summary>
    /// A random number in 0..99 below this value triggers a fresh request; 20 gives about one
    /// launch in five, even when a licensed answer is saved.
    /// </summary>
    private int                     m_iRandomCheckPercentage = 20;

    private LantaRa.AndroidLicenseChecker.LicenseResponce m_eResponce = LantaRa.AndroidLicenseChecker.LicenseResponce.NOT_AVAIABLE;

    private string m_sPublicKeyModulusBase64 = "YOUR_LICENSE_PUBLIC_KEY_MODULUS_BASE64";
    private string m_sPublicKeyExponentBase64 = "AQAB";

    #region CONSTS
    const string mk_sRateThisAppURL = "market://details?id=com.solronia.thebeggarsride";
    #endregion


    void Start()
    {
        m_bNOTLicensed = false;
        m_oLicenseTimer = gameObject.AddComponent<Timer>();
        CheckLicense();
    }

    void CheckLicense() 
    {
        // A missing key yields NOT_AVAIABLE, which forces a request on the first run.
        LantaRa.AndroidLicenseChecker.LicenseResponce eSavedResponce = (LantaRa.AndroidLicenseChecker.LicenseResponce)PlayerPrefs.GetInt(mk_sLicenseToken, (int)LantaRa.AndroidLicenseChecker.LicenseResponce.NOT_AVAIABLE);

        System.Random oRandom = new System.Random();
        int iRandomNumber = oRandom.Next(0, 100);

        DebugLogWarning("Saved responce: " + eSavedResponce.ToString() + " random number: " + iRandomNumber);

        if(eSavedResponce == LantaRa.AndroidLicenseChecker.LicenseResponce.NOT_LICENSED)
        {
                DebugLogWarning("NOT LICENCED");
                Application.OpenURL(mk_sRateThisAppURL);
                m_bNOTLicensed = true;
        }
        else
        {
            if (m_oLicenseChecker != null && 
                (eSavedResponce == LantaRa.AndroidLicenseChecker.LicenseResponce.NOT_AVAIABLE || iRandomNumber < m_iRandomCheckPercentage))
            {
                DebugLogWarning("Send request");

                // The timer starts before the request. If no callback arrives within 10 seconds,
                // the timeout marks the app licensed, while the coroutine keeps waiting and saves
                // nothing.
                m_oLicenseTimer.Start(m_fLicenseTimeout, LicenseCheckingTimeout);
                
                StartCoroutine(LicenseChecking());
                
                // A false return means the request could not be sent, and the app is then treated
                // as licensed.
                if(m_oLicenseChecker.CheckLicense(m_sPublicKeyModulusBase64, m_sPublicKeyExponentBase64, LicenseCheckingCallback) == false)
                {
                    DebugLogWarning("send request fail");
                    m_bLicensed = true;
                    StopCoroutine(LicenseChecking());
                }
            }
            else
            {
                DebugLogWarning("Licensed or LicenseChecker not avaiable");
                m_bLicensed = true;                
            }
        }
    }


    void LicenseCheckingCallback(LantaRa.AndroidLicenseChecker.LicenseResponce eResponce) 
    {
        DebugLogWarning("RESPONCE: " + eResponce.ToString());
        m_eResponce = eResponce;
        // Discarding the timer stops the timeout from firing after a real answer.
        m_oLicenseTimer.Discard();
        // Lets the LicenseChecking coroutine leave its per-frame loop.
        m_bWaiting = false;
    }

    IEnumerator LicenseChecking()
    {
        while (m_bWaiting)
        {
            yield return new WaitForEndOfFrame();
        }

        DebugLogWarning("Finish waiting");

        // Saved so the next launch can act on it; a saved not-licensed answer skips the request
        // entirely.
        PlayerPrefs.SetInt(mk_sLicenseToken, (int)m_eResponce);

        if (m_eResponce == LantaRa.AndroidLicenseChecker.LicenseResponce.NOT_LICENSED)
        {
            Application.OpenURL(mk_sRateThisAppURL);
            m_bNOTLicensed = true;
        }
        else
        {            
            m_bLicensed = true;
        }


    }

    void LicenseCheckingTimeout()
    {
        DebugLogWarning("Timeout");
        m_bLicensed = true;
    }

    /// <summary>
    /// Quits once the app regains focus after being flagged not licensed, for example after
    /// returning from the opened store page.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {        
        if(focusStatus == true && m_bNOTLicensed == true)
        {            
            DebugLogWarning("QUIT");
            Application.Quit();
        }

    }



    public static bool IsLicensed
    {
        get { return true; }
    }

    static void DebugLogWarning(string msg)
    { 
    }
}
