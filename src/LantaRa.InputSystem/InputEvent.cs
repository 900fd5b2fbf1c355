using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// A listener of the InputDispatcher: the screen position of the input (or a stick or flick direction) and the
    /// id of the pointer, key or axis that gave it.
    /// </summary>
    public delegate void InputEvent(Vector3 v3Position, int iPointerID);
}
