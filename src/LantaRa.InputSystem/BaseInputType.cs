using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// Recognises one type of input event in the points (pointers, keys, axes) a controller updates each frame,
    /// and dispatches it for each command of the point.
    /// </summary>
    public abstract class BaseInputType : MonoBehaviour
    {
        #region Attributes, properties
        private InputDispatcher m_oInputDispatcher;

        private Settings m_oSettings;

        /// <summary>
        /// The type of event recognised.
        /// </summary>
        public abstract eInputType InputType { get; }

        /// <summary>
        /// The gesture tuning.
        /// </summary>
        protected Settings Settings
        {
            get { return m_oSettings; }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Gives the dispatcher to send the events to, and the gesture tuning.
        /// </summary>
        public void SetInputDispatcherAndSettings(InputDispatcher oInputDispatcher, Settings oSettings)
        {
            m_oInputDispatcher = oInputDispatcher;
            m_oSettings = oSettings;
        }

        /// <summary>
        /// Looks at a point updated this frame and dispatches the event when it recognises it.
        /// </summary>
        public abstract void ProcessInputType(PointExtraData oPointExtraData);
        #endregion

        #region Protected functions
        /// <summary>
        /// Sends the event, for each command of the point, with a position (or direction).
        /// </summary>
        protected void Dispatch(PointExtraData oPointExtraData, Vector3 v3Position)
        {
            eInputCommand[] aeCommands = oPointExtraData.Commands;
            if (m_oInputDispatcher == null || aeCommands == null)
            {
                return;
            }

            for (int i = 0; i < aeCommands.Length; i++)
            {
                m_oInputDispatcher.Dispatch(InputType, aeCommands[i], v3Position, oPointExtraData.ID);
            }
        }
        #endregion
    }
}
