/*
 * Base for input controllers that turn device state into per-slot PointExtraData and feed each
 * slot through the serialized input types. Setup takes two calls. SetInputDispatcherAndSettings
 * hands the dispatcher and settings to every input type, and SetPlatformPointerInputModule
 * allocates one data slot per pointer. Each frame a subclass fills the slots in UpdateExtraData
 * and then runs ProcessInputTypes on chosen slots from Process, so UpdateExtraData has to come
 * first. Awake only logs duplicate input types; it does not remove them.
 */
using System.Collections.Generic;

namespace LantaRa.InputSystem {

  using UnityEngine;

  public abstract class BaseInputController : MonoBehaviour {

    // === PRIVATE CONSTANTS =========================================================================
    
    private const string m_ksInputTypeEqualsError = "BaseInputController - There are more than one InputType ";

    // === SERIALIZE FIELDS ==========================================================================

    [SerializeField]
    private BaseInputType[] m_aoInputTypes;

    // === PRIVATE ATTRIBUTES ========================================================================

    private PlatformPointerInputModule m_oPlatformPointerInputModule;

    /// <summary>
    /// One entry per slot, indexed by the id passed to GetPointExtraData and ProcessInputTypes;
    /// subclasses may replace this array with a layout of their own.
    /// </summary>
    protected PointExtraData[] m_aoPointExtraData;

    // === ABSTRACT PUBLIC METHODS ===================================================================

    public abstract void UpdateExtraData();

    public abstract void Process();

    // === ABSTRACT PUBLIC PROPERTIES ================================================================

    public abstract eInputController InputController { get; }

    // === PROTECTED METHODS =========================================================================

    protected virtual void Awake() {
      CheckInputTypes();
    }

    private void CheckInputTypes() {
      List<eInputType> alInputTypeAlreadyUsed = new List<eInputType>();
      for(int i = 0; i < m_aoInputTypes.Length; i++) {
        // The first input type of each kind is recorded; any later one of the same kind is logged
        // as an error but stays in the array and is still processed.
        if(!alInputTypeAlreadyUsed.Contains(m_aoInputTypes[i].InputType)) {
          alInputTypeAlreadyUsed.Add(m_aoInputTypes[i].InputType);
        }
        else {
          Debug.LogError(m_ksInputTypeEqualsError + m_aoInputTypes[i].InputType);
        }
      }
    }

    /// <summary>
    /// The commands argument is unused here; only subclasses read it.
    /// </summary>
    public virtual void SetInputDispatcherAndSettings(InputDispatcher oInputDispatcher, Settings oSettings, Commands oCommands) {
      for(int i = 0; i < m_aoInputTypes.Length; i++) {
        m_aoInputTypes[i].SetInputDispatcherAndSettings(oInputDispatcher, oSettings);
      }
    }

    public virtual void SetPlatformPointerInputModule(PlatformPointerInputModule oPlatformPointerInputModule) {
      m_oPlatformPointerInputModule = oPlatformPointerInputModule;

      // With zero pointers the array is left as it was, which is null if nothing assigned it
      // before.
      if(m_oPlatformPointerInputModule.PointerCount > 0) {
        m_aoPointExtraData = new PointExtraData[m_oPlatformPointerInputModule.PointerCount];
        for(int i = 0; i < m_aoPointExtraData.Length; i++) {
          m_aoPointExtraData[i] = new PointExtraData();
        }
        
      }
      
    }

    public virtual bool IsActive() { return true; }

    public virtual void DeactivateModule() { }

    public virtual void ActivateModule() { }

    public virtual void UpdateModule() { }

    public virtual bool IsModuleSupported() { return true; }

    public virtual bool ShouldActivateModule() {
      // Active only while the component is enabled and its GameObject is active in the hierarchy.
      return enabled && gameObject.activeInHierarchy;
    }

    public bool GetPointExtraData(int iID, out PointExtraData oPointExtraData) {
      // Returns true only for an in-range slot whose IsEnd flag is false; an out-of-range id logs
      // an error and yields null.
      if(iID < m_aoPointExtraData.Length) {
        oPointExtraData = m_aoPointExtraData[iID];
        return !oPointExtraData.IsEnd;
      }
      else {
        Debug.LogError("BaseInputController - id " + iID + " requested is out of index");
        oPointExtraData = null;
        return false;
      }
    }

    protected void ProcessInputTypes(int iID) {
      // Every input type sees the same slot in serialized order, so id 2 runs all input types on
      // m_aoPointExtraData[2].
      for(int i = 0; i < InputTypes.Length; i++) {
        InputTypes[i].ProcessInputType(m_aoPointExtraData[iID]);
      }
    }

    // === PROTECTED PROPTERTIES =====================================================================

    protected BaseInputType[] InputTypes { get { return m_aoInputTypes; } }

    protected PlatformPointerInputModule PlatformPointerInputModule { get { return m_oPlatformPointerInputModule; } set { m_oPlatformPointerInputModule = value; } }

  }
}
