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
        private static readonly List<string> s_asRegistered = new List<string>();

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
            if (!s_asRegistered.Contains(sName))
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
                List<string> asBundles = new List<string>(s_asRegistered);
                asBundles.Remove(name);
                return (T)(Object)new AssetBundleManifest(asBundles.ToArray());
            }
            return null;
        }

        public void Unload(bool bUnloadAllLoadedObjects)
        {
            m_bDestroyed = true;
        }

        internal static void Register(string sName)
        {
            if (!s_asRegistered.Contains(sName))
            {
                s_asRegistered.Add(sName);
            }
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
        /// Registers an asset bundle by name (e.g. "levels/level_01").
        /// </summary>
        public static void RegisterAssetBundle(string sName)
        {
            AssetBundle.Register(sName);
        }
    }
}
