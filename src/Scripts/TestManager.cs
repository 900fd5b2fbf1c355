/*
 * Switches the InputManager between HUMANSTATE and GODSTATE every six seconds, forever, from a
 * coroutine started in Awake; each switch is logged before it is applied.
 */
using System.Collections;
using UnityEngine;
using LantaRa.InputSystem;

public class TestManager : MonoBehaviour {

  // ==== PRIVATE ATTRIBUTES =======================================================================

  private InputManager m_oInputManager;

  // === UNITY METHODS =============================================================================

  private void Awake() {
    m_oInputManager = FindObjectOfType<InputManager>();
    StartCoroutine(ChangeState());
  }

  // === PRIVATE METHODS ===========================================================================

  private IEnumerator ChangeState() {
    while(true) {
      Debug.Log("TestManager - HUMANSTATE");
      m_oInputManager.SetInputState(eInputState.HUMANSTATE);
      // WaitForSeconds uses scaled time, so the switching pauses while Time.timeScale is zero.
      yield return new WaitForSeconds(6);

      Debug.Log("TestManager - GODSTATE");
      m_oInputManager.SetInputState(eInputState.GODSTATE);
      yield return new WaitForSeconds(6);
    }
    
  }
}
