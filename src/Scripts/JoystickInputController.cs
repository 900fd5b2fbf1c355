/*
 * Polls the active joystick each frame and turns its sticks, named buttons and joystick key codes
 * into a flat array of PointExtraData slots for the inherited input types. The attach and detach
 * methods keep the device list. UpdateActiveDevice picks the first listed device, rebuilds the
 * slot layout in CheckUsedSticksAndButtons, and raises OnJoystickChanged when a device is chosen
 * or the list empties. Slots are laid out as stick pairs first, then named buttons, then key
 * codes, and UpdateExtraData and Process walk that same order so their indexes line up.
 * SetInputDispatcherAndSettings must run before the first update, since it creates the device
 * manager and the command control list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LantaRa.InputSystem {

  using InControl;
  using UnityEngine;

  public class JoystickInputController : BaseInputController {

    // === PRIVATE CONSTANT ==========================================================================

    private const eInputController m_eInputType = eInputController.JOYSTICK;

    private const string m_ksAnalog = "analog";

    private const string m_ksButton = "button";

    private const int m_kiAnalogX = 0;

    private const int m_kiAnalogY = 1;

    /// <summary>
    /// Each stick is two consecutive control types in the axis array, x then y.
    /// </summary>
    private const int m_kiTwoDirAxis = 2;
    // === SERIALIZE FIELD ===========================================================================

    [SerializeField]
    private List<GameObject> m_aoObjSelectedToIgnoreInputEvents;

    [SerializeField]
    private JoystickNavigation m_oJoystickNavigation;

    // === PRIVATE ATTRIBUTES ========================================================================

    private Commands m_oCommands;

    private KeyCode[] m_aeKeyToCheck;

    /// <summary>
    /// Per-frame flags written by UpdateExtraData and read by Process; a key slot is only processed
    /// when its flag is true.
    /// </summary>
    private bool[] m_abUsedKey;

    private InControl.InputControlType[] m_aeStandardizedKeyToCheck;

    /// <summary>
    /// Stick control types as x, y pairs, rebuilt for every newly chosen device.
    /// </summary>
    private InControl.InputControlType[] m_aeAxisKeyForAxisToCheck;

    private InControl.InputControlType[] m_aeStringKeyForButtonsToCheck;

    private bool[] m_abUsedStringKey;

    private int m_iAxisLength;

    private int m_iStringKeyButtonsLength;

    private int m_iKeyLength;

    private InControl.InputControlType[] m_aeStandardizedKeyForButton;

    private InControl.UnityInputDeviceManager m_oUnityInputDeviceManager;

    private VersionInfo? m_oUnityVersion;

    private InControl.UnityInputDevice m_oActiveDevice;

    private bool m_bInitializeActiveDevice;

    private bool m_bUnkownDevice;

    /// <summary>
    /// Set by unknown-device attach or detach so that an empty device list is announced again with
    /// the current unknown flag.
    /// </summary>
    private bool m_bForceNotifyDevice;

    // === PUBLIC EVENTS =============================================================================

    public event System.Action<UnityInputDevice, bool> OnJoystickChanged;

    // === PRIVATE ATTRIBUTES ========================================================================

    private List<UnityInputDevice> m_alDevices = new List<UnityInputDevice>();

    private void UpdateJoysticks() {
      // Unscaled delta time keeps device polling going when Time.timeScale is zero.
      m_oUnityInputDeviceManager.Update(0, Time.unscaledDeltaTime);
      UpdateActiveDevice();
    }

    public override bool ShouldActivateModule() {
      // Reports false whatever the enabled state, unlike the base check.
      return false;
    }

    public override bool IsModuleSupported() {
      return false;
    }

    public override void SetInputDispatcherAndSettings(InputDispatcher oInputDispatcher, Settings oSettings, Commands oCommands) {
      base.SetInputDispatcherAndSettings(oInputDispatcher, oSettings, oCommands);
      m_oCommands = oCommands;
      m_aeStandardizedKeyToCheck = m_oCommands.GetAllStandardizedKeyUsed();
      // Upper-cased operating system name and device model, joined by a space.
      Platform = (SystemInfo.operatingSystem + " " + SystemInfo.deviceModel).ToUpper();

      m_oUnityInputDeviceManager = new InControl.UnityInputDeviceManager(this);

      // Forces the next UpdateActiveDevice to pick a device and notify listeners even if one was
      // already set.
      m_bInitializeActiveDevice = true;
    }

    /// <summary>
    /// Does not call the base, so no per-pointer slots are allocated here; the slot array is sized
    /// in CheckUsedSticksAndButtons once a device is active.
    /// </summary>
    public override void SetPlatformPointerInputModule(PlatformPointerInputModule oPlatformPointerInputModule) {
      m_oJoystickNavigation.SetPlatformPointerInputModule(oPlatformPointerInputModule);
      PlatformPointerInputModule = oPlatformPointerInputModule;
    }

    public override void UpdateExtraData() {
      UpdateJoysticks();

      // With no active device no slot is touched, so old slot values remain.
      if(m_oActiveDevice != null) {
        Vector3 v3Direction = Vector3.zero;
        int iAxisIndex = 0;
        for(int i = 0; i < m_iAxisLength; i++) {
          // Stick i reads control types at 2i and 2i+1; for i = 1 that is indexes 2 and 3. An
          // inverted axis flips the sign of Input.GetAxis.
          v3Direction.x = Input.GetAxis(m_oActiveDevice.GetString(m_aeAxisKeyForAxisToCheck[i * m_kiTwoDirAxis])) * (m_oActiveDevice.IsAxisInverted(m_aeAxisKeyForAxisToCheck[(i * m_kiTwoDirAxis)]) ? -1 : 1); 
          v3Direction.y = Input.GetAxis(m_oActiveDevice.GetString(m_aeAxisKeyForAxisToCheck[(i * m_kiTwoDirAxis) + 1])) * (m_oActiveDevice.IsAxisInverted(m_aeAxisKeyForAxisToCheck[(i * m_kiTwoDirAxis)+1]) ? -1 : 1); ;
          // Stick slots never report up or down, and their commands come from the x control type
          // only.
          m_aoPointExtraData[iAxisIndex].Update(false, false, v3Direction, iAxisIndex, m_oCommands.GetCommandsMapped(m_aeAxisKeyForAxisToCheck[(i * m_kiTwoDirAxis)]));
          
          iAxisIndex++;
        }

        for(int i = 0; i < m_iStringKeyButtonsLength; i++) {
          string sCurrentButtonSelected = m_oActiveDevice.GetString(m_aeStringKeyForButtonsToCheck[i]);
          // A button counts as used while held and on the frames it goes down or up; its slot
          // keeps its previous position.
          if(Input.GetKey(sCurrentButtonSelected) || Input.GetKeyDown(sCurrentButtonSelected) || Input.GetKeyUp(sCurrentButtonSelected)) {
            m_abUsedStringKey[i] = true;
            m_aoPointExtraData[iAxisIndex].Update(Input.GetKeyUp(sCurrentButtonSelected), Input.GetKeyDown(sCurrentButtonSelected), m_aoPointExtraData[iAxisIndex].CurrentPosition, iAxisIndex, m_oCommands.GetCommandsMapped(m_aeStringKeyForButtonsToCheck[i]));
          } else {
            m_abUsedStringKey[i] = false;
          }
          // The slot index advances even for an unused button, so every control keeps a fixed
          // slot.
          iAxisIndex++;
        }

        for(int i = 0; i < m_iKeyLength; i++) {
          if(Input.GetKey(m_aeKeyToCheck[i]) || Input.GetKeyDown(m_aeKeyToCheck[i]) || Input.GetKeyUp(m_aeKeyToCheck[i])) {
            m_abUsedKey[i] = true;
            m_aoPointExtraData[iAxisIndex].Update(Input.GetKeyUp(m_aeKeyToCheck[i]), Input.GetKeyDown(m_aeKeyToCheck[i]), m_aoPointExtraData[iAxisIndex].CurrentPosition, iAxisIndex, m_oCommands.GetCommandsMapped(m_aeKeyToCheck[i]));
          } else {
            m_abUsedKey[i] = false;
          }

          iAxisIndex++;
        }

      }

    }

    public override void Process() {
      // Nothing is processed while the event system's selected object is in the ignore list.
      if(m_oActiveDevice !=null && !m_aoObjSelectedToIgnoreInputEvents.Contains(PlatformPointerInputModule.PlatformEventSystem.currentSelectedGameObject)) { 
        int iAxisIndex = 0;
        // Stick slots are processed every frame, even when the stick rests at zero.
        for(int i = 0; i < m_iAxisLength; i++) {
          ProcessInputTypes(iAxisIndex);
          iAxisIndex++;
        }
        for(int i = 0; i < m_iStringKeyButtonsLength; i++) {
          if(m_abUsedStringKey[i]) {
            ProcessInputTypes(iAxisIndex);
          }
          iAxisIndex++;
        }

        for(int i = 0; i < m_iKeyLength; i++) {
          if(m_abUsedKey[i]) {
            ProcessInputTypes(iAxisIndex);
          }
          iAxisIndex++;
        }
      }
    }

    public override eInputController InputController { get { return eInputController.JOYSTICK; } }

    private void UpdateActiveDevice() {
      // Chooses a device during setup, when none is active, or when the active one has left the
      // list; the first listed device wins, the layout is rebuilt and listeners get (device,
      // false).
      if(m_bInitializeActiveDevice || m_oActiveDevice == null || m_oActiveDevice != null && m_alDevices.Contains(m_oActiveDevice)==false) {
        if(m_alDevices.Count > 0) {
          m_bInitializeActiveDevice = false;
          m_oActiveDevice = m_alDevices[0];
          CheckUsedSticksAndButtons();
          if(OnJoystickChanged!=null) { 
            OnJoystickChanged(m_oActiveDevice, false); 
          }
          return;
        }
      }
      // Reached only when no device was chosen above. If the list is empty and there was a device,
      // a pending setup or a forced notice, listeners get null with the unknown flag. Clearing the
      // flags stops this notice from repeating every frame.
      if(m_bInitializeActiveDevice || m_oActiveDevice != null || m_bForceNotifyDevice) { 
        if(m_alDevices.Count == 0) {
          m_bInitializeActiveDevice = false;
          m_oActiveDevice = null;
          m_bForceNotifyDevice = false;
          if(OnJoystickChanged != null) {
            OnJoystickChanged(null, m_bUnkownDevice);
          }
        }
      }
    }

    // === DEVICE MANAGER CALLBACKS ==================================================================

    public void AttachDevice(UnityInputDevice inputDevice) {
      // Devices not supported here are never listed; attaching one already listed only sets its
      // flag again.
      if(!inputDevice.IsSupportedOnThisPlatform) {
        return;
      }

      if(m_alDevices.Contains(inputDevice)) {
        inputDevice.IsAttached = true;
        return;
      }

      m_alDevices.Add(inputDevice);
      inputDevice.IsAttached = true;
    }

    public void DetachDevice(UnityInputDevice inputDevice) {
      // A device not flagged as attached is ignored even if it is in the list.
      if(!inputDevice.IsAttached) {
        return;
      }

      if(!m_alDevices.Contains(inputDevice)) {
        inputDevice.IsAttached = false;
        return;
      }

      m_alDevices.Remove(inputDevice);
      inputDevice.IsAttached = false;
    }

    public void AttachUnknowDevice() {
      m_bUnkownDevice = true;
      m_bForceNotifyDevice = true;
    }

    public void DetachUnkownDevice() {
      m_bUnkownDevice = false;
      m_bForceNotifyDevice = true;
    }

    private void CheckUsedSticksAndButtons() {
      List<InputControlType> alAxisKeyForAxisToCheckList = new List<InControl.InputControlType>();
      List<InputControlType> alStringKeyForButtonsToCheckList = new List<InControl.InputControlType>();

      for(int i = 0; i < m_aeStandardizedKeyToCheck.Length; i++) {
        string sStandardKey = m_oActiveDevice.GetString(m_aeStandardizedKeyToCheck[i]);
        // Control types the device maps to null are skipped. The rest go to sticks if the mapped
        // name contains "analog", else to buttons if it contains "button", with duplicates
        // dropped.
        if(sStandardKey != null) {
          if(sStandardKey.Contains(m_ksAnalog)) {
            if(!alAxisKeyForAxisToCheckList.Contains(m_aeStandardizedKeyToCheck[i])) {
              alAxisKeyForAxisToCheckList.Add(m_aeStandardizedKeyToCheck[i]);
            }
          }
          else if(sStandardKey.Contains(m_ksButton) && !alStringKeyForButtonsToCheckList.Contains(m_aeStandardizedKeyToCheck[i])) {
            alStringKeyForButtonsToCheckList.Add(m_aeStandardizedKeyToCheck[i]);
          }
        }
      }

      m_aeAxisKeyForAxisToCheck = alAxisKeyForAxisToCheckList.ToArray();
      // Integer division pairs the analog controls, so five of them give two sticks and the fifth
      // is never read.
      m_iAxisLength = m_aeAxisKeyForAxisToCheck.Length / m_kiTwoDirAxis;

      m_aeStringKeyForButtonsToCheck = alStringKeyForButtonsToCheckList.ToArray();
      m_iStringKeyButtonsLength = m_aeStringKeyForButtonsToCheck.Length;
      m_abUsedStringKey = new bool[m_aeStringKeyForButtonsToCheck.Length];

      KeyCode[] aeKeyToCheck = m_oCommands.GetAllKeyCodeUsed();
      List<KeyCode> lKeyToCheck = new List<KeyCode>();
      for(int i = 0; i < aeKeyToCheck.Length; i++) {
        // Only key codes at 330 or above are kept, while the keyboard controller keeps 319 and
        // below, so the two split the command key codes between them.
        if((int)aeKeyToCheck[i] >= 330) {
          lKeyToCheck.Add(aeKeyToCheck[i]);
        }
      }
      m_aeKeyToCheck = lKeyToCheck.ToArray();
      m_iKeyLength = m_aeKeyToCheck.Length;
      m_abUsedKey = new bool[m_iKeyLength];

      // A fresh array replaces the earlier slots, so switching devices drops all previous slot
      // data.
      m_aoPointExtraData = new PointExtraData[m_iStringKeyButtonsLength + m_iAxisLength + m_iKeyLength];
      for(int i = 0; i < m_aoPointExtraData.Length; i++) {
        m_aoPointExtraData[i] = new PointExtraData();
      }
    }

    // === PUBLIC PROPERTIES =========================================================================

    public VersionInfo UnityVersion {
      get {
        // Queried once, then cached in the nullable field.
        if(!m_oUnityVersion.HasValue) {
          m_oUnityVersion = VersionInfo.UnityVersion();
        }
        return m_oUnityVersion.Value;
      }
    }

    public UnityInputDevice CurrentActiveJoystick { get { return m_oActiveDevice; } }

    public string Platform { get; private set; }
  }
}
