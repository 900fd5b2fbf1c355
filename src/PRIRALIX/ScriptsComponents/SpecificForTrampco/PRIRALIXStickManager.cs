/*
 * Connects the touch input dispatcher and a StickManager to the on-screen virtual stick and jump
 * button, acting as the stick manager's GUI interface. A down touch outside the tramp shows the
 * stick panel in virtual-stick mode. On the right half of the screen, that touch is also recorded
 * as the jump touch, and Update shows the jump button at its start position while touch is the
 * stick manager's input. The saved touch input type is read on Start and UnPause to switch stick
 * input on or off. Pause, game start and the end of god mode hide or restore the GUI, using the
 * remembered stick position.
 */
using UnityEngine;
using LantaRa.InputSystem;
using LantaRa;

namespace PRIRALIX
{
    public class PRIRALIXStickManager : GameComponent, LantaRa.InputSystem.StickGUIInterface
    {
        [SerializeField]
        private GUI_VirtualStick m_oGUI_VirtualStick;
        [SerializeField]
        private LantaRa.InputSystem.StickManager m_oStickManager;
        [SerializeField]
        private NewMaskInput m_oNewMaskInput;

        private bool m_bVirtualStickActive;
        private Vector3 m_v3VirtualStickPosition;
        
        private int m_iVirtualJumpID = -1;
        private TouchInputType m_eCurrentInput = TouchInputType.INVALID;

        protected override void OnEnable()
        {
            base.OnEnable();

            // The down handler listens to TOUCH_VIRTUAL_STICK and the up handler to plain TOUCH.
            // OnDisable must deregister each with the same state, type and command.
            InputSystem.InputDispatcher.RegisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.DOWN, LantaRa.InputSystem.eInputCommand.TOUCH_VIRTUAL_STICK, new LantaRa.InputSystem.InputEvent(DownTouch));
			InputSystem.InputDispatcher.RegisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.UP, LantaRa.InputSystem.eInputCommand.TOUCH, new LantaRa.InputSystem.InputEvent(UpTouch));

            m_oStickManager.StickGUIInterface = this;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            InputSystem.InputDispatcher.DeregisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.DOWN, LantaRa.InputSystem.eInputCommand.TOUCH_VIRTUAL_STICK, new LantaRa.InputSystem.InputEvent(DownTouch));
			InputSystem.InputDispatcher.DeregisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.UP, LantaRa.InputSystem.eInputCommand.TOUCH, new LantaRa.InputSystem.InputEvent(UpTouch));

            // The stick is reset and its input deregistered before this object stops being its GUI
            // interface.
            m_oStickManager.DeactivateAndResetStick();
            m_oStickManager.DeregisterInput();
            m_oStickManager.StickGUIInterface = null;
        }

        protected override void Update()
        {
            base.Update();

            // An ID of -1 means there is no jump touch. Any other input priority, or no jump
            // touch, hides the button every frame.
            if (m_iVirtualJumpID != -1 && m_oStickManager.CurrentInputUsed == StickManager.InputPriority.TOUCH)
            {
                PointExtraData oPointExtraData = null;
                // If no extra data exists for that touch ID, the button is left as it was this
                // frame.
                if (InputSystem.GetTouchPointExtraData(m_iVirtualJumpID, out oPointExtraData))
                {
                    ShowJumpButton(oPointExtraData.StartScreenPosition);
                }
            }
            else
            {
                HideJumpButton();
            }
        }
                
        protected override void Start()
        {
            base.Start();

            CheckType();

        }
        
        protected override void Pause()
        {
            base.Pause();

            HideGUI_VirtualStick();

        }

        protected override void UnPause()
        {
            base.UnPause();

            CheckType();

            ShowGUI_VirtualStick();
        }

        protected override void GameStarted()
        {
            base.GameStarted();

            HideGUI_VirtualStick();
        }

        protected override void GodModeFinished()
        {
            base.GodModeFinished();

            ShowGUI_VirtualStick();

            if (m_eCurrentInput == TouchInputType.VIRTUAL_STICK)
            {
                m_oStickManager.ActivateAndResetStick();
            }
        }

        private void DownTouch(Vector3 v3ScreenPos, int iID)
        {
            if (InputSystem.GetCurrentInputControllerProcessed() == LantaRa.InputSystem.eInputController.TOUCH)
            {
                if (!m_oNewMaskInput.IsTrampSelected(v3ScreenPos))
                {
                    InternalEnableGUI();

                    // Only the first right-half touch becomes the jump touch. Later touches are
                    // ignored until UpTouch clears it.
                    if (m_iVirtualJumpID == -1 && v3ScreenPos.x > m_oStickManager.HalfScreenX)
                    {
                        m_iVirtualJumpID = iID;
                    }
                }
            }
        }

        private void UpTouch(Vector3 v3ScreenPos, int iID)
        {
            if (InputSystem.GetCurrentInputControllerProcessed() == LantaRa.InputSystem.eInputController.TOUCH)
            {
                // Only lifting the same touch ID releases the jump touch.
                if (m_iVirtualJumpID != -1 && m_iVirtualJumpID == iID)
                {
                    m_iVirtualJumpID = -1;
                    HideJumpButton();
                }
            }
        }

        private void CheckType()
        {
            // With nothing saved, this defaults to GESTURE. m_eCurrentInput starts as INVALID, so
            // the first call always applies a type.
            TouchInputType eStoredType = (TouchInputType)LantaRa.SaveLoad.GetInt(TrampPlayerInput.TouchInputTypeKey, (int)TouchInputType.GESTURE);

            if (eStoredType != m_eCurrentInput)
            {
                HideGUI_VirtualStick();

                m_eCurrentInput = eStoredType;

                switch (m_eCurrentInput)
                {
                    // The gamepad type also needs the stick active and registered; every other
                    // type turns it off.
                    case TouchInputType.VIRTUAL_STICK:
                    case TouchInputType.GAMEPAD:
                        m_oStickManager.ActivateAndResetStick();
                        m_oStickManager.RegisterInput();
                        break;
                    default:
                        m_oStickManager.DeactivateAndResetStick();
                        m_oStickManager.DeregisterInput();
                        break;
                }
            }
        }

        /// <summary>
        /// Only the jump touch is cleared here. Update then hides the button on its next frame
        /// because the ID is -1.
        /// </summary>
        public void Reset()
        {
            m_iVirtualJumpID = -1;
        }

        public void ShowVirtualStick(Vector3 v3Position)
        {
            if (!m_oNewMaskInput.IsTrampSelected(v3Position))
            {
                // ShowStick runs only when the stick is hidden. The position is still recorded on
                // every call so ShowGUI_VirtualStick can put the stick back there.
                if (!m_oGUI_VirtualStick.IsVirtualStickActive)
                {
                    m_oGUI_VirtualStick.ShowStick(v3Position);
                }

                m_v3VirtualStickPosition = v3Position;
                m_bVirtualStickActive = true;
            }
        }

        public void ShowJumpButton(Vector3 v3Posiotion)
        {
            if (!m_oGUI_VirtualStick.IsVirtualJumpButtonActive)
            {
                m_oGUI_VirtualStick.ShowJumpButton(v3Posiotion);
            }
        }

        public void HideVirtualStick()
        {
            if (m_oGUI_VirtualStick.IsVirtualStickActive)
            {
                m_oGUI_VirtualStick.HideStick();
            }

            // Clearing the flag stops ShowGUI_VirtualStick from bringing the stick back.
            m_bVirtualStickActive = false;
        }

        public void HideJumpButton()
        {
            if (m_oGUI_VirtualStick.IsVirtualJumpButtonActive)
            {
                m_oGUI_VirtualStick.HideJumpButton();
            }
        }

        public void EnableGUI()
        {
            // Does not do anything since enabled for the behaviour when is added on the stick manager
        }

        private void InternalEnableGUI()
        {
            if (m_eCurrentInput == TouchInputType.VIRTUAL_STICK)
            {
                if (!m_oGUI_VirtualStick.IsGUI_VirtualStickActive)
                {
                    m_oGUI_VirtualStick.Show();
                }
            }
        }

        public void DisableGUI()
        {
            if (m_oGUI_VirtualStick != null && m_oGUI_VirtualStick.IsGUI_VirtualStickActive)
            {
                m_oGUI_VirtualStick.Hide();
            }
        }

        public Vector3 MoveVirtualStickGUI(Vector3 v3NewPosition)
        {
            m_oGUI_VirtualStick.MoveStick(v3NewPosition);

            // The GUI moves the stick first; the returned value is its normalized position after
            // the move.
            return m_oGUI_VirtualStick.GetVSNormPosition();
        }

        public void ShowGUI_VirtualStick()
        {
            // The stick is restored only in virtual-stick mode and only if it was showing when
            // hidden.
            if (m_eCurrentInput == TouchInputType.VIRTUAL_STICK && m_bVirtualStickActive)
            {
                InternalEnableGUI();
                ShowVirtualStick(m_v3VirtualStickPosition);
            }
        }

        public void HideGUI_VirtualStick()
        {
            // m_bVirtualStickActive and the stored position are left as they are, which is what
            // lets UnPause and GodModeFinished show the stick again.
            Reset();

            DisableGUI();
        }
    }
}
