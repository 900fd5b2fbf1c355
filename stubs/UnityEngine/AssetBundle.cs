// Stand-in of the Unity engine for the game's scripts: asset bundles, plain. The host registers bundles by name
// with the scenes they hold; a bundle's manifest lists the registered bundles.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// A bundle the host registered.
    /// </summary>
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, string[]> s_asRegistered = new Dictionary<string, string[]>();

        static AssetBundle()
        {
            Engine.Resetting += s_asRegistered.Clear;
        }

        /// <summary>
        /// The registered bundle at that path under the streaming assets, or null.
        /// </summary>
        public static AssetBundle LoadFromFile(string sPath)
        {
            string sName = sPath.Replace('\\', '/');
            string sRoot = Application.streamingAssetsPath.Replace('\\', '/') + "/";
            sName = sName.StartsWith(sRoot) ? sName.Substring(sRoot.Length) : Path.GetFileName(sName);
            if (!s_asRegistered.ContainsKey(sName))
            {
                return null;
            }
            return new AssetBundle { name = sName };
        }

        /// <summary>
        /// The asset of that name; a bundle's manifest ("AssetBundleManifest") lists the other registered bundles.
        /// </summary>
        public T LoadAsset<T>(string sName) where T : Object
        {
            if (typeof(T) == typeof(AssetBundleManifest))
            {
                List<string> asBundles = new List<string>(s_asRegistered.Keys);
                asBundles.Remove(name);
                return (T)(Object)new AssetBundleManifest(asBundles.ToArray());
            }
            return null;
        }

        public void Unload(bool bUnloadAllLoadedObjects)
        {
            m_bDestroyed = true;
        }

        internal static void Register(string sName, string[] asScenes)
        {
            s_asRegistered[sName] = asScenes;
        }
    }

    /// <summary>
    /// The list of the bundles.
    /// </summary>
    public class AssetBundleManifest : Object
    {
        private readonly string[] m_asBundles;

        internal AssetBundleManifest(string[] asBundles)
        {
            m_asBundles = asBundles;
        }

        public string[] GetAllAssetBundles()
        {
            return (string[])m_asBundles.Clone();
        }
    }

    public static partial class Host
    {
        /// <summary>
        /// Registers an asset bundle by name (e.g. "levels/level_01") with the scenes it holds.
        /// </summary>
        public static void RegisterAssetBundle(string sName, params string[] asScenes)
        {
            AssetBundle.Register(sName, asScenes);
        }
    }
}
