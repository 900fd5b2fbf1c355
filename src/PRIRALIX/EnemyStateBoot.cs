/*
 * Hides the enemy mesh while booting. On exit it puts the enemy back at the position captured in
 * SetupStateType and faces it. A non-walking enemy faces left; a walker faces its first path
 * point. Then the mesh is shown and child colliders, which the dead state disables, are enabled
 * again.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyStateBoot : FSMEnemyState
	{
		private const string	mk_sState				= "EnemyBoot";
		
		[Header("Render")]
		[SerializeField]
		private GameObject		m_oCharMesh;
		[Header("Components")]
		[SerializeField]
		private CharRotation	m_oCharRotation;
		
		/// <summary>
		/// A position, not a transform, captured in SetupStateType and reused on every boot exit.
		/// </summary>
		private Vector3			m_oInitialTransform;
		
		protected override void SetupStateType()
		{
			m_sState = mk_sState;
			m_oInitialTransform 	= m_oTargetTransform.position;
		}
		
		protected override void SetupStateInternal()
		{
			m_oCharMesh.SetActive(false);
		}
		
		public override void ExitBegin()
		{
			ResetEnemyBehaviour();
			m_oCharMesh.SetActive(true);
			ResetEnemyColliders();
			base.ExitBegin();
		}
		
		/// <summary>
		/// Empty hook, run after position, path index and facing have been reset.
		/// </summary>
		virtual protected void InternalResetEnemyBehaviour()
		{
		}
		
		private void ResetEnemyBehaviour()
		{
			Transform oTransform	= m_oTargetTransform;
			Vector3 oInitialPosition= m_oInitialTransform;
			Position				= oInitialPosition;
			oTransform.position		= oInitialPosition;
			
			if (m_oEnemyData.m_bDontWalk)
			{
				m_oCharRotation.RotateTo(CharRotation.eRotationState.LEFT, 0.0f, true, null);
			}
			else
			{
				// Restart the path at its first point; the path must have at least one point. E.g.
				// start x 3 and first point x 8 faces RIGHT; an equal x also faces RIGHT.
				m_oEnemyData.m_iNextPoint	= 0;
				PointToReach				= m_oEnemyData.m_aoPathPoints[m_oEnemyData.m_iNextPoint].position;
				oInitialPosition			= Position;
				if(oInitialPosition.x > PointToReach.x)
				{
					m_oCharRotation.RotateTo(CharRotation.eRotationState.LEFT, 0.0f, true, null);
				}
				else
				{
					m_oCharRotation.RotateTo(CharRotation.eRotationState.RIGHT, 0.0f, true, null);
				}
			}

			InternalResetEnemyBehaviour();
		}
		
		
		private void ResetEnemyColliders()
		{
			// GetComponentsInChildren without arguments skips inactive child objects, so their
			// colliders are left as they are.
			Collider[] akColliders = gameObject.GetComponentsInChildren<Collider>();
			for (int i = 0; i < akColliders.Length; i++)
			{
				akColliders[i].enabled = true;
			}
		}
	}
}
