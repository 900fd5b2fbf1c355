using UnityEngine;

namespace LantaRa
{
    /// <summary>
    /// Loads the next level; the Loading screen beside it fades in before and out in the new level
    /// </summary>
    public class LevelLoader : ABLoader
    {
        /// <summary>
        /// Level loaded by LoadLevel()
        /// </summary>
        [SerializeField]
        private string m_sLevelToLoad;

        /// <summary>
        /// Loads the level set on the loader
        /// </summary>
        public void LoadLevel()
        {
            LoadMidLevel(m_sLevelToLoad);
        }

        /// <summary>
        /// Loads the given level in place of the current one
        /// </summary>
        public void LoadMidLevel(string sLevelName)
        {
            StartCoroutine(LoadLevel(sLevelName, false, true));
        }
    }
}
