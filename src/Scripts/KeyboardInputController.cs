/*
 * Polls the command key codes numbered 319 or below each frame, gives each key its own
 * PointExtraData slot with the same index, and processes only the keys touched this frame.
 * SetInputDispatcherAndSettings must run before SetPlatformPointerInputModule, because slot
 * allocation reads the filtered key list and command count that it sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LantaRa.InputSystem {

  public class KeyboardInputController : BaseInputController {

    // === PRIVATE CONSTANTS ========================================================================= 

    private const eInputController m_eInputController = eInputController.KEYBOARD;

    // === PRIVATE ATTRIBUTES =========================================================================

    private KeyCode[] m_aeAllKeyCodeUsed;

    private bool[] m_abUsedKey;

    /// <summary>
    /// Number of commands from the settings call; slots are only allocated when it is above zero.
    /// </summary>
    private int m_iAllCommandLength;

    private Commands m_oCommands;

    // === PUBLIC METHODS ============================================================================ 

    public override void UpdateExtraData() {
      for(int i = 0; i < m_aeAllKeyCodeUsed.Length; i++) {
        // A key counts as used while held and on its down and up frames.
        if(Input.GetKeyDown(m_aeAllKeyCodeUsed[i]) || Input.GetKeyUp(m_aeAllKeyCodeUsed[i]) || Input.GetKey(m_aeAllKeyCodeUsed[i])) {
          m_abUsedKey[i] = true;
          m_aoPointExtraData[i].Update(Input.GetKeyUp(m_aeAllKeyCodeUsed[i]), Input.GetKeyDown(m_aeAllKeyCodeUsed[i]), i, m_oCommands.GetCommandsMapped(m_aeAllKeyCodeUsed[i]));
        }
        else {
          m_abUsedKey[i] = false;
        }
      }

    }

    public override void Process() {
      for(int i = 0; i < m_aeAllKeyCodeUsed.Length; i++) {
        if(m_abUsedKey[i]) {
          ProcessInputTypes(i);
        }
      }
    }

    /// <summary>
    /// Skips the base per-pointer allocation and sizes slots by the filtered key list instead, so
    /// slot i belongs to key i.
    /// </summary>
    public override void SetPlatformPointerInputModule(PlatformPointerInputModule oPlatformPointerInputModule) {
      PlatformPointerInputModule = oPlatformPointerInputModule;
      if(m_iAllCommandLength > 0) { 
        m_aoPointExtraData = new PointExtraData[m_aeAllKeyCodeUsed.Length];
        for(int i = 0; i < m_aoPointExtraData.Length; i++) {
          m_aoPointExtraData[i] = new PointExtraData();
        }
      }
    }

    public override void SetInputDispatcherAndSettings(InputDispatcher oInputDispatcher, Settings oSettings, Commands oCommands) {
      base.SetInputDispatcherAndSettings(oInputDispatcher, oSettings, oCommands);
      m_oCommands = oCommands;
      KeyCode[] aeKeyCodeAdded = m_oCommands.GetAllKeyCodeUsed();
      List<KeyCode> lKeyCodeAdded = new List<KeyCode>();
      for(int i = 0; i < aeKeyCodeAdded.Length; i++) {
        if((int)aeKeyCodeAdded[i] <= 319) {
          lKeyCodeAdded.Add(aeKeyCodeAdded[i]);
        }
      }
      m_aeAllKeyCodeUsed = lKeyCodeAdded.ToArray();
      m_abUsedKey = new bool[m_aeAllKeyCodeUsed.Length];

      // Counts all commands, not just the filtered keys.
      m_iAllCommandLength = m_oCommands.GetAllCommandUsed().Length;
    }

    // === PUBLIC PROPTIES =============================================================================

    public override eInputController InputController { get { return eInputController.KEYBOARD; } }
  }
}
