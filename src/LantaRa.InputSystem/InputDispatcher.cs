using System.Collections.Generic;
using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// Hands the input events recognised by the input types to the listeners registered for the current input
    /// state, the event's type and its command. A listener registered several times is called as many times.
    /// </summary>
    public class InputDispatcher
    {
        #region Attributes, properties
        private readonly Dictionary<int, InputEvent> m_dicListeners = new Dictionary<int, InputEvent>();

        private eInputState m_eInputState = eInputState.HUMANSTATE;

        private int m_iDispatchCount;

        /// <summary>
        /// The state whose listeners hear the events (set by the InputManager).
        /// </summary>
        internal eInputState InputState
        {
            get { return m_eInputState; }
            set { m_eInputState = value; }
        }

        /// <summary>
        /// How many events were dispatched so far, heard or not.
        /// </summary>
        internal int DispatchCount
        {
            get { return m_iDispatchCount; }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Adds a listener for the events of a type and command given in a state.
        /// </summary>
        public void RegisterTo(eInputState eState, eInputType eType, eInputCommand eCommand, InputEvent oEvent)
        {
            int iKey = GetKey(eState, eType, eCommand);
            InputEvent oListeners;
            m_dicListeners.TryGetValue(iKey, out oListeners);
            m_dicListeners[iKey] = oListeners + oEvent;
        }

        /// <summary>
        /// Removes one registration of a listener (a new InputEvent on the same method finds it too).
        /// </summary>
        public void DeregisterTo(eInputState eState, eInputType eType, eInputCommand eCommand, InputEvent oEvent)
        {
            int iKey = GetKey(eState, eType, eCommand);
            InputEvent oListeners;
            if (m_dicListeners.TryGetValue(iKey, out oListeners))
            {
                oListeners -= oEvent;
                if (oListeners == null)
                {
                    m_dicListeners.Remove(iKey);
                }
                else
                {
                    m_dicListeners[iKey] = oListeners;
                }
            }
        }

        /// <summary>
        /// Calls the listeners of the current state registered for the type and command.
        /// </summary>
        internal void Dispatch(eInputType eType, eInputCommand eCommand, Vector3 v3Position, int iPointerID)
        {
            ++m_iDispatchCount;

            InputEvent oListeners;
            if (m_dicListeners.TryGetValue(GetKey(m_eInputState, eType, eCommand), out oListeners) && oListeners != null)
            {
                oListeners(v3Position, iPointerID);
            }
        }
        #endregion

        #region Private functions
        private static int GetKey(eInputState eState, eInputType eType, eInputCommand eCommand)
        {
            return ((int)eState << 16) | ((int)eType << 8) | (int)eCommand;
        }
        #endregion
    }
}
