namespace LantaRa.InputSystem
{
    /// <summary>
    /// Kind of input event, recognised by one BaseInputType each.
    /// </summary>
    public enum eInputType
    {
        /// <summary>
        /// A key, button or pointer is pressed (screen position, or zero for a key).
        /// </summary>
        DOWN,
        /// <summary>
        /// A key, button or pointer is released.
        /// </summary>
        UP,
        /// <summary>
        /// A short press released where it started.
        /// </summary>
        TAPUP,
        /// <summary>
        /// A quick swipe released; the position is the swipe's direction.
        /// </summary>
        FLICK,
        /// <summary>
        /// A stick's direction (-1..1 on x and y), sent while it is pushed and once when it comes back.
        /// </summary>
        STICK
    }
}
