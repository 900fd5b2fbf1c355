/*
 * Tracks the climbing state of a movement component and raises events when climbing starts and
 * ends. Subclasses override Climb and the start and stop methods for the actual behavior.
 * StopClimbing and ClimbAnimFinished act only while climbing, whereas ResetClimbing clears the
 * flag without raising any event.
 */
using UnityEngine;
/// <summary>
/// Class to define the basic attributes and methods of a Climb component of the player.
/// </summary>
public class BaseClimb : BaseMovementComponent
{
    #region GENERAL
    private bool m_bClimbing;
    [SerializeField]
    protected bool m_bDebug;
    //--------------------------------------------------------------------------
    #endregion
    #region PROPERTIES
    public bool IsClimbing
    {
        get
        {
            return m_bClimbing;
        }
    }
    #endregion
    #region EVENTS
    public delegate void ClimbEvent();
    public event ClimbEvent OnStartClimbing;
    public event ClimbEvent OnFinishClimbing;
    #endregion
    #region UNITY_METHODS
    //--------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // Climbing relies on the Move, Grab and Collision components; each missing one is only
        // logged here.
        if (Movement.Move == null)
        {
            Debug.LogError(gameObject.name + " - You can't use Climb without Move!");
        }
        if (Movement.Grab == null)
        {
            Debug.LogError(gameObject.name + " - You can't use Climb without Grab!");
        }
        if (Movement.Collision == null)
        {
            Debug.LogError(gameObject.name + " - You can't use Climb without Collision!");
        }
    }
    #endregion
    #region PRIVATE_METHODS
    #endregion
    #region PUBLIC_METHODS
    //--------------------------------------------------------------------------
    public virtual void StartClimbing()
    {
        m_bClimbing = true;
        if (OnStartClimbing != null)
        {
            OnStartClimbing();
        }
    }
    //--------------------------------------------------------------------------
    public virtual void ResetClimbing()
    {
        m_bClimbing = false;
    }
    //--------------------------------------------------------------------------
    public virtual void StopClimbing(bool bLaunchEvent)
    {
        // The guard makes a repeated stop raise OnFinishClimbing at most once per climb.
        if (m_bClimbing)
        {
            m_bClimbing = false;
            CallFinishEvent(bLaunchEvent);
        }
    }
    //--------------------------------------------------------------------------
    protected void CallFinishEvent(bool bLaunchEvent)
    {
        // Also callable by subclasses; with bLaunchEvent false, the stop is silent.
        if (bLaunchEvent && OnFinishClimbing != null)
        {
            OnFinishClimbing();
        }
    }
    //--------------------------------------------------------------------------
    public virtual void ClimbAnimFinished()
    {
        // Ending the climb animation raises the finish event, but only if climbing was on.
        StopClimbing(true);
    }
    //--------------------------------------------------------------------------
    public virtual void Climb()
    {
        //To be Overriden.
    }
    #endregion
    #region MEMBER_CLASSES
    #endregion
}
