/*
 * Receives animation events from the boss's clips and forwards them to the boss or plays a
 * positional sound at this transform.
 */
using UnityEngine;

public class FinalBoss_AnimationEvents : MonoBehaviour
{
	[SerializeField] private FinalBoss m_oFinalBoss									= null;

	[SerializeField] private string m_sSound_sfx_boss_phase1_head_falls			= "sfx_boss_phase1_head_falls";

	private void ParentRocks()
	{
		m_oFinalBoss.Activated ();
	}

	private void HeadFalls()
	{
		AudioManager.Play3DSound(m_sSound_sfx_boss_phase1_head_falls, this.transform);
	}
}
