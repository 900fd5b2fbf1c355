using UnityEngine;

public class CristalSpot : TriggeredByColliderNoStay
{
    [SerializeField] GameObject m_oCristalBall;

    public delegate void CristalSpotEvent();
    public event CristalSpotEvent OnCristalCollision;

    /// <summary>
    /// On trigger enter, check if the collider is the crystal game object and fire the event.
    /// </summary>
    /// <param name="other"></param>
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        CheckCollider(other);
    }

    /// <summary>
    /// Only the configured ball object fires the event. Any other collider is ignored.
    /// </summary>
    public void CheckCollider(Collider other)
    {
        if(other.gameObject == m_oCristalBall)
        {
            if(OnCristalCollision != null)
            {
                OnCristalCollision();
            }
        }
    }
}
