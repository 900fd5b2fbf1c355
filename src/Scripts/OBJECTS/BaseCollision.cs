/*
 * Corrects the player's position against obstacles with fans of raycasts. Upward rays span the top
 * of the collider while rising, and rays in the facing direction span its height while moving
 * sideways. Collide takes a delta time, throttles checks and calls ComputeCollision, which skips
 * while climbing or grabbed. A hit moves Movement.CurrentPosition back by the overlap and raises
 * OnCollisionUp or OnCollisionForward. The half extents captured in Awake set the expected gaps.
 */
using UnityEngine;
/// <summary>
/// Class to define the basic attributes and methods of a Collision component of the player.
/// </summary>
public class BaseCollision : BaseMovementComponent
{
    private const float                 m_kfPlusDistanceFromObstacle  = 0.001f; // to avoid too much inside getting at high speed.
    /// <summary>
    /// Minimum accumulated time, about 1/600 s, between two collision passes.
    /// </summary>
    private const float                 m_kfMinDeltaTime              = 0.0016666f;
    #region GENERAL
    [SerializeField]
    protected LayerMask                 m_lmCollisionLayerMask;
    /// <summary>
    /// Rays per fan. 0 or less disables all checks, and ray spacing divides the span by this minus
    /// one.
    /// </summary>
    [SerializeField]
    protected int                       m_iCollisionIterations;
    /// <summary>
    /// Height above the position where the forward fan starts, leaving the lowest part of the
    /// collider unchecked.
    /// </summary>
    [SerializeField]
    protected float                     m_fSlopeOffset;
    [SerializeField]
    protected bool                      m_bDebug;
    private RaycastHit                  m_oHit;
    private GameObject                  m_oCollisionCenter;
    private float                       m_fDistanceFromObstacle;
    private float                       m_fDistanceFromGround;
    private float                       m_fElapsedDT;
    //--------------------------------------------------------------------------
    #endregion
    #region PROPERTIES
    public LayerMask CollisionLayer
    {
        get
        {
            return m_lmCollisionLayerMask;
        }
    }
    public float DistanceFromObstacle
    {
        get
        {
            return m_fDistanceFromObstacle;
        }
    }
    public float DistanceFromGround
    {
        get
        {
            return m_fDistanceFromGround;
        }
    }
    public GameObject CollisionCenter
    {
        get
        {
            return m_oCollisionCenter;
        }
    }
    #endregion
    #region EVENTS
    public delegate void CollisionEvent();
    public event CollisionEvent OnCollisionForward;
    public event CollisionEvent OnCollisionUp;
    #endregion
    #region UNITY_METHODS
    //--------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        if (Movement.Collider == null)
        {
            Debug.LogError(gameObject.name + " - There's no collider linked!");
        }
        // Half height and half width from the collider bounds at Awake. They are not updated later
        // and serve as the expected gaps to a ceiling and a wall.
        m_fDistanceFromGround = Movement.Collider.bounds.extents.y;
        m_fDistanceFromObstacle = Movement.Collider.bounds.extents.x;
        m_oCollisionCenter = new GameObject("CollisionCenter");
        m_oCollisionCenter.transform.parent = Movement.Collider.gameObject.transform;
        m_oCollisionCenter.transform.position = Movement.Collider.bounds.center;
    }
    #endregion
    #region PRIVATE_METHODS
    //--------------------------------------------------------------------------
    protected virtual void ComputeCollision()
    {
        if (m_iCollisionIterations > 0)
        {
            if (Movement.Climbing == null || !Movement.Climbing.IsClimbing)
            {
                if (Movement.Grab == null || !Movement.Grab.IsGrabbed)
                {
                    // A null Floating counts as neither floating nor in water, so the upward check
                    // still runs.
                    if (Movement.Speed.x != 0) //It was != Vector2.zero but not the case for a 2D sidescroll.
                    {
                        CheckCollisionForward();
                    }
                    if (Movement.Speed.y > 0)
                    {
                        if (Movement.Floating == null || (!Movement.Floating.IsFloating && !Movement.Floating.IsInWater))
                        {
                            CheckCollisionUp();
                        }
                    }
                }
            }
        }
    }
    //--------------------------------------------------------------------------
    private void CheckCollisionUp()
    {
        float fLength = Movement.Collider.bounds.extents.y;
        float fDist = Movement.Collider.bounds.extents.x * 2f;
        float fStep = fDist / (m_iCollisionIterations - 1);
        Vector3 v3Origins = Movement.CurrentPosition;
        // This reduces to bounds center x minus half width, the left edge. With a half width of
        // 0.5 and 3 iterations, the step is 0.5: rays at left edge, center and right edge.
        v3Origins.x -= Movement.Collider.bounds.extents.x + (Movement.CurrentPosition.x - Movement.Collider.bounds.center.x);
        v3Origins.y = Movement.Collider.bounds.center.y;

        for (int i = 0; i < m_iCollisionIterations; i++)
        {
            if (m_bDebug)
            {
                Debug.DrawRay(v3Origins, Vector3.up * fLength, Color.cyan, 0, false);
            }
            // The first hit pushes the position down by half height minus hit distance: with 1 and
            // 0.3, it moves down 0.7. Vertical speed is zeroed and the loop stops.
            if (Physics.Raycast(v3Origins, Vector3.up, out m_oHit, fLength, m_lmCollisionLayerMask.value))
            {
                Vector3 v3AuxPoint = Movement.CurrentPosition;
                v3AuxPoint.y -= m_fDistanceFromGround - m_oHit.distance;
                Movement.CurrentPosition = v3AuxPoint;
                Vector3 v3AuxSpeed = Movement.Speed;
                v3AuxSpeed.y = 0;
                Movement.Speed = v3AuxSpeed;
                if (OnCollisionUp != null)
                {
                    OnCollisionUp();
                }
                break;
            }
            v3Origins.x += fStep;
        }
    }
    //--------------------------------------------------------------------------
    private void CheckCollisionForward()
    {
        Vector3 v3Origin = Movement.CurrentPosition;
        // The fan covers the collider height less the slope offset, starting at that offset along
        // the root's up axis.
        float fDist = (Movement.Collider.bounds.extents.y * 2) - m_fSlopeOffset;
        float fStep = fDist / (m_iCollisionIterations - 1);
        Vector3 v3UpOffset = Movement.RootObj.transform.up;
        v3Origin += (m_fSlopeOffset * v3UpOffset);
        for (int i = 0; i < m_iCollisionIterations; i++)
        {
            float fColDistance = GetForwardCollisionDistance(v3Origin);
            if (fColDistance != float.MinValue)
            {
                Vector3 v3Curpos = Movement.CurrentPosition;
                // The push goes against the horizontal speed: with a 0.5 half width and a hit at
                // 0.2 while moving right, x drops by 0.3.
                if (Movement.Speed.x > 0)
                {
                    v3Curpos.x -= m_fDistanceFromObstacle - fColDistance;
                }
                else
                {
                    v3Curpos.x += m_fDistanceFromObstacle - fColDistance;
                }
                // The position is only corrected while airborne; when grounded, the hit still
                // raises the event.
                if (!Movement.Gravity.IsGrounded)
                {
                    Movement.CurrentPosition = v3Curpos;
                }
                // Later rays start from the corrected x. Every hitting ray raises
                // OnCollisionForward, so one pass can fire it several times.
                v3Origin.x = v3Curpos.x;
                if (OnCollisionForward != null)
                {
                    OnCollisionForward();
                }
            }
            v3Origin += fStep * v3UpOffset;
        }
    }
    #endregion
    #region PUBLIC_METHODS
    //--------------------------------------------------------------------------
    public bool WouldCollideForward(Vector3 vPosition, bool bDebug = false)
    {
        // Same fan as CheckCollisionForward, but from the given position and stepping along world
        // up; it only reports, moving nothing and raising no event.
        float fDist = (Movement.Collider.bounds.extents.y * 2) - m_fSlopeOffset;
        float fStep = fDist / (m_iCollisionIterations - 1);
        vPosition.y += m_fSlopeOffset;
        for (int i = 0; i < m_iCollisionIterations; i++)
        {
            float fColDistance = GetForwardCollisionDistance(vPosition, bDebug);
            if (fColDistance != float.MinValue)
            {
                return true;
            }
            vPosition.y += fStep;
        }
        return false;
    }
    //--------------------------------------------------------------------------
    private float GetForwardCollisionDistance(Vector3 vPosition, bool bDebug = false)
    {
        // Direction comes from Move's facing flag, not from the sign of the speed.
        Vector3 v3Direction = Movement.Move.GoingRight ? Vector3.right : Vector3.left;
        if (m_bDebug || bDebug)
        {
            Debug.DrawRay(vPosition, v3Direction * (m_fDistanceFromObstacle + m_kfPlusDistanceFromObstacle), Color.magenta, 0, false);
        }
        // Rays reach half the width plus 0.001; float.MinValue marks no hit.
        if (Physics.Raycast(vPosition, v3Direction, out m_oHit, m_fDistanceFromObstacle + m_kfPlusDistanceFromObstacle, m_lmCollisionLayerMask.value))
        {
            return m_oHit.distance;
        }
        return float.MinValue;
    }
    #endregion
    #region MEMBER_CLASSES
    public void Collide(float fDeltaTime)
    {
        // Leftover time carries over, and at most one pass runs per call: two calls of 0.001 s run
        // one pass on the second and keep 0.0003334 s.
        m_fElapsedDT += fDeltaTime;
        if (m_fElapsedDT >= m_kfMinDeltaTime)
        {
            m_fElapsedDT -= m_kfMinDeltaTime;
            ComputeCollision();
        }
    }
    #endregion
}
