/*
 * Shared enums for achievements, camera modes, cloud weather, cursors, final boss phases and
 * powers, plus string identifiers for Android achievements. Every enum ends in COUNT, equal to the
 * number of real values; five of them begin with a -1 sentinel so the first real value is 0.
 */
using UnityEngine;

public enum AchievementType
{
    RIDE_ETERNAL,
    ALL_COLLECTIBLE,
    COLLECTIBLE_LEV_1,
    COLLECTIBLE_LEV_2A,
    COLLECTIBLE_LEV_3,
    COLLECTIBLE_LEV_4,
    COLLECTIBLE_LEV_2B,
    COLLECTIBLE_LEV_5,
    DIE_BEGIN,
    ALL_SECRETS_AREAS,
    GOD_SPEED,
    WALK_IN_SKATEPARK,
    USE_PORTALS,
    RAIN_FOREVER,
    FINAL_BOSS_TWICE,
    WALK_FOR_MILES,
    FALL_FROM_HIGHT,
    SWIM_FOR_TIME,
    PLAY_BY_NIGHT,
    DIE_MANY_TIMES,
    /// <summary>
    /// COUNT is 20, the number of achievements above it; new entries go before it to keep that
    /// true.
    /// </summary>
    COUNT
}

/// <summary>
/// Holds 19 identifiers, against 20 AchievementType values.
/// </summary>
public static class AchievementsAndroidCostants
{
    public const string achievement_how_to_train_your_beggar = "ACHIEVEMENT_ID_PLACEHOLDER_01";
    public const string achievement_there_are_more_things_in_heaven_and_earth = "ACHIEVEMENT_ID_PLACEHOLDER_02";
    public const string achievement_crystal_master = "ACHIEVEMENT_ID_PLACEHOLDER_03";
    public const string achievement_ride_eternal_shiny_and_chrome = "ACHIEVEMENT_ID_PLACEHOLDER_04";
    public const string achievement_heaven_cant_wait = "ACHIEVEMENT_ID_PLACEHOLDER_05";
    public const string achievement_to_rebehold_the_stars = "ACHIEVEMENT_ID_PLACEHOLDER_06";
    public const string achievement_how_many_miles_must_a_beggar_walk = "ACHIEVEMENT_ID_PLACEHOLDER_07";
    public const string achievement_it_can_rain_forever = "ACHIEVEMENT_ID_PLACEHOLDER_08";
    public const string achievement_merely_a_setback = "ACHIEVEMENT_ID_PLACEHOLDER_09";
    public const string achievement_godspeed = "ACHIEVEMENT_ID_PLACEHOLDER_10";
    public const string achievement_a_quantum_leap_of_faith = "ACHIEVEMENT_ID_PLACEHOLDER_11";
    public const string achievement_chevron_eight_engaged = "ACHIEVEMENT_ID_PLACEHOLDER_12";
    public const string achievement_justice_master = "ACHIEVEMENT_ID_PLACEHOLDER_13";
    public const string achievement_timeless_master = "ACHIEVEMENT_ID_PLACEHOLDER_14";
    public const string achievement_friedrich_was_right = "ACHIEVEMENT_ID_PLACEHOLDER_15";
    public const string achievement_call_me_ishmael = "ACHIEVEMENT_ID_PLACEHOLDER_16";
    public const string achievement_master_of_the_spheres = "ACHIEVEMENT_ID_PLACEHOLDER_17";
    public const string achievement_gorge_master = "ACHIEVEMENT_ID_PLACEHOLDER_18";
    public const string achievement_of_hawks_and_beggars = "ACHIEVEMENT_ID_PLACEHOLDER_19";
}

public enum CameraBehaviours
{
    /// <summary>
    /// NONE = -1 puts Human at 0 and COUNT at 4.
    /// </summary>
    NONE = -1,
    Human,
    God,
    Cinematic,
    Skate,
    COUNT
}

public enum CloudState
{
    /// <summary>
    /// Values run from PEACE at 0 to THUNDERSTORM at 3; the rain handlers add water only for RAIN,
    /// STORM and THUNDERSTORM.
    /// </summary>
    PEACE,
    RAIN,
    STORM,
    THUNDERSTORM,
    COUNT
}


public enum CursorType
{
    /// <summary>
    /// INVALID = -1 puts IDLE at 0 and COUNT at 5.
    /// </summary>
    INVALID = -1,

    IDLE,
    UI_OVER,
    UI_PRESSED,
    GOD_OVER,
    GOD_PRESSED,

    COUNT
}


public enum EFinalBossCrystalsPhase
{
    INVALID = -1,
    THREE_CRYSTALS,
    TWO_CRYSTALS,
    ONE_CRYSTAL,
    COUNT
}


public enum EFinalFightPhase
{
    INVALID = -1,
    PHASE1,
    PHASE2,
    PHASE3,
    COUNT
}


public enum EPower
{
    /// <summary>
    /// INVALID = -1 keeps RAIN at 0 and COUNT at 4.
    /// </summary>
    INVALID = -1,
    RAIN,
    EARTHROTATE,
    RIFT,
    CELESTIAL,
    COUNT
}
