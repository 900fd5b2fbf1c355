// Stand-in of the InControl asset (Gallant Games' gamepad library) for the game's scripts: the device manager and
// the devices that the joystick controller calls. No pad is attached unless the host attaches one
// (Host.AttachPad); the manager then hands the controller a device whose controls are named after Unity's
// joystick inputs ("joystick button 0", "joystick 1 analog 0"), which the host sets with Host.Key and Host.Axis.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// The controls of a standardized gamepad.
    /// </summary>
    public enum InputControlType
    {
        None = 0,
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        LeftStickButton,
        RightStickUp,
        RightStickDown,
        RightStickLeft,
        RightStickRight,
        RightStickButton,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,
        Action1,
        Action2,
        Action3,
        Action4,
        Back,
        Start,
        Select,
        System,
        Options,
        Pause,
        Menu,
        Home,
        View,
        LeftStickX,
        LeftStickY,
        RightStickX,
        RightStickY,
        DPadX,
        DPadY
    }

    /// <summary>
    /// A Unity version number.
    /// </summary>
    public struct VersionInfo
    {
        #region Attributes
        private readonly int m_iMajor;
        private readonly int m_iMinor;
        private readonly int m_iPatch;
        #endregion

        #region Methods
        private VersionInfo(int iMajor, int iMinor, int iPatch)
        {
            m_iMajor = iMajor;
            m_iMinor = iMinor;
            m_iPatch = iPatch;
        }

        /// <summary>
        /// The version of the Unity player (the stand-in answers 2017.4.0).
        /// </summary>
        public static VersionInfo UnityVersion()
        {
            return new VersionInfo(2017, 4, 0);
        }

        public override string ToString()
        {
            return m_iMajor + "." + m_iMinor + "." + m_iPatch;
        }
        #endregion
    }

    /// <summary>
    /// A game controller.
    /// </summary>
    public class InputDevice
    {
        /// <summary>
        /// Whether the device is in use (set by whoever attaches it).
        /// </summary>
        public bool IsAttached { get; set; }

        /// <summary>
        /// Whether the device works on this platform (always, here).
        /// </summary>
        public bool IsSupportedOnThisPlatform
        {
            get { return true; }
        }
    }

    /// <summary>
    /// A controller read through Unity's joystick inputs, with a standard layout.
    /// </summary>
    public class UnityInputDevice : InputDevice
    {
        #region Attributes
        private const string mk_sAXIS = "joystick 1 analog ";
        private const string mk_sBUTTON = "joystick button ";

        /// <summary>
        /// Unity input name of each mapped control.
        /// </summary>
        private static readonly Dictionary<InputControlType, string> s_oNames = new Dictionary<InputControlType, string>
        {
            { InputControlType.Action1, mk_sBUTTON + 0 },
            { InputControlType.Action2, mk_sBUTTON + 1 },
            { InputControlType.Action3, mk_sBUTTON + 2 },
            { InputControlType.Action4, mk_sBUTTON + 3 },
            { InputControlType.LeftBumper, mk_sBUTTON + 4 },
            { InputControlType.RightBumper, mk_sBUTTON + 5 },
            { InputControlType.Back, mk_sBUTTON + 6 },
            { InputControlType.Select, mk_sBUTTON + 6 },
            { InputControlType.View, mk_sBUTTON + 6 },
            { InputControlType.Start, mk_sBUTTON + 7 },
            { InputControlType.Menu, mk_sBUTTON + 7 },
            { InputControlType.Options, mk_sBUTTON + 7 },
            { InputControlType.Pause, mk_sBUTTON + 7 },
            { InputControlType.LeftStickButton, mk_sBUTTON + 8 },
            { InputControlType.RightStickButton, mk_sBUTTON + 9 },
            { InputControlType.Home, mk_sBUTTON + 10 },
            { InputControlType.System, mk_sBUTTON + 10 },
            { InputControlType.LeftStickX, mk_sAXIS + 0 },
            { InputControlType.LeftStickLeft, mk_sAXIS + 0 },
            { InputControlType.LeftStickRight, mk_sAXIS + 0 },
            { InputControlType.LeftStickY, mk_sAXIS + 1 },
            { InputControlType.LeftStickUp, mk_sAXIS + 1 },
            { InputControlType.LeftStickDown, mk_sAXIS + 1 },
            { InputControlType.RightStickX, mk_sAXIS + 3 },
            { InputControlType.RightStickLeft, mk_sAXIS + 3 },
            { InputControlType.RightStickRight, mk_sAXIS + 3 },
            { InputControlType.RightStickY, mk_sAXIS + 4 },
            { InputControlType.RightStickUp, mk_sAXIS + 4 },
            { InputControlType.RightStickDown, mk_sAXIS + 4 },
            { InputControlType.DPadX, mk_sAXIS + 5 },
            { InputControlType.DPadLeft, mk_sAXIS + 5 },
            { InputControlType.DPadRight, mk_sAXIS + 5 },
            { InputControlType.DPadY, mk_sAXIS + 6 },
            { InputControlType.DPadUp, mk_sAXIS + 6 },
            { InputControlType.DPadDown, mk_sAXIS + 6 },
            { InputControlType.LeftTrigger, mk_sAXIS + 8 },
            { InputControlType.RightTrigger, mk_sAXIS + 9 }
        };
        #endregion

        #region Methods
        internal UnityInputDevice()
        {
        }

        /// <summary>
        /// Unity input name of a control ("joystick button 0", "joystick 1 analog 1"), or null when the pad lacks it.
        /// </summary>
        public string GetString(InputControlType eControl)
        {
            return s_oNames.TryGetValue(eControl, out string sName) ? sName : null;
        }

        /// <summary>
        /// Whether the axis reads the other way round. None does: the host gives axes with right and up positive.
        /// </summary>
        public bool IsAxisInverted(InputControlType eControl)
        {
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Watches for pads being plugged in or out and tells its owner (AttachDevice, DetachDevice,
    /// AttachUnknowDevice, DetachUnkownDevice).
    /// </summary>
    public class UnityInputDeviceManager
    {
        #region Attributes
        private readonly object m_oOwner;
        private int m_iSeenGeneration;
        private UnityInputDevice m_oDevice;
        private bool m_bUnknownAttached;
        #endregion

        #region Methods
        /// <summary>
        /// A manager reporting to oOwner (the joystick controller), which declares the attach and detach methods.
        /// </summary>
        public UnityInputDeviceManager(object oOwner)
        {
            m_oOwner = oOwner;
        }

        /// <summary>
        /// Compares the pad the host attached with the one last reported, and reports the changes.
        /// </summary>
        public void Update(ulong ulUpdateTick, float fDeltaTime)
        {
            bool bChanged = PadSlot.s_iGeneration != m_iSeenGeneration;
            if (!bChanged)
            {
                return;
            }
            m_iSeenGeneration = PadSlot.s_iGeneration;
            if (m_oDevice != null)
            {
                UnityInputDevice oOld = m_oDevice;
                m_oDevice = null;
                Call("DetachDevice", oOld);
            }
            if (m_bUnknownAttached)
            {
                m_bUnknownAttached = false;
                Call("DetachUnkownDevice", null);
            }
            if (!PadSlot.s_bAttached)
            {
                return;
            }
            if (PadSlot.s_bKnown)
            {
                m_oDevice = new UnityInputDevice();
                Call("AttachDevice", m_oDevice);
            }
            else
            {
                m_bUnknownAttached = true;
                Call("AttachUnknowDevice", null);
            }
        }

        /// <summary>
        /// Calls the owner's method by name (with one argument, or none when oArgument is null).
        /// </summary>
        private void Call(string sMethod, object oArgument)
        {
            if (m_oOwner == null)
            {
                return;
            }
            int iCount = oArgument == null ? 0 : 1;
            for (Type oType = m_oOwner.GetType(); oType != null; oType = oType.BaseType)
            {
                foreach (MethodInfo oMethod in oType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (oMethod.Name != sMethod || oMethod.GetParameters().Length != iCount)
                    {
                        continue;
                    }
                    try
                    {
                        oMethod.Invoke(m_oOwner, iCount == 0 ? new object[0] : new object[] { oArgument });
                    }
                    catch (TargetInvocationException oException) when (oException.InnerException != null)
                    {
                        ExceptionDispatchInfo.Capture(oException.InnerException).Throw();
                    }
                    return;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The pad slot the host plugs a pad into.
    /// </summary>
    internal static class PadSlot
    {
        internal static bool s_bAttached;
        internal static bool s_bKnown;
        internal static int s_iGeneration;

        static PadSlot()
        {
            Engine.Resetting += () =>
            {
                s_bAttached = false;
                s_bKnown = false;
                ++s_iGeneration;
            };
        }

        internal static void Set(bool bAttached, bool bKnown)
        {
            s_bAttached = bAttached;
            s_bKnown = bKnown;
            ++s_iGeneration;
        }
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// Plugs in a gamepad (a known one, or one InControl does not recognise); the joystick controller hears of
        /// it at its next device update. Its buttons are "joystick button N" and its axes "joystick 1 analog N"
        /// (left stick 0/1, right stick 3/4, d-pad 5/6, triggers 8/9), set with Key and Axis.
        /// </summary>
        public static void AttachPad(bool bKnown = true)
        {
            InControl.PadSlot.Set(true, bKnown);
        }

        /// <summary>
        /// Unplugs the gamepad.
        /// </summary>
        public static void DetachPad()
        {
            InControl.PadSlot.Set(false, false);
        }
    }
}
