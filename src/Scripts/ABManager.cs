/*
 * Keeps one manager object across scene loads, made on first use of Instance. Its Awake loads the
 * manifest bundle and stores the manifest through a callback, so Manifest stays null at least
 * until the next frame. Bundles are loaded from StreamingAssets and kept by name until unloaded.
 * LoadLevel looks the level's bundle up in the manifest before starting the scene load, so it
 * needs Manifest set first.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LantaRa
{
    /// <summary>
    /// Loads the asset bundles (their manifest first) and the levels they hold; kept across scenes
    /// </summary>
    public class ABManager : MonoBehaviour
    {
        #region Attributes, properties
        private const string mk_sManifestBundle = "AssetBundles";
        private const string mk_sManifestAsset = "AssetBundleManifest";

        private static ABManager s_oInstance;

        private AssetBundleManifest m_oManifest;

        /// <summary>
        /// Loaded bundles, keyed by the name they were asked for. A failed load is not kept, so
        /// asking again retries it.
        /// </summary>
        private readonly Dictionary<string, AssetBundle> m_dBundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// The manager, made on first use
        /// </summary>
        public static ABManager Instance
        {
            get
            {
                // Unity's null check is also true for a destroyed manager, so a new one is made
                // then.
                if (s_oInstance == null)
                {
                    GameObject oManager = new GameObject("ABManager");
                    DontDestroyOnLoad(oManager);
                    s_oInstance = oManager.AddComponent<ABManager>();
                }
                return s_oInstance;
            }
        }

        /// <summary>
        /// The bundles' manifest (null until it is loaded)
        /// </summary>
        public AssetBundleManifest Manifest
        {
            get { return m_oManifest; }
        }
        #endregion

        #region Unity hooks
        private void Awake()
        {
            StartCoroutine(LoadBundle(mk_sManifestBundle, oBundle => m_oManifest = oBundle != null ? oBundle.LoadAsset<AssetBundleManifest>(mk_sManifestAsset) : null));
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Loads a bundle and keeps it
        /// </summary>
        public Coroutine LoadBundle(string sName)
        {
            return StartCoroutine(LoadBundle(sName, null));
        }

        /// <summary>
        /// Loads a level, from its bundle when there is one
        /// </summary>
        public ABLoadLevel LoadLevel(string sLevelName, bool bAdditive, bool bAsync)
        {
            // A level named Forest is looked up as LevelsBundle/forest, while the scene itself is
            // loaded by its name as given.
            string sBundle = ABUtils.LevelsBundle + "/" + sLevelName.ToLower();
            if (System.Array.IndexOf(m_oManifest.GetAllAssetBundles(), sBundle) >= 0)
            {
                // A coroutine runs up to its first yield at once, so this bundle is loaded and
                // kept before the scene load starts.
                LoadBundle(sBundle);
            }
            return new ABLoadLevel(SceneManager.LoadSceneAsync(sLevelName, bAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single));
        }

        /// <summary>
        /// Unloads a kept bundle
        /// </summary>
        public void UnloadBundle(string sName)
        {
            AssetBundle oBundle;
            if (m_dBundles.TryGetValue(sName, out oBundle))
            {
                // False keeps objects already loaded from the bundle. Removing the entry lets a
                // later load read the file again.
                oBundle.Unload(false);
                m_dBundles.Remove(sName);
            }
        }
        #endregion

        #region Private functions
        private IEnumerator LoadBundle(string sName, System.Action<AssetBundle> oLoaded)
        {
            AssetBundle oBundle;
            if (!m_dBundles.TryGetValue(sName, out oBundle))
            {
                oBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, sName));
                if (oBundle != null)
                {
                    m_dBundles[sName] = oBundle;
                }
                else
                {
                    Debug.LogError("Asset bundle " + sName + " not found");
                }
            }
            // The callback always comes at least one frame after the call, even for a bundle that
            // was already kept.
            yield return null;
            if (oLoaded != null)
            {
                oLoaded(oBundle);
            }
        }
        #endregion
    }
}
