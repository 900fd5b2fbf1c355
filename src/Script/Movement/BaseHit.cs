/*
 * Detects an obstacle straight ahead by casting a ray from the collision centre along the object's
 * forward axis, against the layers in m_lmTramp. It turns the result of each call into start,
 * continuing and finish events. Hit must be called repeatedly: m_bHit remembers the previous
 * result, so OnHitStarted and OnHitFinished fire only when the result changes, while OnHit fires
 * on every positive call.
 */
using UnityEngine;

public class BaseHit : BaseMovementComponent
{
    public delegate void HitEvent();

    public event HitEvent OnHitStarted;
    public event HitEvent OnHit;
    public event HitEvent OnHitFinished;

    [SerializeField]
    private bool m_bDebug;

    [SerializeField]
    protected float m_fHitDistance = 0.7f;
    [SerializeField]
    private LayerMask m_lmTramp;

    private bool m_bHit;

    public virtual void Hit()
    {
        if ( CheckHit() )
        {
            if ( !m_bHit )
            {
                m_bHit = true;
                if ( OnHitStarted != null )
                {
                    OnHitStarted();
                }
            }

            if ( m_bDebug )
            {
                DrawDebugRay( Color.red );
            }

            if ( OnHit != null )
            {
                OnHit();
            }
        }
        else
        {
            if ( m_bDebug )
            {
                DrawDebugRay( Color.green );
            }

            // ResetHit clears this flag silently, so after a reset the next hit raises
            // OnHitStarted again with no OnHitFinished in between.
            if ( m_bHit )
            {
                m_bHit = false;
                if ( OnHitFinished != null )
                {
                    OnHitFinished();
                }
            }
        }
    }


    protected virtual void DrawDebugRay( Color oColor )
    {
        Debug.DrawRay( Movement.Collision.CollisionCenter.transform.position, transform.forward * m_fHitDistance, oColor, 0f, false );
    }


    protected virtual bool CheckHit()
    {
        return Physics.Raycast( Movement.Collision.CollisionCenter.transform.position, transform.forward, m_fHitDistance, m_lmTramp.value );
    }


    public virtual void ResetHit()
    {
        m_bHit = false;
    }


    public bool IsHit
    {
        get { return m_bHit; }
    }
}
