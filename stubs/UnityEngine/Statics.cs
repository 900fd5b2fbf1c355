// Stand-in of the Unity engine for the game's scripts: Time, Debug (to the console and the host's log),
// PlayerPrefs (kept in a file under the persistent data path), Application, Screen, Cursor, SystemInfo and Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Game time, advanced by the host's frame steps.
    /// </summary>
    public static class Time
    {
        internal static float s_fFixedTime;
        internal static bool s_bInFixedTimeStep;
        private static float s_fTime;
        private static float s_fDeltaTime;
        private static float s_fUnscaledTime;
        private static float s_fUnscaledDeltaTime;
        private static int s_iFrameCount;

        /// <summary>
        /// Scaled time since the start.
        /// </summary>
        public static float time
        {
            get { return s_bInFixedTimeStep ? s_fFixedTime : s_fTime; }
        }

        /// <summary>
        /// Scaled duration of this frame (the fixed step inside FixedUpdate).
        /// </summary>
        public static float deltaTime
        {
            get { return s_bInFixedTimeStep ? fixedDeltaTime : s_fDeltaTime; }
        }

        public static float unscaledTime
        {
            get { return s_fUnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_fUnscaledDeltaTime; }
        }

        public static float smoothDeltaTime
        {
            // Unsmoothed in this stub: it is the last frame's scaled step, whereas Unity averages
            // over recent frames.
            get { return s_fDeltaTime; }
        }

        /// <summary>
        /// Time since the start, unscaled (simulated, so that runs repeat).
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return s_fUnscaledTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        /// <summary>
        /// Time at the start of the last fixed step.
        /// </summary>
        public static float fixedTime
        {
            get { return s_fFixedTime; }
        }

        public static float timeScale { get; set; } = 1.0f;

        public static int frameCount
        {
            get { return s_iFrameCount; }
        }

        internal static void Advance(float fDeltaTime)
        {
            s_iFrameCount++;
            s_fUnscaledDeltaTime = fDeltaTime;
            s_fUnscaledTime += fDeltaTime;
            s_fDeltaTime = fDeltaTime * timeScale;
            s_fTime += s_fDeltaTime;
        }

        internal static void Reset()
        {
            s_fTime = s_fDeltaTime = s_fUnscaledTime = s_fUnscaledDeltaTime = s_fFixedTime = 0.0f;
            s_iFrameCount = 0;
            s_bInFixedTimeStep = false;
            timeScale = 1.0f;
            fixedDeltaTime = 0.02f;
        }
    }

    /// <summary>
    /// Kind of a log message.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    /// <summary>
    /// Logs to the console and to the host's log; the drawing calls are plain.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild { get; internal set; }

        public static void Log(object oMessage)
        {
            // The context object is ignored in every overload, whereas Unity uses it to point at
            // the object in the editor.
            Host.Write(LogType.Log, Convert.ToString(oMessage));
        }

        public static void Log(object oMessage, Object oContext)
        {
            Log(oMessage);
        }

        public static void LogWarning(object oMessage)
        {
            Host.Write(LogType.Warning, Convert.ToString(oMessage));
        }

        public static void LogWarning(object oMessage, Object oContext)
        {
            LogWarning(oMessage);
        }

        public static void LogError(object oMessage)
        {
            Host.Write(LogType.Error, Convert.ToString(oMessage));
        }

        public static void LogError(object oMessage, Object oContext)
        {
            LogError(oMessage);
        }

        public static void LogException(Exception oException)
        {
            Host.Write(LogType.Exception, oException.GetType().Name + ": " + oException.Message + "\n" + oException.StackTrace);
        }

        /// <summary>
        /// Both drawing calls do nothing here, whereas Unity draws the line in the editor's scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 v3Start, Vector3 v3End, Color oColor = default(Color), float fDuration = 0.0f, bool bDepthTest = true)
        {
        }

        public static void DrawRay(Vector3 v3Start, Vector3 v3Direction, Color oColor = default(Color), float fDuration = 0.0f, bool bDepthTest = true)
        {
        }
    }

    /// <summary>
    /// Small values kept between runs in a file under the persistent data path.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_asValues;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_asValues == null)
                {
                    s_asValues = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string sLine in File.ReadAllLines(FilePath))
                        {
                            // A key holding '=' splits at its first '=' on reload, and lines with
                            // no '=' or starting with one are dropped.
                            int iSplit = sLine.IndexOf('=');
                            if (iSplit > 0)
                            {
                                s_asValues[sLine.Substring(0, iSplit)] = sLine.Substring(iSplit + 1);
                            }
                        }
                    }
                }
                return s_asValues;
            }
        }

        public static int GetInt(string sKey, int iDefaultValue = 0)
        {
            return Values.TryGetValue(sKey, out string sValue) && int.TryParse(sValue, out int iValue) ? iValue : iDefaultValue;
        }

        public static void SetInt(string sKey, int iValue)
        {
            Values[sKey] = iValue.ToString();
            // This stub writes the whole file on every SetInt, whereas Unity saves only on Save or
            // quit.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> asLines = new List<string>();
            foreach (KeyValuePair<string, string> oPair in Values)
            {
                asLines.Add(oPair.Key + "=" + oPair.Value);
            }
            File.WriteAllLines(FilePath, asLines);
        }

        internal static void Forget()
        {
            s_asValues = null;
        }
    }

    /// <summary>
    /// Platforms the game can run on.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    /// <summary>
    /// Priority of background loading, kept only.
    /// </summary>
    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    /// <summary>
    /// The running application: platform, data path, URLs opened and quit requests (recorded for the host).
    /// </summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Raised for every message logged.
        /// </summary>
        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// Platform the game runs on (the host may set another).
        /// </summary>
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Folder of the save files (the host may set another).
        /// </summary>
        public static string persistentDataPath { get; internal set; } = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH") ?? Path.Combine(Environment.CurrentDirectory, "save");

        /// <summary>
        /// Folder of the streaming assets (asset bundles).
        /// </summary>
        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>
        /// Records the URL for the host; nothing is opened.
        /// </summary>
        public static void OpenURL(string sUrl)
        {
            Host.s_asOpenedUrls.Add(sUrl);
            Debug.Log("Application.OpenURL: " + sUrl);
        }

        /// <summary>
        /// Sends OnApplicationQuit and stops the host's loop.
        /// </summary>
        public static void Quit()
        {
            if (Host.QuitRequested)
            {
                return;
            }
            Host.QuitRequested = true;
            Debug.Log("Application.Quit");
            Engine.Broadcast("OnApplicationQuit", null, false);
        }

        internal static void RaiseLog(string sMessage, string sStackTrace, LogType eType)
        {
            logMessageReceived?.Invoke(sMessage, sStackTrace, eType);
            logMessageReceivedThreaded?.Invoke(sMessage, sStackTrace, eType);
        }
    }

    /// <summary>
    /// A screen resolution.
    /// </summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    /// <summary>
    /// The mouse cursor, shown unless the game hides it.
    /// </summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>
    /// The screen: size and resolutions (the host may set the size).
    /// </summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1280;

        public static int height { get; internal set; } = 720;

        public static bool fullScreen { get; set; }

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of three, whereas Unity answers with the modes the monitor
                // supports.
                return new Resolution[]
                {
                    new Resolution { width = 640, height = 360, refreshRate = 60 },
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int iWidth, int iHeight, bool bFullscreen)
        {
            width = iWidth;
            height = iHeight;
            fullScreen = bFullscreen;
        }

        /// <summary>
        /// The refresh rate is ignored in this stub.
        /// </summary>
        public static void SetResolution(int iWidth, int iHeight, bool bFullscreen, int iPreferredRefreshRate)
        {
            SetResolution(iWidth, iHeight, bFullscreen);
        }
    }

    /// <summary>
    /// The device, answered from this machine.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static bool supportsImageEffects
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Resources: text files that the game's assembly carries as embedded resources named "Resources/&lt;path&gt;.&lt;ext&gt;".
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The text resource at that path (without extension), or null.
        /// </summary>
        public static T Load<T>(string sPath) where T : Object
        {
            foreach (System.Reflection.Assembly oAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (oAssembly.IsDynamic)
                {
                    continue;
                }
                foreach (string sResource in oAssembly.GetManifestResourceNames())
                {
                    // Only TextAsset can be loaded: any other T gives null here, whereas Unity
                    // loads assets of any type.
                    if (Path.ChangeExtension(sResource, null) == "Resources/" + sPath && typeof(T).IsAssignableFrom(typeof(TextAsset)))
                    {
                        using (Stream oStream = oAssembly.GetManifestResourceStream(sResource))
                        using (MemoryStream oBytes = new MemoryStream())
                        {
                            oStream.CopyTo(oBytes);
                            return (T)(Object)new TextAsset(oBytes.ToArray()) { name = Path.GetFileName(sPath) };
                        }
                    }
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Done at once, whereas Unity unloads in the background and finishes later.
            AsyncOperation oOperation = new AsyncOperation();
            oOperation.progress = 1.0f;
            oOperation.m_bDone = true;
            return oOperation;
        }
    }
}
