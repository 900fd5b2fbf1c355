/*
 * A catapult that reacts only to one given prop collider entering its trigger. It then fires the
 * "Launch" animator trigger and hands KillEnemy to a timer with a delay; KillEnemy plays a hit
 * sound and kills the linked rock enemy. m_bTriggered marks a launch in the current attempt, and
 * m_bAllreadyTriggered keeps the value saved at the last spawn point. Restoring a spawn point
 * undoes only launches made since then. Reset and restart clear both flags and play the "Reset"
 * trigger.
 */
using UnityEngine;

public class Catapult : BaseComponent
{
	[SerializeField]
	private Collider m_oPropCollider;
	[SerializeField]
	private Animator m_oAnimator;
	[SerializeField]
	private PRIRALIX.FSMEnemyController m_oFSMRockController;

	private TriggeredByColliderNoStay m_oTriggeredByProp;
	private Timer m_oTimer;
	
	private readonly int m_iAnimTriggerHash = Animator.StringToHash("Launch");
	private readonly int m_iResetTriggerHash = Animator.StringToHash("Reset");
	
	[SerializeField]
	private float m_fKillEnemyDelay = 1.0f;

	private bool m_bAllreadyTriggered;
	private bool m_bTriggered;

	private const string mk_sHitSound = "sfx_objects_rock_small_fall";

	protected override void Awake()
	{
		base.Awake();

		// Both helpers are added in Awake so OnEnable, which runs after it, can subscribe to the
		// trigger event.
		m_oTriggeredByProp = gameObject.AddComponent<TriggeredByColliderNoStay>();
		m_oTimer = gameObject.AddComponent<Timer>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		m_oTriggeredByProp.OnTriggerColliderEnter += OnTriggerPropEnter;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		m_oTriggeredByProp.OnTriggerColliderEnter -= OnTriggerPropEnter;
	}

	protected void OnTriggerPropEnter(Collider other)
	{
		// m_bTriggered blocks repeat launches until a reset or a spawn-point restore clears it.
		if (!m_bTriggered && other == m_oPropCollider)
		{
			m_oAnimator.SetTrigger(m_iAnimTriggerHash);
			m_oTimer.Start(m_fKillEnemyDelay, KillEnemy);
			m_bTriggered = true;
		}
	}

	private void KillEnemy()
	{
		if (m_oFSMRockController != null)
		{
			AudioManager.Play3DSoundAtPosition(mk_sHitSound, m_oFSMRockController.transform.position);
			m_oFSMRockController.DieInKinematic();
		}
	}
	
	public override void ResetComponent()
	{
		base.ResetComponent();
		if(m_bTriggered || m_bAllreadyTriggered)
		{
			m_bTriggered = false;
			m_bAllreadyTriggered = false;
			m_oAnimator.SetTrigger(m_iResetTriggerHash);
		}

		// Discarding the timer here keeps a pending KillEnemy from the cancelled attempt from
		// firing after the reset.
		m_oTimer.Discard();
	}
	
	protected override void SpawnPointFired()
	{
		base.SpawnPointFired();
		// Snapshot at the spawn point: if the catapult has launched by now, a later restore keeps
		// it launched.
		m_bAllreadyTriggered = m_bTriggered;
	}
	
	protected override void RestoreLastSpawnPointState()
	{
		base.RestoreLastSpawnPointState();
		// Only a launch made after the last snapshot is rolled back; e.g. triggered true and
		// snapshot false gives a reset animation and re-arms the catapult.
		if(m_bTriggered && !m_bAllreadyTriggered)
		{
			m_oAnimator.SetTrigger(m_iResetTriggerHash);
			m_bTriggered = false;
		}
	}
	
	protected override void GameRestarted()
	{
		base.GameRestarted();
		if(m_bTriggered || m_bAllreadyTriggered)
		{
			m_bTriggered = false;
			m_bAllreadyTriggered = false;
			m_oAnimator.SetTrigger(m_iResetTriggerHash);
		}
	}
}
