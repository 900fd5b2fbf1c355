/*
 * Kills the Tramp when it enters a box around this spike's offset position, but only while the
 * spike is on screen and the Tramp is alive. Each side of the box can be turned off. The
 * horizontal reach grows by a Tramp width that depends on its rotation. With m_bDebug set, Update
 * also draws the box edges and rays from the Tramp, coloured by distance.
 */
using UnityEngine;

public class Spike : GameComponent {

	private const float mk_fTrampStartHeight = 0.2f;
	private const float mk_fTrampHeight = 1.45f;
	private const float mk_fTrampCameraWidth = 0.6f;
	private const float mk_fTrampSideWidth = 0.35f;
	private bool m_bVisible;
	[SerializeField] private Vector3 m_v3Offset;
	[SerializeField] private bool m_bDebug;
	[SerializeField] private float m_fMinDistanceForHitX = 0.6f;
	[SerializeField] private float m_fMinDistanceForHitY = 1.1f;
	[SerializeField] private bool m_bCollideUp = true;
	[SerializeField] private bool m_bCollideDown = true;
	[SerializeField] private bool m_bCollideLeft = true;
	[SerializeField] private bool m_bCollideRight = true;
	
	private float m_fFromTrampDistance;
	
	private Vector3 m_v3Pos;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Visibility is read once here, then kept current by OnBecameVisible and
		// OnBecameInvisible.
		m_bVisible = GetComponent<Renderer>().isVisible;
		
		// With the default reaches this is max(1.2, 1.3, 2.55, 0.95) = 2.55, doubled to 5.1. Only
		// the debug drawing uses it.
		m_fFromTrampDistance = Mathf.Max(m_fMinDistanceForHitX+mk_fTrampCameraWidth, m_fMinDistanceForHitY+mk_fTrampStartHeight, 
		            m_fMinDistanceForHitY+mk_fTrampHeight, m_fMinDistanceForHitX+mk_fTrampSideWidth);
		m_fFromTrampDistance *= 2;
	}
	
	/// <summary>
	/// These overrides are empty and do not call the base class.
	/// </summary>
	protected override void OnEnable()
	{
	}

	protected override void OnDisable()
	{
	}
	
	private void OnBecameVisible()
	{
		m_bVisible = true;
	}
	private void OnBecameInvisible()
	{
		m_bVisible = false;
 	}
	
	protected override void Update()
	{
		// Update never calls base.Update and does nothing while off screen or after the Tramp's
		// death.
		if(!m_bVisible || TrampController.IsDead)
		{
			return;
		}
		
		m_v3Pos = transform.position + m_v3Offset;
		
		float fDistX = m_v3Pos.x - TrampTransform.position.x;
		// Measured from 0.2 above the Tramp's origin; a positive value means the spike is above
		// that point.
		float fDistY = m_v3Pos.y - (TrampTransform.position.y + mk_fTrampStartHeight); // start heigth
		
		if(m_bDebug)
		{
			if(m_bCollideRight)
			{
				Debug.DrawRay(m_v3Pos, Vector3.right * m_fMinDistanceForHitX, Color.red); 
			}
			if(m_bCollideLeft)
			{
				Debug.DrawRay(m_v3Pos, Vector3.left * m_fMinDistanceForHitX, Color.red);
			}
			if(m_bCollideUp)
			{
				Debug.DrawRay(m_v3Pos, Vector3.up * m_fMinDistanceForHitY, Color.red);
			}
			if(m_bCollideDown)
			{
				Debug.DrawRay(m_v3Pos, Vector3.down * m_fMinDistanceForHitY, Color.red);
			}
			
			//draw rays from tramp
			if(Mathf.Abs(fDistX) < m_fFromTrampDistance)
			{
				// A yaw between 135 and 225 degrees uses the camera width 0.6, and any other yaw
				// uses the side width 0.35.
				float fTrampWidth = TrampTransform.rotation.eulerAngles.y < 225 &&  TrampTransform.rotation.eulerAngles.y > 135 ? mk_fTrampCameraWidth : mk_fTrampSideWidth;
				// 0 at the hit boundary, 1 at m_fFromTrampDistance, negative inside (drawn red).
				// Example with defaults facing the camera: |fDistX| 3.15 gives
				// (3.15-1.2)/(5.1-1.2) = 0.5.
				float fRatio = (Mathf.Abs(fDistX) - (m_fMinDistanceForHitX + fTrampWidth)) / (m_fFromTrampDistance - (m_fMinDistanceForHitX + fTrampWidth));
				if(m_bCollideLeft)
				{
					if(fRatio >= 0)
					{
						Debug.DrawRay(TrampTransform.position, Vector3.right * (Mathf.Abs(fDistX) - m_fMinDistanceForHitX), Color.Lerp(Color.yellow, Color.green, fRatio));
					}
					else
					{
						Debug.DrawRay(TrampTransform.position,  Vector3.right * Mathf.Abs(Mathf.Abs(fDistX) - m_fMinDistanceForHitX), Color.red);
					}
				}
				if(m_bCollideRight)
				{
					if(fRatio >= 0)
					{	
						Debug.DrawRay(TrampTransform.position, Vector3.left * (Mathf.Abs(fDistX) - m_fMinDistanceForHitX), Color.Lerp(Color.yellow, Color.green, fRatio));
					}
					else
					{
						Debug.DrawRay(TrampTransform.position, Vector3.left * Mathf.Abs(Mathf.Abs(fDistX) - m_fMinDistanceForHitX), Color.red);
					}
				}
			}
			
			if(Mathf.Abs(fDistY) < m_fFromTrampDistance)
			{
				Vector3 v3BasePos = TrampTransform.position;
				v3BasePos.y += mk_fTrampStartHeight; //start heigth
				
				float fRatio = 0.0f;
				if(m_bCollideDown)
				{
					fRatio = (Mathf.Abs(fDistY) - (m_fMinDistanceForHitY + mk_fTrampHeight)) / (m_fFromTrampDistance - (m_fMinDistanceForHitY + mk_fTrampHeight));
					if(fRatio >= 0)
					{
						Debug.DrawRay(v3BasePos, Vector3.up * (Mathf.Abs(fDistY) - m_fMinDistanceForHitY), Color.Lerp(Color.yellow, Color.green, fRatio));
					}
					else
					{
						Debug.DrawRay(v3BasePos, Vector3.up * Mathf.Abs(Mathf.Abs(fDistY) - m_fMinDistanceForHitY), Color.red);
					}
				}
				if(m_bCollideUp)
				{
					fRatio = (Mathf.Abs(fDistY) - m_fMinDistanceForHitY) / (m_fFromTrampDistance - m_fMinDistanceForHitY);
					if(fRatio >= 0)
					{	
						Debug.DrawRay(v3BasePos,  Vector3.down * (Mathf.Abs(fDistY) - (m_fMinDistanceForHitY)), Color.Lerp(Color.yellow, Color.green, fRatio));
					}
					else
					{
						Debug.DrawRay(v3BasePos,  Vector3.down * Mathf.Abs(Mathf.Abs(fDistY) - m_fMinDistanceForHitY), Color.red);
					}
				}
			}
		}
		
		// The kill test runs only in play mode, and the debug drawing does not depend on it.
		if(Application.isPlaying)
		{
			// Here width follows TrampController.CurrentRotation, where 0 means camera width; the
			// debug rays use yaw instead.
			float fTrampCurrentWidth = (int)TrampController.CurrentRotation==0 ? mk_fTrampCameraWidth : mk_fTrampSideWidth;
			if(Mathf.Abs(fDistX) < m_fMinDistanceForHitX + fTrampCurrentWidth) 
			{
				// With both sides enabled any x counts. Left alone needs the spike at or right of
				// the Tramp, and right alone needs it at or to the left.
				if((m_bCollideLeft && m_bCollideRight) || (m_bCollideLeft && fDistX >= 0) || (m_bCollideRight && fDistX <= 0))
				{	
					// An up hit needs the spike at or below the start height and within
					// m_fMinDistanceForHitY. A down hit needs it above, within that distance plus
					// 1.45. Example with defaults: 2 above kills, 3 above does not.
					if(m_bCollideUp && fDistY <= 0 && Mathf.Abs(fDistY) < m_fMinDistanceForHitY ||
						m_bCollideDown && fDistY >= 0 && Mathf.Abs(fDistY) < m_fMinDistanceForHitY + mk_fTrampHeight) 
					{
						TrampController.Die(false);
					}
				}
			}
		}
	}
}
