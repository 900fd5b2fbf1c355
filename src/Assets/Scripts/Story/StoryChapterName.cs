/// <summary>
/// Story chapters numbered from zero, with NONE as -1; COUNT equals the nine chapters from
/// MEMORY_INTRO through MEMORY_THE_SECRET_END.
/// </summary>
public enum StoryChapterName
{
    NONE = -1,
    MEMORY_INTRO = 0,
    MEMORY_1 = 1,
    MEMORY_2 = 2,
    MEMORY_3 = 3,
    MEMORY_4 = 4,
    MEMORY_5 = 5,
    MEMORY_6 = 6,
    MEMORY_THE_END = 7,
    MEMORY_THE_SECRET_END = 8,
    COUNT = 9,
}
