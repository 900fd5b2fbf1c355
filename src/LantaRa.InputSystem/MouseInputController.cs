/*
 * Turns the mouse buttons that any command binds into pointer points. Setup picks the bound
 * buttons out of the commands' key codes and makes one point slot per button number. Each frame,
 * UpdateExtraData reads every bound button, feeds its slot and marks it used. Process then runs
 * the input types on the marked buttons only. Both setup calls must come before the first
 * UpdateExtraData, and UpdateExtraData must come before Process in a frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// Reads the mouse buttons bound in the commands (Mouse0 to Mouse6): each is a point whose id is the button
    /// number (0 left, 1 right, 2 middle) and whose position is the mouse's; a press that went to the UI is left to it.
    /// </summary>
    public class MouseInputController : BaseInputController
    {
        #region Attributes, properties
        private const int mk_iMouseButtonCount = 7;

        private Commands m_oCommands;

        private int[] m_aiButtons;

        private bool[] m_abUsedButton;

        public override eInputController InputController
        {
            get { return eInputController.MOUSE; }
        }
        #endregion

        #region Public functions
        public override void SetInputDispatcherAndSettings(InputDispatcher oInputDispatcher, Settings oSettings, Commands oCommands)
        {
            base.SetInputDispatcherAndSettings(oInputDispatcher, oSettings, oCommands);
            m_oCommands = oCommands;

            KeyCode[] aeKeyCodes = m_oCommands.GetAllKeyCodeUsed();
            List<int> liButtons = new List<int>();
            for (int i = 0; i < aeKeyCodes.Length; i++)
            {
                // Keeps only key codes in the seven-button mouse range; Mouse1 gives button 1,
                // Mouse6 button 6.
                if (aeKeyCodes[i] >= KeyCode.Mouse0 && aeKeyCodes[i] < KeyCode.Mouse0 + mk_iMouseButtonCount)
                {
                    liButtons.Add(aeKeyCodes[i] - KeyCode.Mouse0);
                }
            }
            m_aiButtons = liButtons.ToArray();
            // Indexed by button number, like the point slots, not by position in m_aiButtons.
            m_abUsedButton = new bool[mk_iMouseButtonCount];
        }

        public override void SetPlatformPointerInputModule(PlatformPointerInputModule oPlatformPointerInputModule)
        {
            PlatformPointerInputModule = oPlatformPointerInputModule;

            // One slot per possible button, so a button number indexes its slot directly.
            m_aoPointExtraData = new PointExtraData[mk_iMouseButtonCount];
            for (int i = 0; i < m_aoPointExtraData.Length; i++)
            {
                m_aoPointExtraData[i] = new PointExtraData();
            }
        }

        public override void UpdateExtraData()
        {
            for (int i = 0; i < m_aiButtons.Length; i++)
            {
                int iButton = m_aiButtons[i];
                bool bDown = Input.GetMouseButtonDown(iButton);
                bool bUp = Input.GetMouseButtonUp(iButton);
                // A button counts on its press frame, while it is held, and on its release frame.
                // A press the UI module claims leaves the button unused for this frame.
                if ((bDown || bUp || Input.GetMouseButton(iButton)) && !PlatformPointerInputModule.IsPressOnUI(iButton, true))
                {
                    m_abUsedButton[iButton] = true;
                    m_aoPointExtraData[iButton].Update(bUp, bDown, Input.mousePosition, iButton, m_oCommands.GetCommandsMapped(KeyCode.Mouse0 + iButton));
                }
                else
                {
                    m_abUsedButton[iButton] = false;
                }
            }
        }

        public override void Process()
        {
            for (int i = 0; i < m_aiButtons.Length; i++)
            {
                // Only buttons that UpdateExtraData marked this frame reach the input types.
                if (m_abUsedButton[m_aiButtons[i]])
                {
                    ProcessInputTypes(m_aiButtons[i]);
                }
            }
        }
        #endregion
    }
}
