using System.Collections.Generic;
using InControl;
using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// Maps the keys (keyboard, mouse buttons, pad buttons by KeyCode) and the standardized pad controls to the
    /// commands. Each binding ties one command to one key and/or one pad control; a key or control may serve
    /// several commands. Pad sticks are bound as X then Y of the same command, in that order.
    /// </summary>
    [System.Serializable]
    public class Commands
    {
        #region Structs and enumerations
        /// <summary>
        /// One command and what gives it.
        /// </summary>
        [System.Serializable]
        public class Binding
        {
            [SerializeField]
            private eInputCommand m_eCommand;

            [SerializeField]
            private KeyCode m_eKeyCode;

            [SerializeField]
            private InputControlType m_eStandardizedKey;

            public Binding(eInputCommand eCommand, KeyCode eKeyCode, InputControlType eStandardizedKey)
            {
                m_eCommand = eCommand;
                m_eKeyCode = eKeyCode;
                m_eStandardizedKey = eStandardizedKey;
            }

            /// <summary>
            /// The command given.
            /// </summary>
            public eInputCommand Command
            {
                get { return m_eCommand; }
            }

            /// <summary>
            /// The key that gives it (None for none).
            /// </summary>
            public KeyCode KeyCode
            {
                get { return m_eKeyCode; }
            }

            /// <summary>
            /// The pad control that gives it (None for none).
            /// </summary>
            public InputControlType StandardizedKey
            {
                get { return m_eStandardizedKey; }
            }
        }
        #endregion

        #region Attributes, properties
        [SerializeField]
        private Binding[] m_aoBindings = new Binding[]
        {
            new Binding(eInputCommand.LEFT, KeyCode.LeftArrow, InputControlType.None),
            new Binding(eInputCommand.LEFT, KeyCode.A, InputControlType.None),
            new Binding(eInputCommand.RIGHT, KeyCode.RightArrow, InputControlType.None),
            new Binding(eInputCommand.RIGHT, KeyCode.D, InputControlType.None),
            new Binding(eInputCommand.UP, KeyCode.UpArrow, InputControlType.None),
            new Binding(eInputCommand.UP, KeyCode.W, InputControlType.None),
            new Binding(eInputCommand.DOWN, KeyCode.DownArrow, InputControlType.None),
            new Binding(eInputCommand.DOWN, KeyCode.S, InputControlType.None),
            new Binding(eInputCommand.JUMP, KeyCode.Space, InputControlType.Action1),
            new Binding(eInputCommand.SKIP, KeyCode.Return, InputControlType.Action2),
            new Binding(eInputCommand.MASK, KeyCode.Tab, InputControlType.Back),
            new Binding(eInputCommand.SUNRAY, KeyCode.E, InputControlType.Action3),
            new Binding(eInputCommand.SUNMOONCHANGELEFT, KeyCode.Q, InputControlType.LeftBumper),
            new Binding(eInputCommand.SUNMOONCHANGERIGHT, KeyCode.R, InputControlType.RightBumper),
            new Binding(eInputCommand.MOONPHASECHANGE, KeyCode.F, InputControlType.Action4),
            new Binding(eInputCommand.LEFT_STICK, KeyCode.None, InputControlType.LeftStickX),
            new Binding(eInputCommand.LEFT_STICK, KeyCode.None, InputControlType.LeftStickY),
            new Binding(eInputCommand.RIGHT_STICK, KeyCode.None, InputControlType.RightStickX),
            new Binding(eInputCommand.RIGHT_STICK, KeyCode.None, InputControlType.RightStickY),
            new Binding(eInputCommand.TOUCH, KeyCode.Mouse0, InputControlType.None),
            new Binding(eInputCommand.TOUCH_VIRTUAL_STICK, KeyCode.Mouse0, InputControlType.None)
        };

        private Dictionary<KeyCode, eInputCommand[]> m_dicKeyCodeCommands;
        private Dictionary<InputControlType, eInputCommand[]> m_dicStandardizedKeyCommands;
        private KeyCode[] m_aeAllKeyCodeUsed;
        private InputControlType[] m_aeAllStandardizedKeyUsed;

        private static readonly eInputCommand[] mk_aeNoCommand = new eInputCommand[0];
        #endregion

        #region Public functions
        /// <summary>
        /// Every binding (one per command and key or control).
        /// </summary>
        public Binding[] GetAllCommandUsed()
        {
            return m_aoBindings;
        }

        /// <summary>
        /// The keys bound, each once, in the order of the bindings.
        /// </summary>
        public KeyCode[] GetAllKeyCodeUsed()
        {
            Build();
            return m_aeAllKeyCodeUsed;
        }

        /// <summary>
        /// The pad controls bound, each once, in the order of the bindings.
        /// </summary>
        public InputControlType[] GetAllStandardizedKeyUsed()
        {
            Build();
            return m_aeAllStandardizedKeyUsed;
        }

        /// <summary>
        /// The commands a key gives (empty when none).
        /// </summary>
        public eInputCommand[] GetCommandsMapped(KeyCode eKeyCode)
        {
            Build();
            eInputCommand[] aeCommands;
            return m_dicKeyCodeCommands.TryGetValue(eKeyCode, out aeCommands) ? aeCommands : mk_aeNoCommand;
        }

        /// <summary>
        /// The commands a pad control gives (empty when none).
        /// </summary>
        public eInputCommand[] GetCommandsMapped(InputControlType eStandardizedKey)
        {
            Build();
            eInputCommand[] aeCommands;
            return m_dicStandardizedKeyCommands.TryGetValue(eStandardizedKey, out aeCommands) ? aeCommands : mk_aeNoCommand;
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Makes the look-up tables from the bindings, once.
        /// </summary>
        private void Build()
        {
            if (m_dicKeyCodeCommands != null)
            {
                return;
            }

            Dictionary<KeyCode, List<eInputCommand>> dicKeyCodes = new Dictionary<KeyCode, List<eInputCommand>>();
            Dictionary<InputControlType, List<eInputCommand>> dicStandardizedKeys = new Dictionary<InputControlType, List<eInputCommand>>();
            List<KeyCode> lKeyCodes = new List<KeyCode>();
            List<InputControlType> lStandardizedKeys = new List<InputControlType>();

            for (int i = 0; i < m_aoBindings.Length; i++)
            {
                Binding oBinding = m_aoBindings[i];
                if (oBinding == null)
                {
                    continue;
                }

                if (oBinding.KeyCode != KeyCode.None)
                {
                    if (!dicKeyCodes.ContainsKey(oBinding.KeyCode))
                    {
                        dicKeyCodes[oBinding.KeyCode] = new List<eInputCommand>();
                        lKeyCodes.Add(oBinding.KeyCode);
                    }
                    if (!dicKeyCodes[oBinding.KeyCode].Contains(oBinding.Command))
                    {
                        dicKeyCodes[oBinding.KeyCode].Add(oBinding.Command);
                    }
                }

                if (oBinding.StandardizedKey != InputControlType.None)
                {
                    if (!dicStandardizedKeys.ContainsKey(oBinding.StandardizedKey))
                    {
                        dicStandardizedKeys[oBinding.StandardizedKey] = new List<eInputCommand>();
                        lStandardizedKeys.Add(oBinding.StandardizedKey);
                    }
                    if (!dicStandardizedKeys[oBinding.StandardizedKey].Contains(oBinding.Command))
                    {
                        dicStandardizedKeys[oBinding.StandardizedKey].Add(oBinding.Command);
                    }
                }
            }

            m_dicKeyCodeCommands = new Dictionary<KeyCode, eInputCommand[]>();
            foreach (KeyValuePair<KeyCode, List<eInputCommand>> oPair in dicKeyCodes)
            {
                m_dicKeyCodeCommands[oPair.Key] = oPair.Value.ToArray();
            }

            m_dicStandardizedKeyCommands = new Dictionary<InputControlType, eInputCommand[]>();
            foreach (KeyValuePair<InputControlType, List<eInputCommand>> oPair in dicStandardizedKeys)
            {
                m_dicStandardizedKeyCommands[oPair.Key] = oPair.Value.ToArray();
            }

            m_aeAllKeyCodeUsed = lKeyCodes.ToArray();
            m_aeAllStandardizedKeyUsed = lStandardizedKeys.ToArray();
        }
        #endregion
    }
}
