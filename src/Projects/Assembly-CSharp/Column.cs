using UnityEngine;

/* Usage:
 * This script is intended to be used in a column platform. The script
 * plays a sound when the column lands after a fast fall.
 */

public class Column : MovingPlatform
{
	private float m_fMaxFallSpeed;

	private string m_sRock_fall_sound = "sfx_rock_fall_big";

	protected override void Start()
	{
		base.Start();

		m_fMaxFallSpeed = 0f;
	}

	protected override void Update()
	{
		base.Update();

		if(m_vLastOffset.x != 0f || m_vLastOffset.y != 0f)
		{
			// This tracks the most negative vertical speed since the last reset.
			m_fMaxFallSpeed = Mathf.Min(m_fMaxFallSpeed, m_vSpeed.y);
			// Once the platform moves upward after a fall faster than 5 units per second, the
			// sound plays and the peak resets.
			if(m_vLastOffset.y > float.Epsilon && m_vSpeed.y >= float.Epsilon)
			{
				if(m_fMaxFallSpeed < -5f)
				{
					AudioManager.Play3DSound(m_sRock_fall_sound, transform);
				}
				m_fMaxFallSpeed = 0f;
			}
		}
	}

	protected override void Pause()
	{
		base.Pause();
	}
	
	protected override void UnPause()
	{
		base.UnPause();
	}
}
