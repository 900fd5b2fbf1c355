namespace PRIRALIX
{
    /// <summary>
    /// How the player controls the Tramp, chosen in the menus and saved under TrampPlayerInput.TouchInputTypeKey.
    /// </summary>
    public enum TouchInputType
    {
        /// <summary>
        /// Nothing chosen yet.
        /// </summary>
        INVALID = -1,
        /// <summary>
        /// Touch gestures (tap where to go), or keyboard and mouse.
        /// </summary>
        GESTURE = 0,
        /// <summary>
        /// A gamepad.
        /// </summary>
        GAMEPAD = 1,
        /// <summary>
        /// The virtual stick on the left half of the screen and a jump button on the right.
        /// </summary>
        VIRTUAL_STICK = 2
    }
}
