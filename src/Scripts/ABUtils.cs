namespace LantaRa
{
    /// <summary>
    /// Names of the asset bundles
    /// </summary>
    public static class ABUtils
    {
        /// <summary>
        /// Folder of the level bundles (a level's bundle is this, a slash and its name in lower case)
        /// </summary>
        public const string LevelsBundle = "levels";

        /// <summary>
        /// Suffix of the bundles used with high quality
        /// </summary>
        public const string HighQualitySuffix = "_hq";

        /// <summary>
        /// Suffix of the bundles used with low quality
        /// </summary>
        public const string LowQualitySuffix = "_lq";
    }
}
