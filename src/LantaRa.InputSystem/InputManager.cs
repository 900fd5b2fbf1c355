using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// The game's input service, held by the Keeper. Each frame it has its controllers (keyboard, pad, mouse,
    /// touch) read their device and, while the input is active, recognise the input events, which its
    /// InputDispatcher hands to the listeners registered for the current input state (HUMANSTATE or GODSTATE).
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        #region Attributes, properties
        /// <summary>
        /// The controllers, in the order they are processed (all those below this object when left empty).
        /// </summary>
        [SerializeField]
        private BaseInputController[] m_aoInputControllers;

        [SerializeField]
        private PlatformPointerInputModule m_oPlatformPointerInputModule;

        [SerializeField]
        private Settings m_oSettings = new Settings();

        [SerializeField]
        private Commands m_oCommands = new Commands();

        [SerializeField]
        private eInputState m_eInputState = eInputState.HUMANSTATE;

        [SerializeField]
        private bool m_bInputActive = true;

        private readonly InputDispatcher m_oInputDispatcher = new InputDispatcher();

        private eInputController m_eCurrentInputController = eInputController.KEYBOARD;

        private BaseInputController m_oTouchInputController;

        private BaseInputController m_oMouseInputController;

        private bool m_bInit;

        private bool m_bProcessing;

        /// <summary>
        /// Raised when the input state changes.
        /// </summary>
        public event Action OnStateChanged;

        /// <summary>
        /// Raised when the input is deactivated.
        /// </summary>
        public event Action OnInputDeactivate;

        /// <summary>
        /// Where to register the listeners of the input events.
        /// </summary>
        public InputDispatcher InputDispatcher
        {
            get { return m_oInputDispatcher; }
        }

        /// <summary>
        /// The current input state: only its listeners hear the input.
        /// </summary>
        public eInputState InputState
        {
            get { return m_eInputState; }
        }

        /// <summary>
        /// Whether the input events are dispatched.
        /// </summary>
        public bool IsInputActive
        {
            get { return m_bInputActive; }
        }
        #endregion

        #region Unity functions
        private void Awake()
        {
            Init();
        }

        private void Update()
        {
            if (!m_bInit)
            {
                return;
            }

            m_oPlatformPointerInputModule.UpdatePointers();

            m_bProcessing = true;
            try
            {
                for (int i = 0; i < m_aoInputControllers.Length; i++)
                {
                    BaseInputController oController = m_aoInputControllers[i];
                    if (oController == null || !oController.isActiveAndEnabled)
                    {
                        continue;
                    }

                    oController.UpdateExtraData();

                    if (m_bInputActive && oController.IsActive())
                    {
                        ProcessController(oController);
                    }
                }
            }
            finally
            {
                // a state set by a listener is heard from the next frame on: one press is not handled in both states
                m_bProcessing = false;
                m_oInputDispatcher.InputState = m_eInputState;
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Switches the input state: only the listeners of the new state hear the input (from the next frame on
        /// when a listener switches it).
        /// </summary>
        public void SetInputState(eInputState eState)
        {
            if (m_eInputState == eState)
            {
                return;
            }

            m_eInputState = eState;
            if (!m_bProcessing)
            {
                m_oInputDispatcher.InputState = eState;
            }

            if (OnStateChanged != null)
            {
                OnStateChanged();
            }
        }

        /// <summary>
        /// Dispatches the input events again.
        /// </summary>
        public void ActivateInput()
        {
            m_bInputActive = true;
        }

        /// <summary>
        /// Stops dispatching the input events (the devices are still read, so nothing is replayed later).
        /// </summary>
        public void DeactivateInput()
        {
            m_bInputActive = false;

            if (OnInputDeactivate != null)
            {
                OnInputDeactivate();
            }
        }

        /// <summary>
        /// The controller whose events are being dispatched, or else the last one that gave an event.
        /// </summary>
        public eInputController GetCurrentInputControllerProcessed()
        {
            return m_eCurrentInputController;
        }

        /// <summary>
        /// The pointer data of a finger by its id, or of the mouse button of that number.
        /// </summary>
        public bool GetPointerEventData(int iID, out PointerEventData oPointerEventData)
        {
            if (m_oPlatformPointerInputModule == null)
            {
                oPointerEventData = null;
                return false;
            }
            return m_oPlatformPointerInputModule.GetPointerEventData(iID, out oPointerEventData);
        }

        /// <summary>
        /// The gesture data of a finger by its id; false once it is lifted.
        /// </summary>
        public bool GetTouchPointExtraData(int iID, out PointExtraData oPointExtraData)
        {
            return GetPointExtraData(m_oTouchInputController, iID, out oPointExtraData);
        }

        /// <summary>
        /// The gesture data of a mouse button by its number; false once it is released.
        /// </summary>
        public bool GetMousePointExtraData(int iID, out PointExtraData oPointExtraData)
        {
            return GetPointExtraData(m_oMouseInputController, iID, out oPointExtraData);
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Gives the controllers the dispatcher, the settings, the commands and the pointer module.
        /// </summary>
        private void Init()
        {
            if (m_bInit)
            {
                return;
            }

            if (m_aoInputControllers == null || m_aoInputControllers.Length == 0)
            {
                m_aoInputControllers = GetComponentsInChildren<BaseInputController>(true);
            }

            if (m_oPlatformPointerInputModule == null)
            {
                m_oPlatformPointerInputModule = FindObjectOfType<PlatformPointerInputModule>();
                if (m_oPlatformPointerInputModule == null)
                {
                    m_oPlatformPointerInputModule = gameObject.AddComponent<PlatformPointerInputModule>();
                }
            }

            m_oInputDispatcher.InputState = m_eInputState;

            for (int i = 0; i < m_aoInputControllers.Length; i++)
            {
                BaseInputController oController = m_aoInputControllers[i];
                if (oController == null)
                {
                    continue;
                }

                try
                {
                    oController.SetInputDispatcherAndSettings(m_oInputDispatcher, m_oSettings, m_oCommands);
                    oController.SetPlatformPointerInputModule(m_oPlatformPointerInputModule);
                }
                catch (Exception oException)
                {
                    // a controller set up wrong is left out; the others still work
                    Debug.LogException(oException);
                    m_aoInputControllers[i] = null;
                    continue;
                }

                switch (oController.InputController)
                {
                    case eInputController.TOUCH:
                        m_oTouchInputController = oController;
                        break;
                    case eInputController.MOUSE:
                        m_oMouseInputController = oController;
                        break;
                }

                if (i == 0)
                {
                    m_eCurrentInputController = oController.InputController;
                }
            }

            m_bInit = true;
        }

        /// <summary>
        /// Dispatches the events of one controller; it stays the current controller if it gave any.
        /// </summary>
        private void ProcessController(BaseInputController oController)
        {
            eInputController ePreviousController = m_eCurrentInputController;
            int iDispatchCount = m_oInputDispatcher.DispatchCount;

            m_eCurrentInputController = oController.InputController;
            oController.Process();

            if (m_oInputDispatcher.DispatchCount == iDispatchCount)
            {
                m_eCurrentInputController = ePreviousController;
            }
        }

        private static bool GetPointExtraData(BaseInputController oController, int iID, out PointExtraData oPointExtraData)
        {
            if (oController == null || iID < 0)
            {
                oPointExtraData = null;
                return false;
            }
            return oController.GetPointExtraData(iID, out oPointExtraData);
        }
        #endregion
    }
}
