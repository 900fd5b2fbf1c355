/// <summary>
/// Three progress states for a map spawn point: not reached, next, or done.
/// </summary>
public enum MapSpawnPointStatus
{
    NOT_REACHED = 0,
    NEXT = 1,
    DONE = 2,
}
