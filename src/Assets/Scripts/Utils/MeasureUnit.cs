/// <summary>
/// Three time units, ticks, milliseconds and seconds, numbered from zero.
/// </summary>
public enum MeasureUnit
{
    Ticks = 0,
    Milliseconds = 1,
    Seconds = 2,
}
