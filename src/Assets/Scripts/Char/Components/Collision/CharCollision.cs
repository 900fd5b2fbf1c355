/*
 * Finds geometry overlapping a character by casting rows of short raycasts around its collider,
 * and reports corrected coordinates through events. Awake derives ray lengths from the collider's
 * half extents and ray spacing from its size and the serialized counts. Each Check method keeps
 * the shortest hit from GetCollisionDistance. If anything was hit and a handler is attached, it
 * turns the overlap into a valid X or Y for the subscriber.
 */
using UnityEngine;
using System;

namespace PRIRALIX{
	public class CharCollision : BaseCharComponent {

		public delegate void CollisionOrizzontalEvent(float fValidX);
		
		#region Constants
		/// <summary>
		/// Added to ray lengths so that a surface touching the collider edge still returns a hit.
		/// </summary>
		private const float m_kfPlusDistanceFromObstacle = 0.001f;
		#endregion
		
		#region Variables

		public event CollisionOrizzontalEvent OnCollisionForward;		
		public event CollisionUpEvent OnCollisionUp;

		[SerializeField] LayerMask m_lmCollisionLayerMask;
		[SerializeField] Collider m_oCollider;

		[SerializeField] int m_iUpCollisionIterations;
		
		[SerializeField] float m_fForwardSlopeOffset;

		[SerializeField] protected bool m_bDebug = false;

		/// <summary>
		/// Ray spacings set in Awake. m_fXStep spreads the upward rays across the collider's width;
		/// the two Y steps spread rays up its height above each slope offset.
		/// </summary>
		float m_fXStep;
		float m_fYStepLateral;
		float m_fYStepFW;

		/// <summary>
		/// Shared by every raycast, so it holds only the most recent hit.
		/// </summary>
		RaycastHit m_oHit;

		float m_fDistanceFromObstacle;
		float m_fDistanceFromGround;

		[SerializeField] float m_fLateralDistance 		= 0.5f;
		[SerializeField] float m_fLateralSlopeOffset 	= 0.2f;
		[SerializeField] int m_iLateralCollisionIteration = 8;
		#endregion
		
		public delegate void CollisionUpEvent(float fValidY);

		public event CollisionOrizzontalEvent OnCollisionSide;
		public override void UpdateComponent (float fDT){

		}

		public override void Reset(){

		}

		public void CheckCollisionUp(Vector3 vCharPosition){
			Vector3 vPos = vCharPosition;
			// Rays start at the left bound and at the collider's center height, each
			// m_fDistanceFromGround long, so only obstacles within the upper half register.
			vPos.x -= m_oCollider.bounds.extents.x;
			vPos.y = m_oCollider.bounds.center.y;

			float fShortestCollider = float.MaxValue;

			for(int i = 0; i < m_iUpCollisionIterations; i++)
			{
				float fHitDistance = GetCollisionDistance(vPos, Vector3.up, m_fDistanceFromGround);
				if(fHitDistance < fShortestCollider)
					fShortestCollider = fHitDistance;
				vPos.x += m_fXStep;
			}
			
			if(fShortestCollider < float.MaxValue)
				if(OnCollisionUp != null)
				{
					// The overlap is half height minus the nearest hit. With half height 0.5 and a
					// hit at 0.2, the valid Y moves down by 0.3.
					float fValidY = vCharPosition.y - (m_fDistanceFromGround - fShortestCollider);
					OnCollisionUp(fValidY);
				}
		}

		public void CheckCollisionForward(Vector3 vCharPosition,Vector3 vCharUp, float fXSpeed, bool bCheckDiagonal = false)
		{
			Vector3 vPos = vCharPosition;
			// The diagonal ray runs from the raised start toward a point the same offset ahead at
			// the character's height. Its slanted hit distance is compared directly with the
			// horizontal hits.
			Vector3 vDiagPos = vPos + m_fForwardSlopeOffset * ((fXSpeed > 0)? Vector3.right : Vector3.left);
			vPos += m_fForwardSlopeOffset * vCharUp;

			Vector3 vDirection =  vDiagPos - vPos; 
			vDirection.Normalize();

			float fShortestCollider = (bCheckDiagonal)? GetCollisionDistance(vPos, vDirection, m_fDistanceFromObstacle + m_kfPlusDistanceFromObstacle) : float.MaxValue;

			for (int i = 0; i < m_iLateralCollisionIteration; i++)
			{
				float fHitDistance = GetCollisionDistance(vPos, (fXSpeed > 0)? Vector3.right : Vector3.left, m_fDistanceFromObstacle + m_kfPlusDistanceFromObstacle);
				if(fHitDistance < fShortestCollider)
					fShortestCollider = fHitDistance;
				
				vPos += m_fYStepFW * vCharUp;
			}

			if(fShortestCollider < float.MaxValue)
				if(OnCollisionForward != null)
				{
					float fValidX = vCharPosition.x;
					if (fXSpeed > 0)
					{
						// With half width 0.5 and a hit at 0.3 moving right, the valid X is 0.2
						// back from x. Zero or negative speed adds the amount instead.
						fValidX -= m_fDistanceFromObstacle - fShortestCollider;
					}
					else
					{
						fValidX += m_fDistanceFromObstacle - fShortestCollider;
					}
					OnCollisionForward(fValidX);
				}
		}

		public void CheckLateralCollision(Vector3 vCharPosition){
			Vector3 vPos = vCharPosition;
			vPos += m_fLateralSlopeOffset * Vector3.up; 
			
			float fLeftShortestHit = float.MaxValue;
			float fRightShortestHit = float.MaxValue;

			for (int i = 0; i < m_iLateralCollisionIteration; i++)
			{
				float fCurrentLeftHit = GetCollisionDistance(vPos, Vector3.left, m_fLateralDistance + m_kfPlusDistanceFromObstacle);
				
				float fCurrentRightHit = GetCollisionDistance(vPos, Vector3.right, m_fLateralDistance + m_kfPlusDistanceFromObstacle);

				if (fCurrentLeftHit < fLeftShortestHit)
					fLeftShortestHit = fCurrentLeftHit;
				if (fCurrentRightHit < fRightShortestHit)
					fRightShortestHit = fCurrentRightHit;
				
				vPos += m_fYStepLateral * Vector3.up;
			}

			// The nearer side wins; vPos.x still equals the character's x. With lateral 0.5 and a
			// left hit at 0.2, the result is x + 0.3. With no hit on either side, both values are
			// float.MaxValue and no event fires; equal hits go right.
			if(Mathf.Abs(fLeftShortestHit) < Mathf.Abs(fRightShortestHit)){
				vPos.x += m_fLateralDistance - fLeftShortestHit;
				if(OnCollisionSide != null)
					OnCollisionSide(vPos.x);
			}
			else if(fRightShortestHit != float.MaxValue)
			{
				vPos.x -= m_fLateralDistance - fRightShortestHit;
				if(OnCollisionSide != null)
					OnCollisionSide(vPos.x);
			}
		}

		public float GetNearestForwardCollision(Vector3 vCharPosition, Vector3 vCharUp, Vector3 vDirection)
		{
			float fShortestHit = float.MaxValue;
			Vector3 vPos = vCharPosition;
			vPos += m_fForwardSlopeOffset * vCharUp;
			for (int i = 0; i < m_iLateralCollisionIteration; i++)
			{
				// Rays here are 10 units long, and the result stays float.MaxValue when nothing is
				// hit.
				float fCurrentHit = GetCollisionDistance(vPos, vDirection, 10);
				if (fCurrentHit < fShortestHit)
					fShortestHit = fCurrentHit;

				vPos += m_fYStepFW * vCharUp;
			}
 
			return fShortestHit;
		}

		private void Awake(){
			m_fDistanceFromGround = m_oCollider.bounds.extents.y;
			m_fDistanceFromObstacle = m_oCollider.bounds.extents.x;

			
			// The first and last rays sit at the two edges. A width of 1 with 5 upward rays gives
			// a 0.25 step.
			m_fXStep = m_oCollider.bounds.size.x / (m_iUpCollisionIterations - 1);
			m_fYStepLateral = (m_oCollider.bounds.size.y - m_fLateralSlopeOffset) / (m_iLateralCollisionIteration - 1);
			m_fYStepFW = (m_oCollider.bounds.size.y - m_fForwardSlopeOffset) / (m_iLateralCollisionIteration - 1);
		}
		
		
		private float GetCollisionDistance(Vector3 vPosition, Vector3 vDirection, float fRayDistance)
		{
			if (m_bDebug)
				Debug.DrawRay(vPosition, vDirection * fRayDistance, Color.magenta, 0, false);
			if(Physics.Raycast(vPosition, vDirection, out m_oHit, fRayDistance, m_lmCollisionLayerMask))
				return m_oHit.distance;
			
			// float.MaxValue is the no-hit value that every caller tests against.
			return float.MaxValue;
		}

		#region Properties vars

		public float ForwardSlope
		{
			// Changing this moves where forward rays start, but m_fYStepFW keeps the value Awake
			// computed from the earlier offset.
			set{ m_fForwardSlopeOffset = value; }
			get{ return m_fForwardSlopeOffset; }
		}
		#endregion
	}
}
