/// <summary>
/// Plant states numbered from zero; COUNT equals the number of states before it.
/// </summary>
public enum PlantState
{
    BULB = 0,
    BASE = 1,
    GROWTH = 2,
    COUNT = 3,
}
