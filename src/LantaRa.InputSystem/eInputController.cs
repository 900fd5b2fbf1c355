namespace LantaRa.InputSystem
{
    /// <summary>
    /// The device a BaseInputController reads.
    /// </summary>
    public enum eInputController
    {
        KEYBOARD,
        JOYSTICK,
        MOUSE,
        TOUCH
    }
}
