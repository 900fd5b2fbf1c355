using UnityEngine;

namespace LantaRa
{
    /// <summary>
    /// Singleton class base.
    /// To avoid singletons being destroyed x times:
    /// 
    /// 1 - Call base.DontDestroyOnLoad in case this is a singleton that must be persistant 
    ///     just in case this is the first scene.
    /// 2 - If you need to call something when doing singleton initialization, call it in Init()
    ///     instead of Awake()
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        private static T m_scpInstance;

        /// <summary>
        /// Set only through DontDestroyOnLoad(); decides whether the static reference survives
        /// disables and scene loads.
        /// </summary>
        protected bool m_bDontDestroyOnLoad;
        /// <summary>
        /// Per component, so a replacement instance runs Init again.
        /// </summary>
        protected bool m_bInitialized;

        /// <summary>
        /// Make constructor protected by default to avoid future problems
        /// if someone accidentally creates a new instance of this class.
        /// </summary>
        protected Singleton()
        {
        }


        /// <summary>
        /// Tells wether the instance is being closed.
        /// </summary>
        /// <value>The instance.</value>
        private static bool m_bShuttingDown = false;


        /// <summary>
        /// Registers the instance, destroys duplicates and initializes the singleton once
        /// </summary>
        private void Awake()
        {
            // Static fields are per closed type, so each T has its own instance and shutdown flag.
            if (m_scpInstance == null)
            {
                m_scpInstance = GetComponent(typeof(T)) as T;
            }
            else if (this != m_scpInstance)
            {
                // A second component destroys its whole GameObject, including any other components
                // on it.
                Destroy(gameObject);
                return;
            }

            //Initialize singleton only once
            if (!m_bInitialized)
            {
                Init();
            }

            m_bInitialized = true;
        }

        /// <summary>
        /// Method to initialize singleton controller, just in case Awake was used by derived class
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// If this is a persistant singleton (needs to be present in boot screen)
        /// call this method on Awake()
        /// </summary>
        protected void DontDestroyOnLoad()
        {
            m_bDontDestroyOnLoad = true;
            // Resolves to UnityEngine.Object.DontDestroyOnLoad, not to this method.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// When Unity quits, it destroys objects
        /// </summary>
        protected virtual void OnApplicationQuit()
        {
            // Clean instance just in case it has not been destroyed yet
            m_scpInstance = null;

            //Prevent from being unoperational at any time
            m_bShuttingDown = true;
        }

        /// <summary>
        /// On enable listen scene change
        /// </summary>
        private void OnEnable()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        }

        /// <summary>
        /// On Disable, nullify instance on Non-static persistent instances for safety, to make sure static MonoBehaviours 
        /// are eligible to garbage collection if scene was destroyed without calling their OnDestroy callback
        /// to avoid memory leaks
        /// </summary>
        protected virtual void OnDisable()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;

            // Persistent instances keep the reference; others drop it so Instance looks again next
            // time.
            if (!m_bDontDestroyOnLoad && m_scpInstance == this)
            {
                m_scpInstance = null;
            }
        }

        /// <summary>
        /// When loading another scene
        /// have to call GC Collect because nullifying the reference does not always make the 
        /// instance be destroyed if it has private variables.
        /// </summary>
        protected virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene oScene, UnityEngine.SceneManagement.LoadSceneMode eSceneMode)
        {
            //nullify if it's not persistant
            if (!m_bDontDestroyOnLoad && m_scpInstance == this)
            {
                m_scpInstance = null;
            }
            // Clears the quit flag, so Instance can create objects again after a load.
            m_bShuttingDown = false;

            //in a case where the singleton is not destroyed when loading a level.
            Resources.UnloadUnusedAssets();
            // Every loaded singleton of every type runs this on each scene load, so a load with
            // several singletons unloads and collects several times.
            System.GC.Collect();
        }

        /// <summary>
        /// Checks if there is reference pointing to the singleton
        /// </summary>
        /// <value><c>true</c> if this instance is available; otherwise, <c>false</c>.</value>
        public static bool IsAvailable
        {
            // Unlike Instance, never creates one.
            get { return !m_bShuttingDown && m_scpInstance != null; }
        }

        /// <summary>
        /// Returns reference pointing to the singleton
        /// Validating if the object was already destroyed because it happens when changing scenes
        /// </summary>
        /// <value>The instance.</value>
        public static T Instance
        {
            get
            {
                if (m_scpInstance == null)
                {
                    // May still leave null while shutting down.
                    CreateInstance();
                }

                return m_scpInstance;
            }
        }

        /// <summary>
        /// Creates the instance
        /// </summary>
        private static void CreateInstance()
        {
            // Not create an instance if app is quitting and object does not exist yet
            if (m_bShuttingDown || m_scpInstance != null)
            {
                return;
            }

            // Reuses one already in the scene; FindObjectOfType skips inactive objects.
            m_scpInstance = FindObjectOfType<T>();

            // Create dynamically a Singleton instance if it has not been created yet
            if (m_scpInstance == null)
            {
                string sType = typeof(T).ToString();
                GameObject goSingleton = new GameObject(sType);
                // AddComponent runs Awake at once, which registers the component and calls Init
                // before this assignment.
                m_scpInstance = goSingleton.AddComponent<T>();
            }
        }
    }
}
