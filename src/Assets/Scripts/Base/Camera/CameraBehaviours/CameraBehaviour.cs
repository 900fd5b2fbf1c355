using UnityEngine;

/// <summary>
/// Base for camera modes: moves this object from its current position to m_vTarget over a set time,
/// raising events at the start and the end.
/// </summary>
public abstract class CameraBehaviour : MonoBehaviour
{
    /// <summary>
    /// Reference to the camera manager parent
    /// </summary>
    [SerializeField]
    protected Camera_Manager m_oCameraManager;

    /// <summary>
    /// Flag to know if we are on transition
    /// </summary>
    protected bool m_bTransition;
    [SerializeField]
    protected iTween.EaseType m_eTransitionType = iTween.EaseType.easeInOutQuad;

    /// <summary>
    /// Elapsed time since the start of the transition
    /// </summary>
    private float m_fTimeElapsed;

    /// <summary>
    /// Time to make the transition
    /// </summary>
    private float m_fCurrentTransitionTime;

    /// <summary>
    /// Position at the start of the transition
    /// </summary>
    private Vector3 m_vStartPosition;

    /// <summary>
    /// Default transition time
    /// </summary>
    [SerializeField]
    protected float m_fTransitionTime = 1.0f;

    /// <summary>
    /// Target position
    /// </summary>
    protected Vector3 m_vTarget = Vector3.zero;

    public delegate void CameraBehaviourEvent();

    /// <summary>
    /// Called to switch this mode on; each subclass decides what else it prepares.
    /// </summary>
    public abstract void ActivateBehaviour();

    /// <summary>
    /// Delegates to listen transition start and end
    /// </summary>
    public event CameraBehaviourEvent OnCameraTransitionStart,
                                      OnCameraTransitionEnd;

    /// <summary>
    /// Get the Transition flag status 
    /// </summary>
    public bool IsInTransition
    {
        get { return m_bTransition; }
    }


    /// <summary>
    /// Update the camera
    /// </summary>
    protected virtual void LateUpdate()
    {
        //if we are in transition
        if(m_bTransition)
        {
            // Uses the smoothed frame time, so one long frame advances the transition less than
            // Time.deltaTime would.
            m_fTimeElapsed += Time.smoothDeltaTime;
            // Progress is clamped to 0..1. For example, 0.5 s into a 2 s transition gives 0.25,
            // which the smoothstep below turns into 0.15625.
            float fDelta = Mathf.Clamp01(m_fTimeElapsed / m_fCurrentTransitionTime);

            //Smoothstep easing
            fDelta = fDelta * fDelta * (3.0f - 2.0f * fDelta);

            //Position interpolation betweeen start and target positions
            gameObject.transform.position = Vector3.Lerp(m_vStartPosition, m_vTarget, fDelta);
            // The test is strictly greater, so the end fires on the first frame past the duration.
            // The position is already on the target then, because progress clamps to 1.
            if (m_fTimeElapsed > m_fCurrentTransitionTime)
            {
                OnTransitionComplete();
            }
        }
    }

    /// <summary>
    /// Play a transition with default parameters
    /// </summary>
    public virtual void PlayTransition()
    {
        PlayTransition(m_vTarget, m_fTransitionTime, m_eTransitionType);
    }

    /// <summary>
    /// Play a transition with the default ease and ease time
    /// </summary>
    public virtual void PlayTransition(float fTime)
    {
        PlayTransition(m_vTarget, fTime, m_eTransitionType);
    }

    /// <summary>
    /// Play a transition with the default ease
    /// </summary>
    public virtual void PlayTransition(float fTime, iTween.EaseType eEaseType)
    {
        PlayTransition(m_vTarget, fTime, eEaseType);
    }

    /// <summary>
    /// Plays a transition with the given parameters
    /// </summary>
    public virtual void PlayTransition(Vector3 vTarget, float fTime, iTween.EaseType eEaseType)
    {
        // A call while a transition runs is ignored; the running target and duration stay.
        if (!m_bTransition)
        {
            m_vTarget = vTarget;
            m_fTimeElapsed = 0.0f;
            m_fCurrentTransitionTime = fTime;

            //we store the current position as start position
            m_vStartPosition = this.gameObject.transform.position;
            m_bTransition = true;

            //Event to report others that transition has started
            if(OnCameraTransitionStart != null)
            {
                OnCameraTransitionStart();
            }
        }
    }

    /// <summary>
    /// Force to finish the transition
    /// </summary>
    protected void StopTransition()
    {
        // Ends where the camera is now, without snapping to the target, and still raises the end
        // event.
        if (m_bTransition)
        {
            OnTransitionComplete();
        }
    }

    /// <summary>
    /// Get and set for the target object position
    /// </summary>
    public Vector3 Target
    {
        get
        {
            return m_vTarget;
        }
        set
        {
            m_vTarget = value;
        }
    }

    /// <summary>
    /// Callback when the transition has ended
    /// </summary>
    protected virtual void OnTransitionComplete()
    {
        // While inactive or disabled, nothing changes here: the flag stays set and no end event
        // fires.
        if (!isActiveAndEnabled)
        {
            return;
        }
        //Flag of the transition off
        m_bTransition = false;
        
        //Event to report others that transition has ended
        if (OnCameraTransitionEnd != null)
        {
            OnCameraTransitionEnd();
        }
    }
}
