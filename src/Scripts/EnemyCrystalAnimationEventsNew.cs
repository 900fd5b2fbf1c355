/*
 * Both footstep handlers play the same 3D footstep sound through AudioManager's minimum-distance
 * variant, with a distance vector that Awake defaults when left at zero; the other handlers do
 * nothing.
 */
using UnityEngine;

public class EnemyCrystalAnimationEventsNew : MonoBehaviour
{
	private const string			mk_sWalkSound				= "sfx_enemy1_footstep";
	private readonly Vector2 		mk_DefaultMinDistanceForSound	= new Vector2(10.0f, 6.0f);
	[SerializeField]
	[Header("Audio")]
	private Vector2 				m_vMinDistanceForPlaySound;

	void Awake()
	{
		// Only an all-zero vector counts as unset and becomes (10, 6); a vector with one zero
		// component is kept.
		if(m_vMinDistanceForPlaySound.x == 0.0f && m_vMinDistanceForPlaySound.y == 0.0f)
		{
			m_vMinDistanceForPlaySound = mk_DefaultMinDistanceForSound;
		}
	}

	void FinishedTurn()
	{
	}

	void PlayWalkLeft()
	{
		AudioManager.Play3DSoundAtMinDistance(mk_sWalkSound, transform, m_vMinDistanceForPlaySound);
	}

	void PlayWalkRight()
	{
		AudioManager.Play3DSoundAtMinDistance(mk_sWalkSound, transform, m_vMinDistanceForPlaySound);
	}

	void PlayHit()
	{

	}
}
