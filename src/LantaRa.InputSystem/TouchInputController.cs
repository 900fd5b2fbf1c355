using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// Reads the fingers on the screen: each finger is a point (its id is the finger id, up to
    /// PlatformPointerInputModule.PointerCount) giving the commands bound to the primary pointer (Mouse0), but for a
    /// finger whose press went to the UI.
    /// </summary>
    public class TouchInputController : BaseInputController
    {
        #region Attributes, properties
        private const KeyCode mk_ePrimaryPointer = KeyCode.Mouse0;

        private Commands m_oCommands;

        private bool[] m_abUsedTouch;

        private bool[] m_abTouchDown;

        public override eInputController InputController
        {
            get { return eInputController.TOUCH; }
        }
        #endregion

        #region Public functions
        public override void SetInputDispatcherAndSettings(InputDispatcher oInputDispatcher, Settings oSettings, Commands oCommands)
        {
            base.SetInputDispatcherAndSettings(oInputDispatcher, oSettings, oCommands);
            m_oCommands = oCommands;
        }

        public override void SetPlatformPointerInputModule(PlatformPointerInputModule oPlatformPointerInputModule)
        {
            base.SetPlatformPointerInputModule(oPlatformPointerInputModule);

            int iCount = m_aoPointExtraData != null ? m_aoPointExtraData.Length : 0;
            m_abUsedTouch = new bool[iCount];
            m_abTouchDown = new bool[iCount];
        }

        public override void UpdateExtraData()
        {
            if (m_aoPointExtraData == null)
            {
                return;
            }

            for (int i = 0; i < m_abUsedTouch.Length; i++)
            {
                m_abUsedTouch[i] = false;
            }

            eInputCommand[] aeCommands = m_oCommands.GetCommandsMapped(mk_ePrimaryPointer);
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch oTouch = Input.GetTouch(i);
                int iID = oTouch.fingerId;
                if (iID < 0 || iID >= m_aoPointExtraData.Length || PlatformPointerInputModule.IsPressOnUI(iID, false))
                {
                    continue;
                }

                bool bEnd = oTouch.phase == TouchPhase.Ended || oTouch.phase == TouchPhase.Canceled;
                // a finger put down and lifted between two frames starts and ends in the same one
                bool bStart = oTouch.phase == TouchPhase.Began || (bEnd && !m_abTouchDown[iID]);

                m_aoPointExtraData[iID].Update(bEnd, bStart, oTouch.position, iID, aeCommands);
                m_abUsedTouch[iID] = true;
                m_abTouchDown[iID] = !bEnd;
            }
        }

        public override void Process()
        {
            if (m_aoPointExtraData == null)
            {
                return;
            }

            for (int i = 0; i < m_abUsedTouch.Length; i++)
            {
                if (m_abUsedTouch[i])
                {
                    ProcessInputTypes(i);
                }
            }
        }
        #endregion
    }
}
