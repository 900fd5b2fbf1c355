using UnityEngine;

/// <summary>
/// Follow camera. It rebuilds m_vTarget from the tramp position, the scene CameraProperties and the
/// limits, then eases toward it. Updates are skipped while the tramp is still and the camera sits
/// on its target (Vector3 == compares approximately).
/// </summary>
public class CameraBehaviour_Tramp : CameraBehaviour
{
    #region Attributes

    /// <summary>
    /// Reference to the tramp transform
    /// </summary>
    [SerializeField]
    protected Transform m_trTramp;

    /// <summary>
    /// Default offset from the tramp
    /// </summary>
    [SerializeField]
    protected Vector3 m_vDefaultOffset;

    /// <summary>
    /// Reference to the FSM of the tramp
    /// </summary>
    [SerializeField]
    protected PRIRALIX.FSMTrampController m_oTrampController;

    /// <summary>
    /// Time the camera need to reach the tramp
    /// </summary>
    [SerializeField]
    protected float m_fTimeToReach = 1.0f;

    /// <summary>
    /// Last position of the tramp
    /// </summary>
    protected Vector3 m_vLastTrampPosition = Vector3.zero;

    /// <summary>
    /// Curret scene camera speed
    /// </summary>
    protected Vector3 m_v3Speed = Vector3.zero;
    #endregion

    #region Public Methods

    /// <summary>
    /// Enables this game behaviour
    /// </summary>
    public override void ActivateBehaviour()
    {
        // Recomputes the target but does not move the camera; LateUpdate or ForceToTarget does
        // that.
        enabled = true;
        CheckProperties();
        CheckLimits();
    }

    /// <summary>
    /// Forces the camera to be in the place that the camera want.
    /// </summary>
    /// <param name="vTarget">We can force the target, if not the current target is used</param>
    public virtual void ForceToTarget(Vector3 vTarget = new Vector3())
    {
        // Vector3.zero, the default, means "keep the current target", so a forced target at
        // exactly the world origin is never recomputed.
        if (vTarget != Vector3.zero)
        {
            CheckProperties(vTarget);
            CheckLimits();
        }

        // Snaps without easing; the SmoothDamp speed in m_v3Speed is left as it was.
        transform.position = m_vTarget;
    }    
    #endregion

    #region Methods

    /// <summary>
    /// Update the camera
    /// </summary>
    protected override void LateUpdate()
    {
        //if there is a transition, this class do nothing
        if (IsInTransition)
        {
            // Transitions take over fully; following resumes only once the base clears the flag.
            base.LateUpdate();
            return;
        }

        //lets check the tramp position
        if(m_vLastTrampPosition == m_trTramp.position && transform.position == m_vTarget )
        {
            //if the tramp and camera did not move, do NOTHING
            return;
        }

        //if not, some updating must be done.

        //lets check the properties
        CheckProperties();

        //after this, we want to check limits, some body do not what some object to be seen
        CheckLimits();

        //partly in transition ( not 0 distance to do ), apply some kind of follow
        if(transform.position != m_vTarget)
        {
            // Reached only after the target is rebuilt from properties and then clamped by limits.
            // Swapping that order would let an offset push the target past a limit.
            FollowTramp();
        }

        //finally, store the position of the tramp for not updating without some change
        m_vLastTrampPosition = m_trTramp.position;
    }

    /// <summary>
    /// Checks the limits variable, and constraints the camera if it's needed
    /// </summary>
    protected void CheckLimits()
    {
        //we check the properties array
        if (m_oCameraManager.Properties.Count > 0)
        {
            //we will need the current position 
            Vector3 v3CurrentCameraPosition = transform.position;

            //but first, we move the camera to the target to check depending on the future position
            transform.position = m_vTarget;

            //lets check all the possible constrains
            foreach (CameraProperties oProp in m_oCameraManager.Properties)
            {
                // Properties apply in list order. Each clamp moves the camera so the next test
                // sees the corrected view, so a later limit can undo an earlier one. The real
                // position is restored afterwards, so only m_vTarget changes.
                if (oProp.HasLimits)
                {
                    if (oProp.IsUpLimit)
                    {
                        // Tests run against Camera.main, so moving this transform only affects
                        // them when it carries the main camera.
                        Vector3 v3ScreenPos = Camera.main.WorldToViewportPoint(oProp.UpLimit);
                        // An up limit below the top edge means the view reaches above it. The
                        // target drops by the world gap between the limit and the top edge,
                        // measured at the limit's own depth.
                        if ( v3ScreenPos.y < 1.0f )
                        {
                            Vector3 v3LimitPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1.0f, v3ScreenPos.z));

                            float fDistance = Mathf.Abs(oProp.UpLimit.y - v3LimitPos.y);
                            m_vTarget.y -= fDistance;

                            transform.position = m_vTarget;
                        }
                    }

                    if (oProp.IsDownLimit)
                    {
                        Vector3 v3ScreenPos = Camera.main.WorldToViewportPoint(oProp.DownLimit);
                        // Mirror of the up case: the bottom edge is raised to meet the down limit.
                        if (v3ScreenPos.y > 0.0f)
                        {
                            Vector3 v3LimitPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.0f, v3ScreenPos.z));

                            float fDistance = Mathf.Abs(oProp.DownLimit.y - v3LimitPos.y);
                            m_vTarget.y += fDistance;
                            
                            transform.position = m_vTarget;
                        }
                    }

                    if (oProp.IsLeftLimit)
                    {
                        Vector3 v3ScreenPos = Camera.main.WorldToViewportPoint(oProp.LeftLimit);
                        // Same rule on x: a left limit inside the left edge shifts the target
                        // right until the edge meets it; the right limit does the reverse.
                        if (v3ScreenPos.x > 0.0f)
                        {
                            Vector3 v3LimitPos = Camera.main.ViewportToWorldPoint(new Vector3(0.0f, 0.5f, v3ScreenPos.z));

                            float fDistance = Mathf.Abs(oProp.LeftLimit.x - v3LimitPos.x);
                            m_vTarget.x += fDistance;

                            transform.position = m_vTarget;
                        }
                    }

                    if (oProp.IsRigthLimit)
                    {
                        Vector3 v3ScreenPos = Camera.main.WorldToViewportPoint(oProp.RightLimit);
                        if (v3ScreenPos.x < 1.0f)
                        {
                            Vector3 v3LimitPos = Camera.main.ViewportToWorldPoint(new Vector3(1.0f, 0.5f, v3ScreenPos.z));

                            float fDistance = Mathf.Abs(oProp.RightLimit.x - v3LimitPos.x);
                            m_vTarget.x -= fDistance;

                            transform.position = m_vTarget;
                        }
                    }
                }
            }

            //finally, restore the real position of the camera
            transform.position = v3CurrentCameraPosition;
        }
    }

    /// <summary>
    /// To be overridden, this properties should take target position as attribute
    /// </summary>
    protected virtual void CheckProperties(Vector3 vTarget)
    {
    }

    /// <summary>
    /// This method checks the camera properties and update the camera target position
    /// </summary>
    protected virtual void CheckProperties()
    {
        // Uses the live tramp position. The base overload is empty, so without an override
        // m_vTarget never changes.
        CheckProperties(m_trTramp.position);
    }


    /// <summary>
    /// Computes the movement of the camera, soft way
    /// </summary>
    protected virtual void FollowTramp()
    {
        // m_v3Speed carries velocity between frames; m_fTimeToReach is roughly the time to close
        // the gap, not an exact duration.
        transform.position = Vector3.SmoothDamp(transform.position, m_vTarget, ref m_v3Speed, m_fTimeToReach);
    }
    #endregion
}
