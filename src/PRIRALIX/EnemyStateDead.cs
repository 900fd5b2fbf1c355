/*
 * Death state for an enemy. Setup disables every collider on the object and its active children
 * and marks the enemy data dead. EnterBegin plays the hit sound. EnterEnd hides the mesh, plays
 * the death sound and starts the configured effect at m_oSFXPosition before base.EnterEnd runs.
 * EnemyStateBoot enables the colliders again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRALIX
{
	public class EnemyStateDead : FSMEnemyState
	{
		private const string	mk_sState				= "EnemyDead";
			
		[SerializeField]
		[Header("Sound")]
		private string			m_sEnemy_die_Sound;
		[SerializeField]
		private string			m_sHit_sound;
		[SerializeField]
		[Header("SFX")]
		private SFXEnum			m_eSFXdead;
		[SerializeField]
		[Header("Render")]
		private GameObject	    m_oCharMesh;
		[SerializeField]
		[Header("Tuning")]
		private Transform		m_oSFXPosition;
		
		protected override void SetupStateType()
		{
			m_sState 				= mk_sState;
		}
		
		protected override void SetupStateInternal()
		{
			Collider[] akColliders	= gameObject.GetComponentsInChildren<Collider>();
			for (int i = 0; i < akColliders.Length; i++)
			{
				akColliders[i].enabled = false;
			}
			m_oEnemyData.m_bDead	= true;
		}
		
		override public void EnterBegin(Dictionary<string, string> dicData)
		{
			base.EnterBegin(dicData);
			AudioManager.Play3DSound(m_sHit_sound, m_oTargetTransform);
		}
		
		override public void EnterEnd()
		{
			PlayEffects();
			base.EnterEnd();
		}
		
		private void PlayEffects()
		{
			m_oCharMesh.SetActive(false);
			AudioManager.Play3DSound(m_sEnemy_die_Sound, m_oTargetTransform);
			m_oEnemyData.m_oSFXManager.Play(m_eSFXdead, m_oSFXPosition, false);
		}
	}
}
