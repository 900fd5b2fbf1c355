using UnityEngine;

namespace LantaRa
{
    /// <summary>
    /// Graphic quality levels, from the lowest
    /// </summary>
    public enum QualityLevel
    {
        BASE,
        LOW,
        MEDIUM,
        HIGH
    }

    /// <summary>
    /// The graphic settings the player chose (saved by GUI_GraphicSettings) and what the device is
    /// </summary>
    public static class Quality
    {
        private const string mk_sQuality = "Quality";
        private const string mk_sAntialiasing = "Antialiasing";

        /// <summary>
        /// Saved antialiasing level (0, 2, 4 or 8)
        /// </summary>
        public static int AALevel
        {
            get { return SaveLoad.GetInt(mk_sAntialiasing, 0); }
        }

        /// <summary>
        /// Saved quality level
        /// </summary>
        public static QualityLevel QualityLevel
        {
            get { return (QualityLevel)SaveLoad.GetInt(mk_sQuality, (int)QualityLevel.HIGH); }
        }

        /// <summary>
        /// True when the high quality assets are used
        /// </summary>
        public static bool UseHighQuality()
        {
            return QualityLevel >= QualityLevel.HIGH;
        }

        /// <summary>
        /// True on screens that are not a handheld's
        /// </summary>
        public static bool IsBigScreen()
        {
            return Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer;
        }
    }
}
