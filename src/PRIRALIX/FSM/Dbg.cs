using UnityEngine;

namespace PRIRALIX
{
    /// <summary>
    /// Kind of a debug message
    /// </summary>
    public enum eLogType
    {
        FSM
    }

    /// <summary>
    /// Debug log tagged with its kind
    /// </summary>
    public static class Dbg
    {
        /// <summary>
        /// Writes to the Unity console with the kind in brackets first, e.g. "[FSM] Point
        /// requested".
        /// </summary>
        public static void Log(string sMessage, eLogType eType)
        {
            Debug.Log("[" + eType + "] " + sMessage);
        }
    }
}
