/// <summary>
/// Keys of the values kept in the save
/// </summary>
public static class Savenames
{
    /// <summary>
    /// Name of the level played last
    /// </summary>
    public const string LatestPlayedLevel = "LatestPlayedLevel";

    /// <summary>
    /// Name of the main menu scene
    /// </summary>
    public const string MainMenu = "GUI_MainMenu";

    /// <summary>
    /// Prefix of the key that tells whether a god power was acquired (followed by the EPower)
    /// </summary>
    public const string GodPowerPrefix = "GodPower_";

    /// <summary>
    /// Set once the mask has been caught the first time
    /// </summary>
    public const string FirstMaskCatched = "FirstMaskCatched";

    /// <summary>
    /// Prefix of the key of the last spawn point fired on a level (followed by the level name)
    /// </summary>
    public const string LastSpawnPointOnLevel = "LastSpawnPointOnLevel_";
}
