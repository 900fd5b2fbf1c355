using System;
using System.Collections.Generic;
using UnityEngine;

namespace LantaRa
{
    /// <summary>
    /// Languages of the texts (columns of the Localization text file)
    /// </summary>
    public enum LanguageCode
    {
        EN,
        FR
    }

    /// <summary>
    /// Texts of the game by LocalizationKey in the current language, read from the Localization resource:
    /// one line a key, the key then the text of each language, separated by tabs, in LanguageCode's order
    /// </summary>
    public static class LocalizationManager
    {
        #region Attributes, properties
        private const string mk_sResource = "Localization";
        private const string mk_sLanguageSave = "Language";

        private static Dictionary<LocalizationKey, string[]> m_dTexts;

        private static LanguageCode m_eCurrentLanguage = LanguageCode.EN;

        /// <summary>
        /// Language the texts are given in
        /// </summary>
        public static LanguageCode CurrentLanguage
        {
            get { return m_eCurrentLanguage; }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Text of the key in the current language (in English when it has no translation)
        /// </summary>
        public static string GetKeyText(LocalizationKey eKey)
        {
            string[] asTexts;
            if (!Texts.TryGetValue(eKey, out asTexts))
            {
                Debug.LogWarning("No text for " + eKey);
                return eKey.ToString();
            }

            int iLanguage = (int)m_eCurrentLanguage;
            return iLanguage < asTexts.Length && asTexts[iLanguage] != string.Empty ? asTexts[iLanguage] : asTexts[0];
        }

        /// <summary>
        /// Changes the language and saves it
        /// </summary>
        public static void SetLanguage(LanguageCode eCode)
        {
            m_eCurrentLanguage = eCode;
            SaveLanguage();
        }

        /// <summary>
        /// Writes the current language in the save
        /// </summary>
        public static void SaveLanguage()
        {
            SaveLoad.SetString(mk_sLanguageSave, m_eCurrentLanguage.ToString());
        }

        /// <summary>
        /// Takes the language written in the save, if any
        /// </summary>
        public static void SetSavedLanguage()
        {
            string sCode = SaveLoad.GetString(mk_sLanguageSave, string.Empty);
            LanguageCode eCode;
            if (Enum.TryParse(sCode, out eCode))
            {
                m_eCurrentLanguage = eCode;
            }
        }
        #endregion

        #region Private functions
        private static Dictionary<LocalizationKey, string[]> Texts
        {
            get
            {
                if (m_dTexts == null)
                {
                    m_dTexts = new Dictionary<LocalizationKey, string[]>();
                    TextAsset oFile = Resources.Load<TextAsset>(mk_sResource);
                    foreach (string sLine in oFile.text.Split('\n'))
                    {
                        string[] asColumns = sLine.TrimEnd('\r').Split('\t');
                        LocalizationKey eKey;
                        if (asColumns.Length > 1 && Enum.TryParse(asColumns[0], out eKey))
                        {
                            string[] asTexts = new string[asColumns.Length - 1];
                            for (int i = 1; i < asColumns.Length; ++i)
                            {
                                asTexts[i - 1] = asColumns[i].Replace("\\n", "\n");
                            }
                            m_dTexts[eKey] = asTexts;
                        }
                    }
                }
                return m_dTexts;
            }
        }
        #endregion
    }
}
