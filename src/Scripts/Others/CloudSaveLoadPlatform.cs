/*
 * Defines CloudSaveLoadPC, a static class with the same members the manager calls on
 * CloudSaveLoadAndroid: authentication always reports true, the service name is empty, and each
 * operation has an empty body. None of its methods invoke the callbacks they receive.
 * CloudSaveLoadStandalone is declared with no members.
 */
using UnityEngine;

namespace LantaRa
{
    public class CloudSaveLoadPC
    {
        #region Structs and enumerations

        #endregion

        #region Attributes, properties
        public static bool IsAuthenticated => true;

        public static string ServiceName
        {
            get { return string.Empty; }
        }

        #endregion

        #region Private funcitons

        public static void Init()
        {
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Returns without calling oAuthenticationCallback, whatever bSilent is.
        /// </summary>
        public static void Authenticate(System.Action<bool> oAuthenticationCallback, bool bSilent)
        {
        }

        public static void ShowSavesOnCloud(CloudLoadCallback oCloudLoadCallback)
        {
        }


        public static void SaveToCloud(string sSaveToken, byte[] oData, CloudSaveCallback oSaveCallback)
        {
        }

        public static void LoadFromCloud(string sSaveToken, CloudLoadCallback oLoadCallback)
        {
        }

        public static void Abort()
        {
        }

        #endregion

        #region Private functions
        #endregion
        #region Events
        #endregion
    }

    public class CloudSaveLoadStandalone
    {
    }
}
