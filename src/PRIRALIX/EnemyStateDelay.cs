/*
 * Waits m_fDelayTime on a Timer component, then sets the animator trigger named by
 * mk_sGoToNextState. Pause and UnPause pass through to the timer. Exit discards the timer and
 * clears the trigger, so leaving early leaves no pending transition.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyStateDelay : FSMEnemyState
	{
		private const string			mk_sState				= "EnemyDelay";
		
		[Header("Tuning")]
		[SerializeField]
		private float					m_fDelayTime;
		/// <summary>
		/// A serialized field despite its constant-style prefix; each instance sets the trigger it
		/// fires.
		/// </summary>
		[SerializeField]
		protected string				mk_sGoToNextState;
		private Timer					m_oClosedTimer;
		
		protected override void SetupStateType()
		{
			m_sState 				= mk_sState;
			m_oClosedTimer 			= gameObject.AddComponent<Timer>();
		}

		protected override void SetupStateInternal()
		{
			m_oClosedTimer.Start(m_fDelayTime, Open, true);
		}
		
		public override void ExitBegin()
		{
			m_oClosedTimer.Discard();
			Reset();
			base.ExitBegin();
		}
		
		public override void Reset()
		{
			m_oAnimator.ResetTrigger(mk_sGoToNextState);
		}
		
		public override void Pause()
		{
			base.Pause();
			m_oClosedTimer.Pause();
		}
		
		public override void UnPause()
		{
			base.UnPause();
			m_oClosedTimer.UnPause();
		}
		
		private void Open()
		{
			SetTrigger(mk_sGoToNextState);
		}
	}
}
