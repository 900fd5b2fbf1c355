using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// The screen pointers of the platform, on the UI's event system: the fingers on the screen (by finger id)
    /// and the mouse (by button: 0 left, 1 right, 2 middle), as PointerEventData the game reads between the
    /// input events (drags, positions of held pointers). Each frame (once, from its own Update or the InputManager's)
    /// it sends the UI element under a pointer its press and release, and a click when released over it, as Unity's
    /// pointer input module does; a press that went to the UI is left to it by the game's controllers.
    /// </summary>
    [RequireComponent(typeof(EventSystem))]
    public class PlatformPointerInputModule : MonoBehaviour
    {
        #region Attributes, properties
        /// <summary>
        /// Left, right and middle buttons. Their pointer ids are -1, -2 and -3, so they never clash
        /// with finger ids from 0.
        /// </summary>
        private const int mk_iMouseButtonCount = 3;

        /// <summary>
        /// How many fingers are followed at once (finger ids 0 to PointerCount - 1).
        /// </summary>
        [SerializeField]
        private int m_iPointerCount = 10;

        private EventSystem m_oEventSystem;

        private readonly Dictionary<int, PointerEventData> m_dicTouchPointers = new Dictionary<int, PointerEventData>();
        private readonly List<int> m_aiEndedTouches = new List<int>();
        private PointerEventData[] m_aoMousePointers;
        private bool m_bMouseUsed;
        private Vector3 m_v3LastMousePosition;
        /// <summary>
        /// Starts at -1 so the first call in any frame, frame 0 included, does run.
        /// </summary>
        private int m_iLastUpdateFrame = -1;
        private readonly List<RaycastResult> m_aoRaycastResults = new List<RaycastResult>();

        /// <summary>
        /// How many fingers are followed at once.
        /// </summary>
        public int PointerCount
        {
            get { return m_iPointerCount; }
        }

        /// <summary>
        /// The event system the pointers belong to.
        /// </summary>
        public EventSystem PlatformEventSystem
        {
            get
            {
                if (m_oEventSystem == null)
                {
                    m_oEventSystem = GetComponent<EventSystem>();
                }
                return m_oEventSystem;
            }
        }
        #endregion

        #region Unity functions
        private void Update()
        {
            UpdatePointers();
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Whether the press of a finger (by its id), or of a mouse button (by its number), went to a UI element:
        /// from the frame it starts to the one it ends.
        /// </summary>
        public bool IsPressOnUI(int iID, bool bMouse)
        {
            PointerEventData oData = null;
            if (!bMouse)
            {
                // A finger's data stays here through the frame after it ends.
                m_dicTouchPointers.TryGetValue(iID, out oData);
            }
            else if (m_bMouseUsed && iID >= 0 && iID < mk_iMouseButtonCount)
            {
                oData = m_aoMousePointers[iID];
            }
            return oData != null && oData.pointerPress != null;
        }

        /// <summary>
        /// The data of a finger on the screen by its id, or else of the mouse button of that number once the mouse
        /// is in use. False when there is none.
        /// </summary>
        public bool GetPointerEventData(int iID, out PointerEventData oPointerEventData)
        {
            // Fingers are checked first, so a finger id 0 to 2 hides the mouse button of that
            // number.
            if (m_dicTouchPointers.TryGetValue(iID, out oPointerEventData))
            {
                return true;
            }

            if (m_bMouseUsed && iID >= 0 && iID < mk_iMouseButtonCount)
            {
                oPointerEventData = m_aoMousePointers[iID];
                return true;
            }

            oPointerEventData = null;
            return false;
        }

        /// <summary>
        /// Reads the fingers and the mouse of this frame (once a frame). A finger lifted keeps its data until
        /// the next frame, so that the listeners of its release can still read it.
        /// </summary>
        internal void UpdatePointers()
        {
            // Both this Update and the InputManager may call it. A second read in the same frame
            // would zero the deltas and repeat presses and releases.
            if (m_iLastUpdateFrame == Time.frameCount)
            {
                return;
            }
            m_iLastUpdateFrame = Time.frameCount;

            UpdateTouches();
            UpdateMouse();
        }
        #endregion

        #region Private functions
        private void UpdateTouches()
        {
            // Fingers lifted in the previous frame are dropped only now, so their data stayed
            // readable for the listeners of their release.
            for (int i = 0; i < m_aiEndedTouches.Count; i++)
            {
                m_dicTouchPointers.Remove(m_aiEndedTouches[i]);
            }
            m_aiEndedTouches.Clear();

            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch oTouch = Input.GetTouch(i);
                PointerEventData oData;
                // A finger id not yet known is pressed on first sight, whatever its phase.
                if (!m_dicTouchPointers.TryGetValue(oTouch.fingerId, out oData))
                {
                    oData = new PointerEventData(PlatformEventSystem);
                    oData.pointerId = oTouch.fingerId;
                    oData.pressPosition = oTouch.position;
                    oData.position = oTouch.position;
                    m_dicTouchPointers[oTouch.fingerId] = oData;
                    Press(oData);
                }

                // Zero in a finger's first frame, since position was just set to the same point.
                oData.delta = oTouch.position - oData.position;
                oData.position = oTouch.position;
                oData.clickCount = oTouch.tapCount;

                // A finger that starts and ends in the same frame gets both its press and its
                // release.
                if (oTouch.phase == TouchPhase.Ended || oTouch.phase == TouchPhase.Canceled)
                {
                    m_aiEndedTouches.Add(oTouch.fingerId);
                    Release(oData);
                }
            }
        }

        private void UpdateMouse()
        {
            Vector3 v3MousePosition = Input.mousePosition;
            // a finger also presses the simulated mouse: the UI hears the finger alone, the mouse keeps where it pressed
            bool bSimulated = Input.touchCount > 0 && Input.simulateMouseWithTouches;

            // The mouse counts as used only once a button is held or released, or it moves from
            // the last seen position (zero at start). Until then, no mouse pointers exist and
            // mouse queries return nothing.
            if (!m_bMouseUsed)
            {
                bool bButton = false;
                for (int i = 0; i < mk_iMouseButtonCount; i++)
                {
                    bButton |= Input.GetMouseButton(i) || Input.GetMouseButtonUp(i);
                }

                if (!bButton && v3MousePosition == m_v3LastMousePosition)
                {
                    return;
                }

                m_bMouseUsed = true;
                m_aoMousePointers = new PointerEventData[mk_iMouseButtonCount];
                for (int i = 0; i < mk_iMouseButtonCount; i++)
                {
                    m_aoMousePointers[i] = new PointerEventData(PlatformEventSystem);
                    m_aoMousePointers[i].pointerId = -1 - i;
                    m_aoMousePointers[i].button = (PointerEventData.InputButton)i;
                    m_aoMousePointers[i].position = v3MousePosition;
                    m_aoMousePointers[i].pressPosition = v3MousePosition;
                }
            }

            // The z of the mouse position is dropped.
            Vector2 v2Delta = v3MousePosition - m_v3LastMousePosition;
            for (int i = 0; i < mk_iMouseButtonCount; i++)
            {
                PointerEventData oData = m_aoMousePointers[i];
                oData.delta = v2Delta;
                oData.position = v3MousePosition;
                if (Input.GetMouseButtonDown(i))
                {
                    oData.pressPosition = v3MousePosition;
                    // A simulated press only notes what would take it, so IsPressOnUI still
                    // answers, but the UI hears the finger alone. Its release is not sent either.
                    Press(oData, !bSimulated);
                }
                if (Input.GetMouseButtonUp(i) && !bSimulated)
                {
                    Release(oData);
                }
            }
            m_v3LastMousePosition = v3MousePosition;
        }

        /// <summary>
        /// Sends the press to the UI element under the pointer (to the first of it and its parents that takes a
        /// press, else that takes a click); without bSendEvents, only notes what would take it.
        /// </summary>
        private void Press(PointerEventData oData, bool bSendEvents = true)
        {
            oData.rawPointerPress = ElementUnder(oData);
            // ExecuteHierarchy gives the object that took the press, or null. Falling back to a
            // click handler lets a click-only element still get its release and click.
            oData.pointerPress = (bSendEvents ? ExecuteEvents.ExecuteHierarchy(oData.rawPointerPress, oData, ExecuteEvents.pointerDownHandler)
                : ExecuteEvents.GetEventHandler<IPointerDownHandler>(oData.rawPointerPress))
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(oData.rawPointerPress);
        }

        /// <summary>
        /// Sends the release to what took the press, and a click when the pointer is still over it.
        /// </summary>
        private void Release(PointerEventData oData)
        {
            // Nothing took the press, so no release or click is sent.
            if (oData.pointerPress == null)
            {
                return;
            }
            ExecuteEvents.Execute(oData.pointerPress, oData, ExecuteEvents.pointerUpHandler);
            // The click goes only when the click handler under the pointer now is the same object
            // that took the press.
            if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(ElementUnder(oData)) == oData.pointerPress)
            {
                ExecuteEvents.Execute(oData.pointerPress, oData, ExecuteEvents.pointerClickHandler);
            }
        }

        private GameObject ElementUnder(PointerEventData oData)
        {
            // RaycastAll clears the shared list before filling it, so no results from an earlier
            // call remain.
            PlatformEventSystem.RaycastAll(oData, m_aoRaycastResults);
            // The first result is the topmost hit, or null when nothing is under the pointer.
            return m_aoRaycastResults.Count > 0 ? m_aoRaycastResults[0].gameObject : null;
        }
        #endregion
    }
}
