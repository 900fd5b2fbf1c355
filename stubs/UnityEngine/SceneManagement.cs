// Stand-in of the Unity engine for the game's scripts: SceneManager loading the scenes that the host registered
// by name and build index (objects not kept by DontDestroyOnLoad are destroyed; sceneLoaded is raised).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// How a scene is loaded.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>
    /// A loaded scene.
    /// </summary>
    public struct Scene
    {
        private readonly int m_iHandle;
        private readonly string m_sName;
        private readonly int m_iBuildIndex;

        internal Scene(int iHandle, string sName, int iBuildIndex)
        {
            m_iHandle = iHandle;
            m_sName = sName;
            m_iBuildIndex = iBuildIndex;
        }

        public int handle
        {
            get { return m_iHandle; }
        }

        /// <summary>
        /// Name of the scene (empty for none).
        /// </summary>
        public string name
        {
            get { return m_sName ?? string.Empty; }
        }

        public bool IsValid()
        {
            return m_iHandle != 0;
        }

        public static bool operator ==(Scene oA, Scene oB)
        {
            return oA.m_iHandle == oB.m_iHandle;
        }

        public static bool operator !=(Scene oA, Scene oB)
        {
            return oA.m_iHandle != oB.m_iHandle;
        }

        public override bool Equals(object oOther)
        {
            return oOther is Scene oScene && oScene.m_iHandle == m_iHandle;
        }

        public override int GetHashCode()
        {
            return m_iHandle;
        }
    }

    /// <summary>
    /// Loads the scenes that the host registered.
    /// </summary>
    public static class SceneManager
    {
        /// <summary>
        /// Raised after a scene's objects got Awake and OnEnable.
        /// </summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Raised when a scene is unloaded.
        /// </summary>
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene()
        {
            return Engine.ActiveScene;
        }

        /// <summary>
        /// Loads the scene at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sSceneName, LoadSceneMode eMode = LoadSceneMode.Single)
        {
            Engine.RequestLoad(Find(sSceneName, -1), eMode);
        }

        public static void LoadScene(int iSceneBuildIndex, LoadSceneMode eMode = LoadSceneMode.Single)
        {
            Engine.RequestLoad(Find(null, iSceneBuildIndex), eMode);
        }

        /// <summary>
        /// Loads the scene over the next frames; it waits at 0.9 while allowSceneActivation is false.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sSceneName, LoadSceneMode eMode = LoadSceneMode.Single)
        {
            return Engine.RequestLoad(Find(sSceneName, -1), eMode);
        }

        public static AsyncOperation LoadSceneAsync(int iSceneBuildIndex, LoadSceneMode eMode = LoadSceneMode.Single)
        {
            return Engine.RequestLoad(Find(null, iSceneBuildIndex), eMode);
        }

        private static Engine.SceneEntry Find(string sName, int iIndex)
        {
            Engine.SceneEntry oEntry = Engine.FindScene(sName, iIndex);
            if (oEntry == null)
            {
                throw new ArgumentException("Scene '" + (sName ?? iIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
            }
            return oEntry;
        }

        internal static void RaiseLoaded(Scene oScene, LoadSceneMode eMode)
        {
            sceneLoaded?.Invoke(oScene, eMode);
        }

        internal static void RaiseUnloaded(Scene oScene)
        {
            sceneUnloaded?.Invoke(oScene);
        }

        internal static void ClearListeners()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
