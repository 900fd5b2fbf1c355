namespace LantaRa.InputSystem
{
    /// <summary>
    /// What the player asks for; Commands maps keys, pad controls and pointers to these.
    /// </summary>
    public enum eInputCommand
    {
        LEFT,
        RIGHT,
        UP,
        DOWN,
        JUMP,
        SKIP,
        /// <summary>
        /// Puts the mask on or off (God mode).
        /// </summary>
        MASK,
        SUNRAY,
        SUNMOONCHANGELEFT,
        SUNMOONCHANGERIGHT,
        MOONPHASECHANGE,
        LEFT_STICK,
        RIGHT_STICK,
        /// <summary>
        /// A pointer (finger or mouse button) on the screen.
        /// </summary>
        TOUCH,
        /// <summary>
        /// A pointer on the screen, as read by the virtual stick.
        /// </summary>
        TOUCH_VIRTUAL_STICK
    }
}
