/*
 * Switches the camera between four behaviour components selected by the CameraBehaviours enum, and
 * passes the end of their transitions on to a callback supplied by the caller. ActivateBehaviour
 * disables every behaviour, which also drops the pending callback, and then activates the
 * requested one; it does nothing if that one is already current. The switches come from public
 * calls, god mode changes and trigger volumes reporting CameraProperties. Awake, restart and
 * respawn all run OnStart.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Camera_Manager : BaseComponent
{
    [SerializeField]
    private TriggeredByCameraProperties m_oTriggeredByCameraProperties;

    [SerializeField]
    private CameraBehaviour_Human m_oHuman;

    [SerializeField]
    private CameraBehaviour_God m_oGod;

    [SerializeField]
    private CameraBehaviour_Cinematic m_oCinematic;

    [SerializeField]
    private CameraBehaviour_Skate m_oSkate;

    /// <summary>
    /// This is set by the public camera methods and cleared by DisableAll, so it lasts only until
    /// the next real behaviour switch.
    /// </summary>
    private System.Action m_kTransitionCallback = null;

    /// <summary>
    /// Starts as NONE, for which GetBehaviour returns null; Awake calls OnStart so Human is
    /// selected first.
    /// </summary>
    private CameraBehaviours m_eCurrentBehaviour = CameraBehaviours.NONE;

    /// <summary>
    /// Holds the entered CameraProperties with no duplicates; the Properties getter returns this
    /// same list, not a copy.
    /// </summary>
    private List<CameraProperties> m_lProperties = new List<CameraProperties>();   

    public List<CameraProperties> Properties
    {
        get { return m_lProperties; }
    }

    protected override void Awake()
    {
        base.Awake();

        OnStart();
    }

    #region Public Methods

    public void ActivateTrampCamera(CameraCustomTargetAction kData = null, System.Action kTransitionCallBack = null)
    {
        if (MaskManager.IsInGodState)
        {
            ActivateBehaviour(CameraBehaviours.God);
        }
        else
        {
            ActivateBehaviour(CameraBehaviours.Human);
        }

        if (kData == null)
        {
            // With no kData the behaviour's default transition plays; otherwise kData supplies the
            // time and ease.
            GetCurrentBehaviour().PlayTransition();
        }
        else
        {
            GetCurrentBehaviour().PlayTransition(kData.TransitionTime, kData.Ease);
        }
        

        // Assigned after ActivateBehaviour because a real switch runs DisableAll, which would null
        // a callback set earlier. If no switch happens, this simply replaces the old callback.
        m_kTransitionCallback = kTransitionCallBack;
    }




    //Este metodo es para bloquear la camara mientras se ejecuta la escena de "Cinimatica"
    public void ActivateCinematicCamera(CameraCustomTargetAction kData, System.Action kTransitionCallBack = null)
    {   
        //Desactiva el comportamiento por defecto        
        ActivateBehaviour(CameraBehaviours.Cinematic);
        m_oCinematic.PlayTransition(kData);

        m_kTransitionCallback = kTransitionCallBack;
    }



    public void ForceCameraPosition(Vector3 vPosition)
    {
        GetCurrentBehaviour().Target = vPosition;
        this.transform.position = vPosition;
    }

    #endregion

    #region Private Methods

    private void ActivateBehaviour(CameraBehaviours eBeha)
    {
        // Asking again for the current behaviour does not reset it, and the pending callback is
        // kept.
        if (m_eCurrentBehaviour == eBeha)
            return;

        //Desactvia camaras
        DisableAll();

        //Activa Camara
        CameraBehaviour kBeha = GetBehaviour(eBeha);
        kBeha.ActivateBehaviour();

        m_eCurrentBehaviour = eBeha;        
    }

    #endregion


    protected override void OnEnable()
    {
        MaskManager.OnGodModeStarted += OnGodModeEnter;
        MaskManager.OnGodModeFinished += OnGodModeExit;
        GameManager.OnGameRestarted += OnStart;
        GameManager.OnPause += OnPause;
        GameManager.OnUnPause += OnResume;

        RespawnManager.OnRespawn += OnStart;

        m_oTriggeredByCameraProperties.OnTriggerCameraPropertiesEnter += OnCameraPropertiesEnter;
        m_oTriggeredByCameraProperties.OnTriggerCameraPropertiesExit += OnCameraPropertiesExit;

        m_oHuman.OnCameraTransitionEnd += OnCameraTransitionEnd;
        m_oGod.OnCameraTransitionEnd += OnCameraTransitionEnd;
        m_oCinematic.OnCameraTransitionEnd += OnCameraTransitionEnd;
    }

    protected override void OnDisable()
    {
        MaskManager.OnGodModeStarted -= OnGodModeEnter;
        MaskManager.OnGodModeFinished -= OnGodModeExit;
        GameManager.OnGameRestarted -= OnStart;
        GameManager.OnPause -= OnPause;
        GameManager.OnUnPause -= OnResume;

        RespawnManager.OnRespawn -= OnStart;

        m_oTriggeredByCameraProperties.OnTriggerCameraPropertiesEnter -= OnCameraPropertiesEnter;
        m_oTriggeredByCameraProperties.OnTriggerCameraPropertiesExit -= OnCameraPropertiesExit;

        m_oHuman.OnCameraTransitionEnd -= OnCameraTransitionEnd;
        m_oGod.OnCameraTransitionEnd -= OnCameraTransitionEnd;
        m_oCinematic.OnCameraTransitionEnd -= OnCameraTransitionEnd;
    }

    #region Callbacks

    /// <summary>
    /// Only a Human camera swaps to God; Cinematic or Skate stay in place when god mode starts.
    /// </summary>
    private void OnGodModeEnter()
    {
        if (m_eCurrentBehaviour == CameraBehaviours.Human)
            ActivateBehaviour(CameraBehaviours.God);
    }

    private void OnGodModeExit()
    {
        if (m_eCurrentBehaviour == CameraBehaviours.God)
            ActivateBehaviour(CameraBehaviours.Human);
    }

    private void OnStart()
    {
        m_lProperties.Clear();

        ActivateBehaviour(CameraBehaviours.Human);

        // If no spawn point has fired yet, the camera is placed at the world origin.
        if (RespawnManager.LastSpawnPointFired != null)
            m_oHuman.ForceToTarget(RespawnManager.LastSpawnPointFired.gameObject.transform.position);
        else
            m_oHuman.ForceToTarget(Vector3.zero);
    }

    private void OnPause()
    {

    }

    private void OnResume()
    {

    }

    /// <summary>
    /// A repeated enter of the same properties is ignored; properties with NONE are still recorded
    /// but do not change the camera.
    /// </summary>
    private void OnCameraPropertiesEnter(CameraProperties cProps)
    {
        if (!m_lProperties.Contains(cProps))
        {
            if (cProps.CameraBehaviour != CameraBehaviours.NONE)
                ActivateBehaviour(cProps.CameraBehaviour);

            m_lProperties.Add(cProps);
        }
    }

    private void OnCameraPropertiesExit(CameraProperties cProps)
    {
        // Exits for properties not in the list are ignored, including those forgotten by OnStart.
        if (m_lProperties.Contains(cProps))
        {
            // Leaving restores God or Human from the mask state, not the behaviour of another
            // volume still entered. For example, entering a Skate volume, then a Cinematic one,
            // then leaving the Cinematic one gives Human or God.
            if (cProps.CameraBehaviour != CameraBehaviours.NONE)
            {
                if (MaskManager.IsInGodState)
                    ActivateBehaviour(CameraBehaviours.God);
                else
                    ActivateBehaviour(CameraBehaviours.Human);
            }                
            
            m_lProperties.Remove(cProps);
        }
    }

    /// <summary>
    /// Only Human, God and Cinematic are subscribed in OnEnable. The callback is not cleared after
    /// it runs, so a later transition end invokes it again.
    /// </summary>
    private void OnCameraTransitionEnd()
    {
        if (m_kTransitionCallback != null)
        {
            m_kTransitionCallback.Invoke();
        }

    }

    #endregion

    #region Helpers

    private CameraBehaviour GetCurrentBehaviour()
    {
        return GetBehaviour(m_eCurrentBehaviour);
    }

    private CameraBehaviour GetBehaviour(CameraBehaviours eBeha)
    {
        switch (eBeha)
        {
            case CameraBehaviours.Human:
                return m_oHuman;               
            case CameraBehaviours.God:
                return m_oGod;               
            case CameraBehaviours.Cinematic:
                return m_oCinematic;
            case CameraBehaviours.Skate:
                return m_oSkate;
            default:
                // Any value without a case, including NONE, logs a warning and falls through to
                // return null.
                Debug.LogWarning("Camera_Manager - ActivateBehaviour: " +
                    eBeha.ToString() + " not found.");
                break;
        }

        return null;
    }

    private void DisableAll()
    {
        m_oHuman.enabled = false;
        m_oGod.enabled = false;        
        m_oCinematic.enabled = false;
        m_oSkate.enabled = false;

        // A switch discards any callback meant for the previous behaviour's transition.
        m_kTransitionCallback = null;
    }

    #endregion
}
