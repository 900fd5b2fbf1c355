/*
 * Runs the rock's closed delay state. When entry ends, it stops the main effect, turns off the
 * core, hit and body colliders, shows the grab platform, plays the transform sound and fades in a
 * darkening color multiplier. When exit begins, it undoes each of those steps and fades the color
 * back to white before the base exit runs. Pause and UnPause also pass through to the color lerp
 * after the base call.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyRockStateClosed : EnemyStateDelay 
	{
		const string mk_sState = "EnemyRockClosed";

		[SerializeField]
		[Header("Color Setup")]
		private ColorMultLerp m_oColorMultLerp = null;

		[SerializeField]
		private Color m_cCloseMultColor = new Color(0.4f, 0.4f, 0.4f, 1f);
		[SerializeField]
		private float m_fCloseInOutMultColorTime = 2f;


		[SerializeField]
		[Header("FX Setup")]
		private ParticleSystem m_fxMain;


		[SerializeField]
		[Header("Collider Setup")]
		private GameObject m_oPlatformGrab = null;
		[SerializeField]
		private Collider m_oCoreTrigger = null;
		[SerializeField]
		private Collider m_oHitTrigger = null;
		[SerializeField]
		private Collider m_oCollider = null;

		[SerializeField]
		[Header("Sound Setup")]
		private string m_sSound_sfx_enemy3_transform = "sfx_enemy3_transform";

		protected override void SetupStateType() 
		{
			base.SetupStateType();
			m_sState = mk_sState;
		}

		public override void EnterEnd()
		{
			base.EnterEnd();

			m_fxMain.Stop();
			m_oCoreTrigger.enabled = false;
			m_oHitTrigger.enabled = false;
			m_oCollider.enabled = false;
			m_oPlatformGrab.SetActive(true);

			AudioManager.Play3DSound(m_sSound_sfx_enemy3_transform, m_oTargetTransform);
			// The same fade time is used for fading to the dark color here and for fading back to
			// white on exit.
			m_oColorMultLerp.StartMultEffect(m_fCloseInOutMultColorTime, m_cCloseMultColor, false);
		}

		public override void ExitBegin()
		{
			m_fxMain.Play();
			m_oPlatformGrab.SetActive(false);
			m_oCoreTrigger.enabled = true;
			m_oHitTrigger.enabled = true;
			m_oCollider.enabled = true;

			m_oColorMultLerp.StartMultEffect(m_fCloseInOutMultColorTime, Color.white, false);


			base.ExitBegin();
		}

		public override void Pause()
		{
			base.Pause();

			m_oColorMultLerp.Pause();
		}

		public override void UnPause()
		{
			base.UnPause();

			m_oColorMultLerp.UnPause();
		}
	}
}
