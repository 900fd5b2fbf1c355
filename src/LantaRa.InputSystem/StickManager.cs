/*
 * Turns touch, keyboard and joystick input into one stick direction and raises OnStick with it
 * every frame. Input dispatcher callbacks write into one StickInput slot per source, indexed by
 * InputPriority. Update then picks one slot: the configured preferred source if it is in use,
 * otherwise the earliest other source still in use, otherwise the always-empty NONE slot.
 * ActivateAndResetStick must run before the stick is active, because it creates the slots.
 * RegisterInput and DeregisterInput attach and detach the callbacks; the StickGUIInterface must be
 * set before touch events arrive.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// Slot state is kept in shared fields, and handlers reuse m_oTempStickInput as scratch, so no
    /// slot reference should be expected to survive across calls.
    /// </summary>
    public class StickManager : MonoBehaviour
    {
        /// <summary>
        /// Each value except COUNT indexes m_aoStickInputs. COUNT is only the array length. The
        /// NONE slot is never written by the handlers, so choosing it reports a centre of zero, an
        /// ID of -1 and a zero direction.
        /// </summary>
        public enum InputPriority
        {
            NONE,
            JOYSTICK,
            KEYBOARD,
            TOUCH,
            COUNT
        }

        /// <summary>
        /// Supplies the active input state, the dispatcher, the current controller and touch point
        /// data; it must be assigned before RegisterInput or Update run.
        /// </summary>
        [SerializeField]
        private InputManager m_oInputManager;

        /// <summary>
        /// Arguments are the chosen slot's centre position, its pointer or stick ID, and its
        /// direction.
        /// </summary>
        public event System.Action<Vector3, int, Vector3> OnStick;
        private StickGUIInterface m_oStickGUIInterface;

        /// <summary>
        /// The preferred source wins in Update whenever its slot is in use, and it is never added
        /// to m_liOrderedInputUsed.
        /// </summary>
        [SerializeField]
        private InputPriority m_eInputPriority = InputPriority.JOYSTICK;
        /// <summary>
        /// Chosen again on every active Update, so it lags the handlers by up to one frame.
        /// </summary>
        private InputPriority m_eCurrentInputUsed;
        /// <summary>
        /// Update and every registration act only while the input manager is in this state.
        /// </summary>
        [SerializeField]
        private eInputState m_eInputState = eInputState.HUMANSTATE;

        private bool m_bActive = false;
        private bool m_bInit = false;

        /// <summary>
        /// Set once, from the screen width at construction. Touches with x greater than this start
        /// on the right half; touches at or below it can drive the stick.
        /// </summary>
        private float m_fHalfScreenX = Screen.width / 2.0f;

        /// <summary>
        /// Compared against the squared length of the joystick direction. For example, 0.05 is a
        /// length of about 0.224, so (0.2, 0.1) with a squared length of exactly 0.05 is not used.
        /// </summary>
        [SerializeField]
        private float m_fPhysicStickSqrDeadzone = 0.05f;

        [System.Serializable]
        private class StickInput
        {
            /// <summary>
            /// True when this source currently counts as active for selection in Update.
            /// </summary>
            public bool m_bUsed;
            
            /// <summary>
            /// The touch or joystick ID that owns this slot; -1 means none.
            /// </summary>
            public int m_iID = -1;
            public Vector3 m_v3CenterPosition = Vector3.zero;
            public Vector3 m_v3StickDirection = Vector3.zero;
        }

        /// <summary>
        /// The first right-half touch. It is tracked only so that TOUCH stays in the ordered list
        /// until both touches lift.
        /// </summary>
        private int m_iOtherTouchID = -1;
        /// <summary>
        /// Elements stay null until the first ActivateAndResetStick. Update, Reset and the handlers
        /// index into it without null checks.
        /// </summary>
        private StickInput[] m_aoStickInputs = new StickInput[(int)InputPriority.COUNT];
        /// <summary>
        /// Non-preferred sources in the order they became active, with no duplicates; index 0 is
        /// the fallback in Update.
        /// </summary>
        private List<InputPriority> m_liOrderedInputUsed = new List<InputPriority>();
        /// <summary>
        /// Set by Reset so that releasing a key held across the reset does not subtract from a
        /// direction already zeroed. A press on the same axis clears the flag.
        /// </summary>
        private bool m_bResetX = false;
        private bool m_bResetY = false;

        /// <summary>
        /// Unit steps that the key handlers add on press and subtract on release.
        /// </summary>
        private readonly Vector3 m_kv3KeyboardLeftStick = new Vector3(-1, 0, 0);
        private readonly Vector3 m_kv3KeyboardRightStick = new Vector3(1, 0, 0);
        private readonly Vector3 m_kv3KeyboardUpStick = new Vector3(0, 1, 0);
        private readonly Vector3 m_kv3KeyboardDownStick = new Vector3(0, -1, 0);

        private PointExtraData m_oTempPointExtraData;
        private StickInput m_oTempStickInput;


        /// <summary>
        /// Runs only when active and in the configured input state. It selects the slot first, then
        /// updates the GUI, then refreshes the touch direction, and finally raises OnStick.
        /// </summary>
        private void Update()
        {
            if (m_bActive && m_oInputManager.InputState == m_eInputState)
            {
                if (m_aoStickInputs[(int)m_eInputPriority].m_bUsed)
                {
                    m_eCurrentInputUsed = m_eInputPriority;
                }
                else if (m_liOrderedInputUsed.Count > 0)
                {
                    m_eCurrentInputUsed = m_liOrderedInputUsed[0];
                }
                else
                {
                    m_eCurrentInputUsed = InputPriority.NONE;
                }
                // m_oTempStickInput points at the same slot object that UpdateTouchData writes.
                // The touch direction refreshed below is therefore already in the values passed to
                // OnStick this frame.
                m_oTempStickInput = m_aoStickInputs[(int)m_eCurrentInputUsed];

                if (m_oStickGUIInterface != null)
                {
                    // The virtual stick is shown only when touch is the chosen source and a
                    // left-half touch holds the slot; otherwise it is hidden every frame.
                    if (m_eCurrentInputUsed == InputPriority.TOUCH && m_oTempStickInput.m_bUsed)
                    {
                        m_oStickGUIInterface.ShowVirtualStick(m_oTempStickInput.m_v3CenterPosition);
                    }
                    else
                    {
                        m_oStickGUIInterface.HideVirtualStick();
                    }
                }

                UpdateTouchData();

                if (OnStick != null)
                    OnStick(m_oTempStickInput.m_v3CenterPosition, m_oTempStickInput.m_iID, m_oTempStickInput.m_v3StickDirection);
            }
        }

        /// <summary>
        /// Clears every slot's ID, flag, centre and direction once the slots exist. Before that, it
        /// only raises the reset flags. m_liOrderedInputUsed and m_iOtherTouchID keep their
        /// entries.
        /// </summary>
        public void Reset()
        {
            if (m_bInit)
            {
                for (int i = 0; i < (int)InputPriority.COUNT; ++i)
                {
                    m_oTempStickInput = m_aoStickInputs[i];
                    {
                        m_oTempStickInput.m_iID = -1;
                        m_oTempStickInput.m_bUsed = false;
                        m_oTempStickInput.m_v3CenterPosition = Vector3.zero;
                        m_oTempStickInput.m_v3StickDirection = Vector3.zero;
                    }
                }

                m_aoStickInputs[(int)InputPriority.KEYBOARD].m_iID = -1;
                m_aoStickInputs[(int)InputPriority.JOYSTICK].m_iID = -1;
            }
            // Set even before init, so the first key releases after any reset skip their
            // subtraction.
            m_bResetX = true;
            m_bResetY = true;
        }

        /// <summary>
        /// The first call creates the slots; later calls reset them instead. Both paths end with
        /// the stick active.
        /// </summary>
        public void ActivateAndResetStick()
        {
            if (m_bInit == false) //if it's the first time we reset the stick
            {
                for (int i = 0; i < (int)InputPriority.COUNT; ++i)
                {
                    m_aoStickInputs[i] = new StickInput();
                }
                m_bInit = true;
            }
            else
            {
                Reset();
            }
            ActivateStick();
        }

        public void ActivateStick()
        {
            this.m_bActive = true;
        }

        /// <summary>
        /// Each handler here must be removed by the matching call in DeregisterInput. The same
        /// applies to the two Reset subscriptions, which clear the stick on every state change or
        /// input deactivation.
        /// </summary>
        public void RegisterInput()
        {
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.DOWN, eInputCommand.TOUCH_VIRTUAL_STICK, DownTouch);
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.DOWN, eInputCommand.LEFT, DownLeft);
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.DOWN, eInputCommand.RIGHT, DownRight);
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.DOWN, eInputCommand.UP, DownUp);
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.DOWN, eInputCommand.DOWN, DownDown);

            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.UP, eInputCommand.TOUCH_VIRTUAL_STICK, UpTouch);
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.UP, eInputCommand.LEFT, UpLeft);
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.UP, eInputCommand.RIGHT, UpRight);
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.UP, eInputCommand.UP, UpUp);
            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.UP, eInputCommand.DOWN, UpDown);

            this.m_oInputManager.InputDispatcher.RegisterTo(m_eInputState, eInputType.STICK, eInputCommand.LEFT_STICK, PhysicStick);

            this.m_oInputManager.OnStateChanged += Reset;
            this.m_oInputManager.OnInputDeactivate += Reset;
        }

        /// <summary>
        /// The stick is deactivated before its slots are cleared, so Update skips at least this
        /// frame and does not report half-cleared data.
        /// </summary>
        public void DeactivateAndResetStick()
        {
            DeactivateStick();
            Reset();
        }

        public void DeactivateStick()
        {
            this.m_bActive = false;
        }

        public void DeregisterInput()
        {
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.DOWN, eInputCommand.TOUCH_VIRTUAL_STICK, DownTouch);
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.DOWN, eInputCommand.LEFT, DownLeft);
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.DOWN, eInputCommand.RIGHT, DownRight);
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.DOWN, eInputCommand.UP, DownUp);
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.DOWN, eInputCommand.DOWN, DownDown);

            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.UP, eInputCommand.TOUCH_VIRTUAL_STICK, UpTouch);
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.UP, eInputCommand.LEFT, UpLeft);
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.UP, eInputCommand.RIGHT, UpRight);
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.UP, eInputCommand.UP, UpUp);
            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.UP, eInputCommand.DOWN, UpDown);

            this.m_oInputManager.InputDispatcher.DeregisterTo(m_eInputState, eInputType.STICK, eInputCommand.LEFT_STICK, PhysicStick);

            this.m_oInputManager.OnStateChanged -= Reset;
            this.m_oInputManager.OnInputDeactivate -= Reset;
        }

        /// <summary>
        /// The source chosen by the last active Update, which is NONE when nothing is in use.
        /// </summary>
        public InputPriority CurrentInputUsed
        {
            get { return this.m_eCurrentInputUsed; }
        }

        public StickGUIInterface StickGUIInterface
        {
            set { this.m_oStickGUIInterface = value; }
        }

        //// Private section /////// /////// /////// /////// /////// /////// ///////

        private void DownTouch(Vector3 v3ScreenPos, int iID)
        {
            // Ignored unless the dispatcher is currently processing the touch controller.
            if (m_oInputManager.GetCurrentInputControllerProcessed() == eInputController.TOUCH)
            {
                m_oTempStickInput = m_aoStickInputs[(int)InputPriority.TOUCH];
                // Called on every touch down without a null check, so the GUI interface must
                // already be set.
                this.m_oStickGUIInterface.EnableGUI();

                // The free right-half tracker takes the touch first. Otherwise a left-half touch
                // claims the stick slot if the slot is free; any other touch changes neither.
                if (m_iOtherTouchID == -1 && v3ScreenPos.x > HalfScreenX)
                {
                    m_iOtherTouchID = iID;
                }
                else if (m_oTempStickInput.m_iID == -1 && v3ScreenPos.x <= HalfScreenX)
                {
                    m_oTempStickInput.m_iID = iID;
                    // The slot keeps the ID even if no point data is returned, but then m_bUsed
                    // stays false and the centre is not set.
                    if (m_oInputManager.GetTouchPointExtraData(m_oTempStickInput.m_iID, out m_oTempPointExtraData))
                    {
                        m_oTempStickInput.m_bUsed = true;
                        m_oTempStickInput.m_v3CenterPosition = m_oTempPointExtraData.StartScreenPosition;
                    }
                }

                // TOUCH is listed on any touch down, even one that claimed nothing; UpTouch drops
                // it again only when both touch IDs are free.
                AddInputToList(InputPriority.TOUCH);
            }
        }

        private void DownLeft(Vector3 v3ScreenPos, int iID)
        {
            m_bResetX = false;

            // Maps the current controller to the KEYBOARD or JOYSTICK slot, so the same key
            // command can drive either slot.
            InputPriority eCurrentInput = GetInputPriority();
            m_oTempStickInput = m_aoStickInputs[(int)eCurrentInput];

            // For example, Left then Right gives x = -1 then 0. With a zero direction the slot
            // counts as unused, but it is not removed from the list here.
            m_oTempStickInput.m_v3StickDirection += m_kv3KeyboardLeftStick;
            m_oTempStickInput.m_v3StickDirection.x = Mathf.Clamp(m_oTempStickInput.m_v3StickDirection.x, -1, 1);

            AddInputPriority(eCurrentInput);
        }

        private void DownRight(Vector3 v3ScreenPos, int iID)
        {
            m_bResetX = false;

            InputPriority eCurrentInput = GetInputPriority();
            m_oTempStickInput = m_aoStickInputs[(int)eCurrentInput];

            m_oTempStickInput.m_v3StickDirection += m_kv3KeyboardRightStick;
            m_oTempStickInput.m_v3StickDirection.x = Mathf.Clamp(m_oTempStickInput.m_v3StickDirection.x, -1, 1);

            AddInputPriority(eCurrentInput);
        }

        private void DownUp(Vector3 v3ScreenPos, int iID)
        {
            m_bResetY = false;

            InputPriority eCurrentInput = GetInputPriority();
            m_oTempStickInput = m_aoStickInputs[(int)eCurrentInput];

            m_oTempStickInput.m_v3StickDirection += m_kv3KeyboardUpStick;
            m_oTempStickInput.m_v3StickDirection.y = Mathf.Clamp(m_oTempStickInput.m_v3StickDirection.y, -1, 1);

            AddInputPriority(eCurrentInput);
        }

        private void DownDown(Vector3 v3ScreenPos, int iID)
        {
            m_bResetY = false;

            InputPriority eCurrentInput = GetInputPriority();
            m_oTempStickInput = m_aoStickInputs[(int)eCurrentInput];

            m_oTempStickInput.m_v3StickDirection += m_kv3KeyboardDownStick;
            m_oTempStickInput.m_v3StickDirection.y = Mathf.Clamp(m_oTempStickInput.m_v3StickDirection.y, -1, 1);

            AddInputPriority(eCurrentInput);
        }


        private void UpTouch(Vector3 v3ScreenPos, int iID)
        {
            if (m_oInputManager.GetCurrentInputControllerProcessed() == eInputController.TOUCH)
            {
                m_oTempStickInput = m_aoStickInputs[(int)InputPriority.TOUCH];

                // A lift matching the right-half touch frees only that tracker. Otherwise a lift
                // matching the stick touch clears the slot and hides the GUI.
                if (m_iOtherTouchID != -1 && m_iOtherTouchID == iID)
                {
                    m_iOtherTouchID = -1;
                }
                else if (m_oTempStickInput.m_iID == iID)
                {
                    m_oTempStickInput.m_iID = -1;
                    m_oTempStickInput.m_bUsed = false;
                    m_oTempStickInput.m_v3CenterPosition = Vector3.zero;
                    m_oTempStickInput.m_v3StickDirection = Vector3.zero;
                    m_oStickGUIInterface.HideVirtualStick();
                }

                // TOUCH leaves the fallback list only once no tracked touch remains.
                if (m_iOtherTouchID == -1 && m_oTempStickInput.m_iID == -1)
                {
                    RemoveInputToList(InputPriority.TOUCH);
                }
            }
        }

        private void UpLeft(Vector3 v3ScreenPos, int iID)
        {
            InputPriority eCurrentInput = GetInputPriority();

            // Skipped after a Reset, so a key held through the reset does not leave an opposite
            // direction behind. Without the skip, releasing Left after the reset would give x =
            // +1.
            if (m_bResetX == false)
            {
                m_oTempStickInput = m_aoStickInputs[(int)eCurrentInput];
                m_oTempStickInput.m_v3StickDirection -= m_kv3KeyboardLeftStick;
                m_oTempStickInput.m_v3StickDirection.x = Mathf.Clamp(m_oTempStickInput.m_v3StickDirection.x, -1, 1);
            }

            // The slot counts as used only while its direction is nonzero. For example, releasing
            // one of Left+Up leaves (0, 1, 0), which is still in use.
            RemoveInputPriority(eCurrentInput);
        }

        private void UpRight(Vector3 v3ScreenPos, int iID)
        {
            InputPriority eCurrentInput = GetInputPriority();

            if (m_bResetX == false)
            {
                m_oTempStickInput = m_aoStickInputs[(int)eCurrentInput];
                m_oTempStickInput.m_v3StickDirection -= m_kv3KeyboardRightStick;
                m_oTempStickInput.m_v3StickDirection.x = Mathf.Clamp(m_oTempStickInput.m_v3StickDirection.x, -1, 1);
            }

            RemoveInputPriority(eCurrentInput);
        }

        private void UpUp(Vector3 v3ScreenPos, int iID)
        {
            InputPriority eCurrentInput = GetInputPriority();

            if (m_bResetY == false)
            {
                m_oTempStickInput = m_aoStickInputs[(int)eCurrentInput];

                m_oTempStickInput.m_v3StickDirection -= m_kv3KeyboardUpStick;
                m_oTempStickInput.m_v3StickDirection.y = Mathf.Clamp(m_oTempStickInput.m_v3StickDirection.y, -1, 1);
            }

            RemoveInputPriority(eCurrentInput);
        }

        private void UpDown(Vector3 v3ScreenPos, int iID)
        {
            InputPriority eCurrentInput = GetInputPriority();

            if (m_bResetY == false)
            {
                m_oTempStickInput = m_aoStickInputs[(int)eCurrentInput];

                m_oTempStickInput.m_v3StickDirection -= m_kv3KeyboardDownStick;
                m_oTempStickInput.m_v3StickDirection.y = Mathf.Clamp(m_oTempStickInput.m_v3StickDirection.y, -1, 1);
            }

            RemoveInputPriority(eCurrentInput);
        }

        /// <summary>
        /// Receives the analogue left stick direction and its ID, storing the raw direction even
        /// when it is inside the deadzone.
        /// </summary>
        private void PhysicStick(Vector3 v3Direction, int iID)
        {
            // Zero directions are ignored unless they come from the stick that already owns the
            // slot. This lets a return to centre clear the slot without an idle device taking it
            // over.
            if (m_aoStickInputs[(int)InputPriority.JOYSTICK].m_iID == iID || v3Direction != Vector3.zero)
            {
                m_oTempStickInput = m_aoStickInputs[(int)InputPriority.JOYSTICK];
                // The deadzone affects only whether the slot is in use and listed, not the
                // direction it stores.
                m_oTempStickInput.m_bUsed = v3Direction.sqrMagnitude > m_fPhysicStickSqrDeadzone;
                m_oTempStickInput.m_iID = iID;
                m_oTempStickInput.m_v3StickDirection = v3Direction;

                //add to the list if necessary
                if (m_oTempStickInput.m_bUsed)
                {
                    AddInputToList(InputPriority.JOYSTICK);
                }
                else
                {
                    RemoveInputToList(InputPriority.JOYSTICK);
                }
            }
        }

        /// <summary>
        /// While a left-half touch owns the slot, this asks the GUI to turn the touch's latest
        /// screen position into the stick direction. It uses m_oStickGUIInterface without a null
        /// check.
        /// </summary>
        private void UpdateTouchData()
        {
            StickInput oTouchStickInput = m_aoStickInputs[(int)InputPriority.TOUCH];
            if (oTouchStickInput.m_iID != -1)
            {
                m_oInputManager.GetTouchPointExtraData(oTouchStickInput.m_iID, out m_oTempPointExtraData);
                oTouchStickInput.m_v3StickDirection = m_oStickGUIInterface.MoveVirtualStickGUI(m_oTempPointExtraData.LastScreenPosition);
            }
        }

        /// CONTAINER [BEGIN]
        private void AddInputToList(InputPriority eElement)
        {
            // The preferred source is never listed because Update checks it directly; the Contains
            // test keeps each source in the list at most once.
            if (m_eInputPriority != eElement && !m_liOrderedInputUsed.Contains(eElement))
            {
                m_liOrderedInputUsed.Add(eElement);
            }
        }

        private void RemoveInputToList(InputPriority eElement)
        {
            if (m_eInputPriority != eElement && m_liOrderedInputUsed.Contains(eElement))
            {
                m_liOrderedInputUsed.Remove(eElement);
            }
        }
        /// CONTAINER [END]

        private InputPriority GetInputPriority()
        {
            // Only keyboard and joystick controllers have slots for key commands. Any other
            // controller logs an error and returns COUNT.
            switch (m_oInputManager.GetCurrentInputControllerProcessed())
            {
                case eInputController.KEYBOARD: return InputPriority.KEYBOARD;
                case eInputController.JOYSTICK: return InputPriority.JOYSTICK;
                default:
                    Debug.LogError("You set a Command related to an input controller not belonging to KEYBOARD or JOYSTICK");
                    break;
            }
            return InputPriority.COUNT;
        }

        /// <summary>
        /// Marks the slot as used from its resulting direction and lists it only when that
        /// direction is nonzero.
        /// </summary>
        private void AddInputPriority(InputPriority eInputPriority)
        {
            m_aoStickInputs[(int)eInputPriority].m_bUsed = m_aoStickInputs[(int)eInputPriority].m_v3StickDirection != Vector3.zero;

            if (m_aoStickInputs[(int)eInputPriority].m_bUsed)
            {
                AddInputToList(eInputPriority);
            }
        }

        /// <summary>
        /// Recomputes the in-use flag after a key release and unlists the slot only once its
        /// direction returns to zero.
        /// </summary>
        private void RemoveInputPriority(InputPriority eInputPriority)
        {
            m_aoStickInputs[(int)eInputPriority].m_bUsed = m_aoStickInputs[(int)eInputPriority].m_v3StickDirection != Vector3.zero;

            if (m_aoStickInputs[(int)eInputPriority].m_bUsed == false)
            {
                RemoveInputToList(eInputPriority);
            }
        }

        /// <summary>
        /// Exposes the midline that DownTouch uses to split the screen.
        /// </summary>
        public float HalfScreenX
        {
            get { return m_fHalfScreenX; }
        }
    }

}
