/*
 * Routes cloud save, load and show-saves requests through static state to CloudSaveLoadAndroid,
 * with at most one request in flight at a time. A public request either starts at once when
 * authenticated, or starts authentication and waits as a parked request, or waits behind an
 * authentication already running; it is refused with false while another request is with the
 * platform layer. OnAuthenticationDone replays a parked request through ProcessWaitingRequest,
 * which calls the same public method again. Failed authentication is retried until
 * m_iMaxRequestTimes attempts, after which every parked request receives a failure callback. Each
 * completion handler clears the busy flag, reports to the caller's callback and then replays the
 * next parked request.
 */
using UnityEngine;

namespace LantaRa
{
    public class CloudSaveLoadManager
    {
        #region Structs and enumerations

        #endregion

        #region Attributes, properties

        /// <summary>
        /// Attempt limit traced from Init: a silent attempt fails (count 1), a non-silent retry
        /// follows (count 2), and if that fails too, the next Authenticate call finds 2 &lt; 2
        /// false and cancels the parked requests.
        /// </summary>
        private static readonly int m_iMaxRequestTimes = 2;

        /// <summary>
        /// Callback for the save currently running or parked; the flag below marks it as parked and
        /// m_oSaveData holds its bytes until the platform reports completion.
        /// </summary>
        private static CloudSaveCallback m_oCloudSaveCallback;
        private static bool m_bExplicitSaveRequest;
        private static byte[] m_oSaveData;

        private static CloudLoadCallback m_oCloudLoadCallback;
        private static bool m_bExplicitLoadRequest;

        private static CloudLoadCallback m_oCloudForceLoadCallback;
        private static bool m_bExplicitForceLoadRequest;
        private static byte[] m_oLoadData;

        private static CloudSaveCallback m_oCloudCloseLoadAdviceCallback;

        /// <summary>
        /// Token shared by a parked save and a parked load, so parking one overwrites the other's
        /// token.
        /// </summary>
        private static string m_sSaveToken;

        /// <summary>
        /// Set while a request is with the platform layer; every public request is refused while it
        /// is set, and only completion handlers, authentication results and CancelWaitingRequest
        /// clear it.
        /// </summary>
        private static bool m_bSavingOrLoading;

        private static bool m_bDebug;

        /// <summary>
        /// Set by Abort; OnLoadDone and OnForceLoadDone then report failure instead of the received
        /// data. ShowSavesOnCloud and a successful authentication clear it.
        /// </summary>
        private static bool m_bAborted;
        /// <summary>
        /// Reset by Init, ShowSavesOnCloud and a successful authentication, but not by SaveToCloud
        /// or LoadFromCloud.
        /// </summary>
        private static int m_iAttemptRequestTimes;
        /// <summary>
        /// The authentication-failure notice is shown only when the latest attempt was non-silent.
        /// </summary>
        private static bool m_bLastSilent = true;

        private static bool m_bAuthenticating;

        /// <summary>
        /// Dialog for the authentication-failure notice and the force-load confirmation; when null,
        /// a successful force load is accepted without asking.
        /// </summary>
        private static GUI_Advice m_oGUI_Advice;

        public static bool IsAuthenticated
        {
            get
            {
                return CloudSaveLoadAndroid.IsAuthenticated;
            }
        }

        #endregion

        #region Private funcitons

        /// <summary>
        /// Resets the attempt count and starts a silent authentication; requests made before it
        /// completes are parked and replayed by OnAuthenticationDone.
        /// </summary>
        public static void Init()
        {
            m_iAttemptRequestTimes = 0;
            CloudSaveLoadAndroid.Init();
            Authenticate(true);
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Returns true when the request was started or parked and false when another request is
        /// with the platform layer. Unlike save and load, it clears the abort flag and attempt
        /// count on every call and authenticates non-silently.
        /// </summary>
        public static bool ShowSavesOnCloud(CloudLoadCallback oCloudLoadCallback)
        {
            bool bReturn = false;
            m_bAborted = false;
            m_iAttemptRequestTimes = 0;

            if (!m_bAuthenticating && !m_bSavingOrLoading)
            {
                DebugLog("Force Loading");
                m_oCloudForceLoadCallback = oCloudLoadCallback;

                if (IsAuthenticated)
                {
                    // The busy flag is set only on this branch; on the other branch Authenticate
                    // sets m_bAuthenticating instead, so this request is parked rather than
                    // blocking others.
                    m_bSavingOrLoading = true;
                    CloudSaveLoadAndroid.ShowSavesOnCloud(OnForceLoadDone);
                }
                else
                {
                    m_bExplicitForceLoadRequest = true;
                    Authenticate(false);
                }

                bReturn = true;
            }
            else if (m_bAuthenticating && !m_bSavingOrLoading)
            {
                DebugLog("Waiting to force load");
                m_oCloudForceLoadCallback = oCloudLoadCallback;

                m_bExplicitForceLoadRequest = true;
                bReturn = true;
            }
            else
            {
                DebugLog("Force Loading Ignored");
                bReturn = false;
            }
            
            return bReturn;
        }
        
        public static bool SaveToCloud(string sSaveToken, byte[] oData, CloudSaveCallback oCloudSaveCallback)
        {
            bool bReturn = false;
            // An empty token returns false before any state changes; a null token is not equal to
            // string.Empty and passes this check.
            if(sSaveToken != string.Empty)
            {
                if (!m_bAuthenticating && !m_bSavingOrLoading)
                {
                    DebugLog("Saving: " + sSaveToken);
                    m_oCloudSaveCallback = oCloudSaveCallback;

                    if (IsAuthenticated)
                    {
                        m_bSavingOrLoading = true;
                        CloudSaveLoadAndroid.SaveToCloud(sSaveToken, oData, OnSaveDone);
                    }
                    else
                    {
                        // Token and data are kept so ProcessWaitingRequest can call SaveToCloud
                        // again with the same arguments.
                        m_sSaveToken = sSaveToken;
                        m_oSaveData = oData;

                        m_bExplicitSaveRequest = true;
                        Authenticate(true);
                    }

                    bReturn = true;
                }
                else if (m_bAuthenticating && !m_bSavingOrLoading)
                {
                    DebugLog("Waiting to save: " + sSaveToken);
                    m_sSaveToken = sSaveToken;
                    m_oSaveData = oData;
                    m_oCloudSaveCallback = oCloudSaveCallback;

                    m_bExplicitSaveRequest = true;
                    bReturn = true;
                }
                else
                {
                    DebugLog("Saving: " + sSaveToken + " Ignored");
                    bReturn = false;
                }
            }
            else
            {
                DebugLog("Cloud Save fail - sSaveToken empty");
                bReturn = false;
            }
            
            return bReturn;
        }

        public static bool LoadFromCloud(string sSaveToken, CloudLoadCallback oLoadCallback)
        {
            bool bReturn = false;
            if (sSaveToken != string.Empty)
            {
                if (!m_bAuthenticating && !m_bSavingOrLoading)
                {
                    DebugLog("Loading: " + sSaveToken);
                    // The busy flag is set before the authentication check, so while this load
                    // waits on authentication both flags are true and any other request is refused
                    // rather than parked; OnAuthenticationDone clears both flags before the
                    // replay.
                    m_bSavingOrLoading = true;
                    m_oCloudLoadCallback = oLoadCallback;

                    if (IsAuthenticated)
                    {
                        CloudSaveLoadAndroid.LoadFromCloud(sSaveToken, OnLoadDone);
                    }
                    else
                    {
                        m_sSaveToken = sSaveToken;
                        m_bExplicitLoadRequest = true;
                        Authenticate(true);
                    }

                    bReturn = true;
                }
                else if (m_bAuthenticating && !m_bSavingOrLoading)
                {
                    DebugLog("Waiting to load: " + sSaveToken);
                    m_sSaveToken = sSaveToken;
                    m_oCloudLoadCallback = oLoadCallback;

                    m_bExplicitLoadRequest = true;
                    bReturn = true;
                }
                else
                {
                    DebugLog("Loading: " + sSaveToken + " Ignored");
                    bReturn = false;
                }
            }
            else
            {
                DebugLog("Cloud Load fail - sSaveToken empty");
                bReturn = false;
            }
            return bReturn;
        }

        /// <summary>
        /// Fails every parked request through its callback and clears both flags before asking the
        /// platform to stop; a load or force-load result arriving afterwards is reported as
        /// failure.
        /// </summary>
        public static void Abort()
        {
            m_bAborted = true;
            CancelWaitingRequest();
            CloudSaveLoadAndroid.Abort();
        }

        public static void SetGuiAdvice(GUI_Advice oGUI_Advice, CloudSaveCallback oCloudCloseLoadAdviceCallback)
        {
            m_oGUI_Advice = oGUI_Advice;
            m_oCloudCloseLoadAdviceCallback = oCloudCloseLoadAdviceCallback;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Does nothing while an attempt is running. At the limit the count is not reset, so later
        /// saves or loads that need authentication get their failure callback at once, until Init,
        /// ShowSavesOnCloud or a successful authentication resets the count.
        /// </summary>
        private static void Authenticate(bool bSilent)
        {
            if (!m_bAuthenticating)
            {
                if (m_iAttemptRequestTimes < m_iMaxRequestTimes)
                {
                    m_bAuthenticating = true;
                    m_iAttemptRequestTimes++;
                    m_bLastSilent = bSilent;
                    CloudSaveLoadAndroid.Authenticate(OnAuthenticationDone, bSilent);
                }
                else
                {
                    CancelWaitingRequest();
                    if (!m_bLastSilent &&
                        m_oGUI_Advice != null)
                    {
                        // The text shown is the service name followed directly by the localized
                        // failure text.
                        m_oGUI_Advice.ShowAdvice(string.Empty, CloudSaveLoadAndroid.ServiceName + LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_AUTH_FAIL), CloseAdvice, false);
                    }
                }
            }
        }

        private static void CloseAdvice(bool bValue)
        {
            if(m_oCloudCloseLoadAdviceCallback != null)
            {
                m_oCloudCloseLoadAdviceCallback(bValue);
            }
        }

        /// <summary>
        /// Only parked requests have their callbacks invoked with failure and then cleared; a
        /// callback belonging to a request already with the platform layer is not invoked here.
        /// </summary>
        private static void CancelWaitingRequest()
        {
            m_bAuthenticating = false;
            m_bSavingOrLoading = false;

            if (m_bExplicitForceLoadRequest)
            {
                m_bExplicitForceLoadRequest = false;
                if (m_oCloudForceLoadCallback != null)
                {
                    m_oCloudForceLoadCallback(false, null);
                    m_oCloudForceLoadCallback = null;
                }
            }

            if (m_bExplicitLoadRequest)
            {
                m_bExplicitLoadRequest = false;
                if (m_oCloudLoadCallback != null)
                {
                    m_oCloudLoadCallback(false, null);
                    m_oCloudLoadCallback = null;
                }
            }

            if (m_bExplicitSaveRequest)
            {
                m_bExplicitSaveRequest = false;
                if (m_oCloudSaveCallback != null)
                {
                    m_oCloudSaveCallback(false);
                    m_oCloudSaveCallback = null;
                }

                m_oSaveData = null;
            }
        }

        /// <summary>
        /// Replays at most one parked request, checking force load, then load, then save, by
        /// calling the public method again. Its flag is cleared first so the call does not treat it
        /// as already parked; if the call refuses, the callback gets failure. Other parked requests
        /// stay for the next completion handler.
        /// </summary>
        private static void ProcessWaitingRequest()
        {
            if (m_bExplicitForceLoadRequest)
            {
                m_bExplicitForceLoadRequest = false;
                if (m_oCloudForceLoadCallback != null && !ShowSavesOnCloud(m_oCloudForceLoadCallback))
                {
                    m_oCloudForceLoadCallback(false, null);
                    m_oCloudForceLoadCallback = null;
                }
            }
            else if (m_bExplicitLoadRequest)
            {
                m_bExplicitLoadRequest = false;
                if (m_oCloudLoadCallback != null && !LoadFromCloud(m_sSaveToken, m_oCloudLoadCallback))
                {
                    m_oCloudLoadCallback(false, null);
                    m_oCloudLoadCallback = null;
                }
            }
            else if (m_bExplicitSaveRequest)
            {
                m_bExplicitSaveRequest = false;
                if (m_oCloudSaveCallback != null &&
                    m_oSaveData != null &&
                    !SaveToCloud(m_sSaveToken, m_oSaveData, m_oCloudSaveCallback))
                {
                    m_oCloudSaveCallback(false);
                    m_oCloudSaveCallback = null;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Both flags are cleared before the replay so the replayed public call is not refused. A
        /// failure retries non-silently; Authenticate enforces the attempt limit.
        /// </summary>
        private static void OnAuthenticationDone(bool bSuccess)
        {
            m_bAuthenticating = false;
            m_bSavingOrLoading = false;

            if (bSuccess)
            {
                m_bAborted = false;
                m_iAttemptRequestTimes = 0;
                ProcessWaitingRequest();
            }
            else
            {
                Authenticate(false);
            }
        }

        /// <summary>
        /// The busy flag is cleared before the callback runs, so a callback that starts a new
        /// request is accepted.
        /// </summary>
        private static void OnSaveDone(bool bSuccess)
        {
            m_oSaveData = null;
            m_bSavingOrLoading = false;

            if (m_oCloudSaveCallback != null)
            {
                m_oCloudSaveCallback(bSuccess);
                m_oCloudSaveCallback = null;
            }

            ProcessWaitingRequest();
        }

        private static void OnLoadDone(bool bSuccess, byte[] oData)
        {
            m_bSavingOrLoading = false;

            // After Abort the received data is discarded, failure is reported and parked requests
            // are not replayed.
            if (!m_bAborted)
            {
                if (m_oCloudLoadCallback != null)
                {
                    m_oCloudLoadCallback(bSuccess, oData);
                }

                ProcessWaitingRequest();
            }
            else
            {
                if(m_oCloudLoadCallback != null)
                {
                    m_oCloudLoadCallback(false, null);
                }
            }

            m_oCloudLoadCallback = null;
        }

        /// <summary>
        /// On success the data is kept and the busy flag stays set while the dialog asks for
        /// confirmation; without a dialog the load is accepted at once. On failure or after Abort
        /// the busy flag is cleared and failure reported.
        /// </summary>
        private static void OnForceLoadDone(bool bSuccess, byte[] oData)
        {
            if (!m_bAborted && bSuccess)
            {
                m_oLoadData = oData;
                if (m_oGUI_Advice != null)
                {
                    m_oGUI_Advice.ShowAdvice(string.Empty, LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_FORCE_LOAD), OnForceLoadAdvice, true);
                }
                else
                {
                    OnForceLoad(true);
                }
            }
            else
            {
                m_bSavingOrLoading = false;

                if (m_oCloudForceLoadCallback != null)
                {
                    m_oCloudForceLoadCallback(false, null);
                    m_oCloudForceLoadCallback = null;
                }
            }            
        }

        private static void OnForceLoadAdvice(bool bChoice)
        {
            OnForceLoad(bChoice);
            // The choice is applied before the close-advice callback runs, so that callback sees
            // the force load already delivered or refused.
            CloseAdvice(bChoice);
        }

        /// <summary>
        /// Delivers the kept data only for a true choice; m_oLoadData is not cleared here and keeps
        /// the last downloaded data.
        /// </summary>
        private static void OnForceLoad(bool bChoice)
        {
            m_bSavingOrLoading = false;

            if (m_oCloudForceLoadCallback != null)
            {
                if (bChoice)
                {
                    m_oCloudForceLoadCallback(true, m_oLoadData);
                }
                else
                {
                    m_oCloudForceLoadCallback(false, null);
                }

                m_oCloudForceLoadCallback = null;
            }

            ProcessWaitingRequest();
        }
        #endregion
        
        /// <summary>
        /// Empty body, so messages passed here are discarded.
        /// </summary>
        private static void DebugLog(string msg)
        {
        }
    }
}
