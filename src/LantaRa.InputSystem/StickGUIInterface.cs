using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// The graphics of the virtual stick that the StickManager drives from a touch.
    /// </summary>
    public interface StickGUIInterface
    {
        /// <summary>
        /// Shows the stick centred on a screen position.
        /// </summary>
        void ShowVirtualStick(Vector3 v3Position);

        /// <summary>
        /// Hides the stick.
        /// </summary>
        void HideVirtualStick();

        /// <summary>
        /// Called when a touch may start the stick.
        /// </summary>
        void EnableGUI();

        /// <summary>
        /// Moves the stick's knob toward a screen position and answers the stick's direction (-1..1 on x and y).
        /// </summary>
        Vector3 MoveVirtualStickGUI(Vector3 v3Position);
    }
}
