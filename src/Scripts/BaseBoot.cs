using System.Collections;
using UnityEngine;

namespace LantaRa
{
    /// <summary>
    /// Start-up of the boot scene: applies the saved settings, waits for the asset bundles, then loads the main menu
    /// </summary>
    public abstract class BaseBoot : ABLoader
    {
        #region Unity Hooks
        protected virtual void Awake()
        {
            LocalizationManager.SetSavedLanguage();
        }

        protected virtual void Start()
        {
            StartCoroutine(WaitForBundles());
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Called once the asset bundles are ready; loads the main menu
        /// </summary>
        protected virtual void LoadedDone()
        {
            StartCoroutine(LoadLevel(Savenames.MainMenu, false, true));
        }
        #endregion

        #region Private Methods
        private IEnumerator WaitForBundles()
        {
            while (ABManager.Instance.Manifest == null)
            {
                yield return null;
            }
            LoadedDone();
        }
        #endregion
    }
}
