/*
 * Test component that registers timing handlers for down and tap-up events in two input states and
 * records when each handler runs. Awake finds the InputManager and sizes one ring buffer of
 * timestamps per handler. OnEnable registers each handler m_iRegisterCount times, and OnDisable
 * deregisters it the same number of times. Each handler writes Time.realtimeSinceStartup into its
 * buffer and advances its counter. The second tap-up handler of each state calls PrintTimes once
 * all three counters of either state equal m_iRegisterCount.
 */
using LantaRa.InputSystem;
using UnityEngine;

public class Test : MonoBehaviour {

  // === PRIVATE ATTRIBUTES ========================================================================

  private int m_iCount_TapUpVARIANT1HS;

  private int m_iCount_TapUpVARIANT2HS;

  private int m_iCount_DownHS;

  private int m_iCount_TapUpVARIANT1GS;

  private int m_iCount_TapUpVARIANT2GS;

  private int m_iCount_DownGS;

  private float[] m_afCallTime_TapUpVARIANT1HS;

  private float[] m_afCallTime_TapUpVARIANT2HS;

  private float[] m_afCallTime_DownHS;

  private float[] m_afCallTime_TapUpVARIANT1GS;

  private float[] m_afCallTime_TapUpVARIANT2GS;

  private float[] m_afCallTime_DownGS;

  /// <summary>
  /// Found in Awake and used by OnEnable and OnDisable, so an InputManager must exist in the scene
  /// before this object enables.
  /// </summary>
  private InputManager m_oInputManager;

  // === SERIALIZED FIELDS =========================================================================

  [SerializeField]
  private int m_iRegisterCount = 10;

  // === UNITY METHODS =============================================================================

  private void Awake() {
    m_oInputManager = FindObjectOfType<InputManager>();

    // All six buffers share m_iRegisterCount as their length, which the counter checks rely on.
    m_afCallTime_TapUpVARIANT1HS = new float[m_iRegisterCount];
    m_afCallTime_TapUpVARIANT2HS = new float[m_iRegisterCount];
    m_afCallTime_DownHS = new float[m_iRegisterCount];

    m_afCallTime_TapUpVARIANT1GS = new float[m_iRegisterCount];
    m_afCallTime_TapUpVARIANT2GS = new float[m_iRegisterCount];
    m_afCallTime_DownGS = new float[m_iRegisterCount];

  }

  private void OnEnable() {
    // The same handler is registered once per pass, so with the default of 10 each handler is
    // registered ten times.
    for(int i = 0; i < m_iRegisterCount; i++) {
      m_oInputManager.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.DOWN, DownHS);
      m_oInputManager.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.TAPUP, eInputCommand.UP, TapUpVARIANT1HS);
      m_oInputManager.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.TAPUP, eInputCommand.UP, TapUpVARIANT2HS);
      m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.DOWN, DownGS);
      m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.UP, TapUpVARIANT1GS);
      m_oInputManager.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.UP, TapUpVARIANT2GS);
    }
  }

  private void OnDisable() {
    // Deregisters as many times as OnEnable registered, matching each registration.
    for(int i = 0; i < m_iRegisterCount; i++) {
      m_oInputManager.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.DOWN, DownHS);
      m_oInputManager.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.TAPUP, eInputCommand.UP, TapUpVARIANT1HS);
      m_oInputManager.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.TAPUP, eInputCommand.UP, TapUpVARIANT2HS);
      m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.DOWN, DownGS);
      m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.UP, TapUpVARIANT1GS);
      m_oInputManager.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.TAPUP, eInputCommand.UP, TapUpVARIANT2GS);
    }
    
  }

  // === PRIVATE METHODS ===========================================================================

  private void DownHS(Vector3 v3Pos, int iID) { 
    // The counter wraps to zero before writing, so the buffer keeps the latest times; with length
    // 10, calls fill indexes 0 to 9 and the eleventh call writes index 0 again.
    if(m_iCount_DownHS >= m_afCallTime_DownHS.Length) m_iCount_DownHS = 0;
    m_afCallTime_DownHS[m_iCount_DownHS] = Time.realtimeSinceStartup;
    m_iCount_DownHS++;
  }

  private void TapUpVARIANT1HS(Vector3 v3Pos, int iID) {
    if(m_iCount_TapUpVARIANT1HS >= m_afCallTime_TapUpVARIANT1HS.Length) m_iCount_TapUpVARIANT1HS = 0;
    m_afCallTime_TapUpVARIANT1HS[m_iCount_TapUpVARIANT1HS] = Time.realtimeSinceStartup;
    m_iCount_TapUpVARIANT1HS++;
  }

  private void TapUpVARIANT2HS(Vector3 v3Pos, int iID) {
    if(m_iCount_TapUpVARIANT2HS >= m_afCallTime_TapUpVARIANT2HS.Length) m_iCount_TapUpVARIANT2HS = 0;
    m_afCallTime_TapUpVARIANT2HS[m_iCount_TapUpVARIANT2HS] = Time.realtimeSinceStartup;
    m_iCount_TapUpVARIANT2HS++;

    // Counters equal m_iRegisterCount right after the call that filled the last index, so with 10
    // this holds after the tenth, twentieth and later such calls; either state having all three
    // counters full is enough.
    if((m_iCount_DownHS == m_iRegisterCount && m_iCount_TapUpVARIANT1HS == m_iRegisterCount && m_iCount_TapUpVARIANT2HS == m_iRegisterCount)
      || (m_iCount_DownGS == m_iRegisterCount && m_iCount_TapUpVARIANT1GS == m_iRegisterCount && m_iCount_TapUpVARIANT2GS == m_iRegisterCount)) {
      PrintTimes();
    }
  }

  private void DownGS(Vector3 v3Pos, int iID) {
    if(m_iCount_DownGS >= m_afCallTime_DownGS.Length) m_iCount_DownGS = 0;
    m_afCallTime_DownGS[m_iCount_DownGS] = Time.realtimeSinceStartup;
    m_iCount_DownGS++;
  }

  private void TapUpVARIANT1GS(Vector3 v3Pos, int iID) {
    if(m_iCount_TapUpVARIANT1GS >= m_afCallTime_TapUpVARIANT1GS.Length) m_iCount_TapUpVARIANT1GS = 0;
    m_afCallTime_TapUpVARIANT1GS[m_iCount_TapUpVARIANT1GS] = Time.realtimeSinceStartup;
    m_iCount_TapUpVARIANT1GS++;
  }

  private void TapUpVARIANT2GS(Vector3 v3Pos, int iID) {
    if(m_iCount_TapUpVARIANT2GS >= m_afCallTime_TapUpVARIANT2GS.Length) m_iCount_TapUpVARIANT2GS = 0;
    m_afCallTime_TapUpVARIANT2GS[m_iCount_TapUpVARIANT2GS] = Time.realtimeSinceStartup;
    m_iCount_TapUpVARIANT2GS++;

    // Same check as in TapUpVARIANT2HS, so either state's second tap-up handler can trigger it.
    if((m_iCount_DownHS == m_iRegisterCount && m_iCount_TapUpVARIANT1HS == m_iRegisterCount && m_iCount_TapUpVARIANT2HS == m_iRegisterCount)
      || (m_iCount_DownGS == m_iRegisterCount && m_iCount_TapUpVARIANT1GS == m_iRegisterCount && m_iCount_TapUpVARIANT2GS == m_iRegisterCount)) {
      PrintTimes();
    }
  }

  private void PrintTimes() {
    
  }
  
}
