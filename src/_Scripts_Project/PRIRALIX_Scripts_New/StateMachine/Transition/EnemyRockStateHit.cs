/*
 * Drives the rock's shooting state. Setup starts a shot timer that calls ShotRock after
 * m_fShotTime; ShotRock takes the first unshot RockBullet from the array and launches it toward
 * the tramp controller's HeapPosition. Each update leaves for the aggro-area state when the tramp
 * is out of range, or for the turn state when the tramp is on the other side. Entry darkens the
 * color and sets m_bIgnoreDelayBetweenShots, which a successful shot clears. Exit discards both
 * timers and resets its animator triggers.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyRockStateHit : FSMEnemyState 
	{
		const string mk_sState = "EnemyRockHit";

		const string mk_sGoToManageAggroArea = "ManageAggroAreaFromHit";
		const string mk_sGoToTurn = "TurnFromHit";

		/// <summary>
		/// These two layer constants are passed to ShootRock as a two-element layer array.
		/// </summary>
		const int m_kiTrampLayer = 19;
		const int m_kiIgnoreBoulder = 27;


		[Header("Setup")]
		[SerializeField]
		protected FSMTrampController m_oTrampController = null;
		[SerializeField]
		protected RockBullet[] m_oRock = null;


		[SerializeField]
		[Header("Color Setup")]
		private ColorMultLerp m_oColorMultLerp = null;

		[SerializeField]
		private Color m_cHitMultColor = new Color(0.4f, 0.4f, 0.4f, 1f);
		[SerializeField]
		private float m_fHitInMultColorTime = 1f;
		[SerializeField]
		private float m_fHitOutMultColorTime = 1f;
		[SerializeField]
		private float m_fDelayHitOutMultColorTime = 0.375f;


		[Header("Components")]
		[SerializeField]
		protected CharRotation m_oCharRotation = null;

		[SerializeField]
		private ParticleSystem m_FXRockBullet = null;

		[Header("Shoot setup")]
		[SerializeField]
		private float m_fForce = 5000f;
		[SerializeField]
		private float m_fShotTime = 1.06f;

		private FSMRockData m_oRockData		= null;
		private Timer m_oHitTimer			= null;
		private Timer m_oShotTimer			= null;

		private int m_iCurrentRockBullet	= 0;

		[Header("Sound settings")]
		[SerializeField]
		private string m_sSound_sfx_enemy3_attack_throw = "sfx_enemy3_attack_throw";
		[SerializeField]
		private string m_sSound_sfx_enemy3_attack_start = "sfx_enemy3_attack_start";

		protected override void SetupStateType() 
		{
			// Both timers are added as components here and reused afterwards. Reset discards them
			// but does not remove them.
			m_oHitTimer = gameObject.AddComponent<Timer>();
			m_oShotTimer = gameObject.AddComponent<Timer>();

			m_sState = mk_sState;
		}

		protected override void SetupStateInternal()
		{			
			m_oRockData = m_oEnemyData as FSMRockData;

			// The shot is queued during setup rather than when entry ends, so m_fShotTime (1.06 s
			// by default) counts from this call.
			m_oShotTimer.Start(m_fShotTime, ShotRock);
		}

		public override void UpdateState ()
		{
			InternalUpdateState();
		}

		public override void EnterEnd ()
		{
			base.EnterEnd();

			AudioManager.Play3DSound(m_sSound_sfx_enemy3_attack_start, transform);

			StartHitInMultColorEffect();
			// Set here and cleared only after a shot actually fires, so if the state exits before
			// shooting, the aggro-area state's next EnterEnd goes straight back to Hit without the
			// delay.
			m_oRockData.m_bIgnoreDelayBetweenShots = true;
		}

		public override void ExitBegin()
		{
			// Fades back only if the color is not already white, for example when leaving during
			// the darkening or before the delayed fade-out timer has run.
			if (m_oColorMultLerp.GetCurrentColor() != Color.white)
			{
				StartHitOutMultColorEffect();
			}

			Reset();
			base.ExitBegin();
		}

		public override void Reset()
		{
			m_oHitTimer.Discard();
			m_oShotTimer.Discard();

			m_oAnimator.ResetTrigger(mk_sGoToManageAggroArea);
			m_oAnimator.ResetTrigger(mk_sGoToTurn);
		}

		public override void Pause()
		{
			base.Pause();

			m_oHitTimer.Pause();
			m_oShotTimer.Pause();

			m_oColorMultLerp.Pause();

			for(int i = 0; i < m_oRock.Length; i++)
			{
				m_oRock[i].Pause();
			}

			m_FXRockBullet.Pause();
		}

		public override void UnPause()
		{
			base.UnPause();

			m_oHitTimer.UnPause();
			m_oShotTimer.UnPause();

			m_oColorMultLerp.UnPause();

			for(int i = 0; i < m_oRock.Length; i++)
			{
				m_oRock[i].UnPause();
			}

			m_FXRockBullet.Play();
		}

		private void ShotRock()
		{
			// No shot is fired while the tramp is dead, a trigger request is pending or a
			// transition is running. In those cases the delay-skip flag stays set.
			if(!m_oTrampController.IsDead && !m_oRockData.TriggerRequest && !m_oRockData.m_bInTransition)
			{
				// If every rock is already shot, the index keeps its previous value and that rock
				// is launched again.
				NextCurrentRockBullet();

				m_oRock[m_iCurrentRockBullet].transform.GetChild(0).GetComponent<ParticleSystem>().Play();
				// ClearRockBulletParticle unsubscribes itself, so each shot adds one handler,
				// which is removed when OnHideBy fires.
				m_oRock[m_iCurrentRockBullet].OnHideBy += ClearRockBulletParticle;

				m_oRock[m_iCurrentRockBullet].ShootRock(transform.parent, m_oTrampController.HeapPosition, m_fForce, true, true, false, true, true, new int[2] { m_kiTrampLayer, m_kiIgnoreBoulder }, m_FXRockBullet);
				AudioManager.Play3DSound(m_sSound_sfx_enemy3_attack_throw, m_oTargetTransform);
				m_oRockData.m_bIgnoreDelayBetweenShots = false;
			}
		}

		private void NextCurrentRockBullet()
		{
			for(int i = 0; i < m_oRock.Length; i++)
			{
				if (!m_oRock[i].IsShot)
				{
					m_iCurrentRockBullet = i;
					break;
				}
			}
		}

		private void StartHitInMultColorEffect()
		{
			m_oColorMultLerp.StartMultEffect(m_fHitInMultColorTime, m_cHitMultColor, false);
			// The fade-out starts after the fade-in time plus the delay. With the defaults that is
			// 1 + 0.375 = 1.375 s, so the dark color holds for 0.375 s.
			m_oHitTimer.Start(m_fHitInMultColorTime + m_fDelayHitOutMultColorTime, StartHitOutMultColorEffect, true);
		}

		private void StartHitOutMultColorEffect()
		{
			m_oColorMultLerp.StartMultEffect(m_fHitOutMultColorTime, Color.white, false);
		}

		private void ClearRockBulletParticle(RockBullet oRock)
		{
			oRock.OnHideBy -= ClearRockBulletParticle;
			oRock.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
		}

		private void InternalUpdateState()
		{
			// if Tramp is far
			if(!m_oRockData.m_bInsideMaxShotDistance && !m_oRockData.m_bInTransition) 
			{					
				// The range check comes before the facing check. m_bInTransition holds back this
				// trigger while a transition is running, and in that case the turn check is
				// evaluated instead.
				SetTrigger(mk_sGoToManageAggroArea);
			}
			// Else if Tramp is left/right of me and I'm Rotation-Right/Left, turn around!
			else if(m_oCharRotation.CurrentState != GetTargetDirection(m_oTrampController.TrampTransform.position.x))
			{
				SetTrigger(mk_sGoToTurn);
			}
		}

		private CharRotation.eRotationState GetTargetDirection(float fTarget)
		{		

			// A tramp at exactly the same x gives RIGHT, because only a strictly larger own x
			// returns LEFT.
			if(Position.x > fTarget)
			{
				return CharRotation.eRotationState.LEFT;
			}

			return CharRotation.eRotationState.RIGHT;
		}

	}
}
