namespace LantaRa.InputSystem
{
    /// <summary>
    /// State of the game the input is dispatched for: listeners register for one state and only hear the input
    /// given while the InputManager is in it (the Tramp on foot, or God mode).
    /// </summary>
    public enum eInputState
    {
        HUMANSTATE,
        GODSTATE
    }
}
