/*
 * Runs the final boss fight as a state machine on top of BaseCharacter, with the states Boot,
 * Idle, AttackAndWait and DamageEye. In phase 1 it links callbacks from the rocks component into a
 * loop: rotate, prepare, shoot, wait after the bullet hides, restore, then back to Idle. Each
 * handler unsubscribes itself once it fires. Shooting an eye disables that eye's collider, and
 * this is the only record of the hit. With both eyes shot, phase 2 hands the fight to the head
 * until it is destroyed, then phase 3 runs the crystals until all are gone and a timer kills the
 * boss. Reset and the restart hooks put the music, effects, sub-parts and state machine back at
 * Boot.
 */
using UnityEngine;
using System.Collections;



public class FinalBoss : BaseCharacter
{
	public delegate void FinalBossPhaseEvent(EFinalFightPhase eFinalFightPhase);
	/// <summary>
	/// SetFinalFightPhase raises this with the new phase, including INVALID whenever Boot is
	/// entered.
	/// </summary>
	public event FinalBossPhaseEvent OnFinalFightPhaseChanged;

	public delegate void FinalBossEvent();
	public event FinalBossEvent OnDamageEyeEnter;
	public event FinalBossEvent OnBootEnter;
	public event FinalBossEvent OnDeadBoss;


	[Header("Rocks Correction")]

	[SerializeField]
	private float m_fCorrectionTime = 1.0f;


	[Header("Phases links")]

	[SerializeField]
	private FinalBoss_Rocks m_oFinalBoss_Rocks;

	[SerializeField]
	private FinalBoss_Head m_oFinalBoss_Head;

	[SerializeField]
	private FinalBoss_Crystals m_oFinalBoss_Crystals;


	/// <summary>
	/// Wait times used after a rock bullet hides while neither eye is shot, taken in order and
	/// wrapping back to the start; it must hold at least one entry, since index 0 is read directly.
	/// </summary>
	[SerializeField]
	private float[] m_fTimeWaitAfterRockBulletHideTwoEyes;

	/// <summary>
	/// Same as the two-eye array but used while exactly one eye is shot; both arrays share a single
	/// index, which DamageEye_Enter resets to 0.
	/// </summary>
	[SerializeField]
	private float[] m_fTimeWaitAfterRockBulletHideOneEyes;

	[SerializeField]
	private SpawnPoint m_oFinalBossSpawnPoint;


	[Header("FX")]

	[SerializeField]
	private ParticleSystem m_psLeftEye;
	[SerializeField]
	private ParticleSystem m_psRightEye;

	[SerializeField]
	private ParticleSystem m_psLeftEyeComb;
	[SerializeField]
	private ParticleSystem m_psRightEyeComb;


	[Header("Time Settings")]

	[SerializeField]
	private float m_fDelayBeforeDie = 5.0f;
	[SerializeField]
	private float m_fTimeBeforeFirstAttack = 5.0f;
	[SerializeField]
	private float m_fTimeBeforeAttack = 5.0f;


	[Header("General Links")]

	[SerializeField]
	private GameObject m_oLeftEye;

	[SerializeField]
	private GameObject m_oRightEye;

	[SerializeField]
	private FinalBoss_Animation m_oFinalBoss_Animation;

	[SerializeField]
	private FinalBossActivateTrigger m_oFinalBossActivateTrigger;

	[SerializeField]
	private PuzzleCore m_oPuzzleCore;

	[SerializeField]
	private FinalBossStartTrigger m_oFinalBossStartTrigger;

	[SerializeField]
	private Animation m_oFinalBossRocksAnim;

	[SerializeField]
	private bool m_bDebug;

	
	[Header("Sound")]

	[SerializeField]
	private string m_sSound_sfx_boss_phase1_idle = "sfx_boss_phase1_idle";

	[SerializeField]
	private string m_sSound_sfx_boss_phase2_idle = "sfx_boss_phase2_idle";

	[SerializeField]
	private string m_sSound_sfx_boss_phase3_idle = "sfx_boss_phase3_idle";
	
	[SerializeField]
	private string m_sSound_sfx_boss_phase1_rock_charge = "sfx_boss_phase1_rock_charge";

	[SerializeField]
	private string m_sSound_sfx_boss_phase1_hit = "sfx_boss_phase1_hit";

	[SerializeField]
	private string m_sSound_sfx_boss_phase1_blind = "sfx_boss_phase1_blind";

	[SerializeField]
	private string m_sSound_sfx_boss_phase3_die = "sfx_boss_phase3_die";
	
	[SerializeField]
	private string m_sSound_mx_boss = "mx_boss";
	
	/// <summary>
	/// Pitch passed with the boss music once the head is ready to attack in phase 2; the crystals'
	/// pitch below is used in phase 3.
	/// </summary>
	[SerializeField]
	private float m_fPitchAudioClipBoss2 = 1.1892f;
	
	[SerializeField]
	private float m_fPitchAudioClipBoss3 = 1.2599f;


	/// <summary>
	/// Animator behaviour whose OnIdleEnterState event tells the boss when the idle animation has
	/// been entered.
	/// </summary>
	private FinalBoss_IdleResetBool m_oFinalBoss_IdleResetBool;

	/// <summary>
	/// An eye's collider being disabled is what IsLeftEyeShot and IsRightEyeShot report as shot, so
	/// Reset re-enables both.
	/// </summary>
	private Collider m_oLeftEyeCollider;
	private Collider m_oRightEyeCollider;

	/// <summary>
	/// Picks the longer first delay in CheckPrepareForAttack; the activate trigger reads it, and
	/// WaitAndThenPrepareForAttack clears it.
	/// </summary>
	private bool m_bFirstAttack = true;

	private bool m_bFinalBossActive;

	/// <summary>
	/// One-shot flag set just before leaving DamageEye through the animator's idle; the
	/// IgnoreIdleEventForAnimation getter returns it and clears it.
	/// </summary>
	private bool m_bIgnoreIdleEventForAnimation;

	/// <summary>
	/// True until the first Idle exit; while set, Boot_Exit defers rock activation to the
	/// animator's idle and Idle_Enter schedules no attack, leaving the first attack to the
	/// coroutine.
	/// </summary>
	private bool m_bStart = true;
	/// <summary>
	/// Holds WaitAndThenPrepareForAttack until the rocks correction blend in Update completes.
	/// </summary>
	private bool m_bWaitForCorrection = true;
	
	private bool m_bCorrectRocks;
	
	private Transform m_trInitFinalBossRocksParent;

	private int m_iWaitAfterRockBulletHideIndex;

	/// <summary>
	/// One timer serves the pre-attack delay, the wait after a bullet hides, and the delay before
	/// death; ShotEye and Reset discard whatever it is counting.
	/// </summary>
	private Timer m_oBeforeAttackAndWaitAndDeadTimer;
	private EFinalFightPhase m_eFFP = EFinalFightPhase.INVALID;
	
	private Quaternion m_qInitFinalBoss_Rocks_LocalRotation;
	private Vector3 m_v3InitFinalBoss_Rocks_LocalPosition;
	
	/// <summary>
	/// Start pose of the correction blend, snapshotted in Activated after the rocks are reparented.
	/// </summary>
	private Quaternion m_qCurrentFinalBoss_Rocks_LocalRotation;
	private Vector3 m_v3CurrentFinalBoss_Rocks_LocalPosition;
	private float m_fCurrentFinalBoss_RocksTime;
	
	#region States name
	
	// Oth others are managed in BaseCharacter
	private const string m_ksFSM_AttackAndWait = "AttackAndWait";
	private const string m_ksFSM_DamageEye = "DamageEye";
	
	#endregion


	private AudioFade m_AudioFade_sfx_boss_phase1_idle;
	private AudioFade m_AudioFade_sfx_boss_phase2_idle;
	private AudioFade m_AudioFade_sfx_boss_phase3_idle;


	/// <summary>
	/// Captures the rocks' original parent and local pose before Start reparents them under the
	/// boss; these are the blend target in Update and the parent restored in Activated,
	/// DamageEye_Exit and Reset.
	/// </summary>
	protected override void Awake()
	{
		if (m_oKeeper == null) m_oKeeper = FindObjectOfType<Keeper>();

		m_oMovement = gameObject.GetComponentInChildren<BaseMovement>();

		m_oDeadTimer = gameObject.AddComponent<Timer>();
		m_oFallTimer = gameObject.AddComponent<Timer>();

		m_trInitFinalBossRocksParent = m_oFinalBoss_Rocks.transform.parent;
		
		m_qInitFinalBoss_Rocks_LocalRotation = m_oFinalBoss_Rocks.transform.localRotation;
		m_v3InitFinalBoss_Rocks_LocalPosition = m_oFinalBoss_Rocks.transform.localPosition;
		m_oFinalBossRocksAnim.Sample();
		m_oFinalBossRocksAnim.Stop();
		m_oBeforeAttackAndWaitAndDeadTimer = gameObject.AddComponent<Timer>();

		m_oFinalBoss_IdleResetBool = m_oFinalBoss_Animation.GetBehaviour<FinalBoss_IdleResetBool>();

		m_oLeftEyeCollider = m_oLeftEye.GetComponent<Collider>();
		m_oRightEyeCollider = m_oRightEye.GetComponent<Collider>();


		m_AudioFade_sfx_boss_phase1_idle = gameObject.AddComponent<AudioFade>();
		m_AudioFade_sfx_boss_phase2_idle = gameObject.AddComponent<AudioFade>();
		m_AudioFade_sfx_boss_phase3_idle = gameObject.AddComponent<AudioFade>();
	}

	protected override void Start()
	{
		base.Start();

		// Keeps the rocks moving with the boss until Activated or DamageEye_Exit hands them back
		// to their original parent.
		m_oFinalBoss_Rocks.transform.parent = transform;
	}


	protected override void OnEnable()
	{
		base.OnEnable();

		// Subscribed only while enabled, so the music fade on ascension cannot fire on a disabled
		// boss.
		m_oPuzzleCore.OnAscensionToFinalBossArea += FadeOutLevelMusic;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		m_oPuzzleCore.OnAscensionToFinalBossArea -= FadeOutLevelMusic;
	}

	protected override void Update()
	{
		base.Update();

		// Example: with a correction time of 1.0 and 0.25 s accumulated, the rocks sit a quarter
		// of the way to the initial pose; once the ratio reaches 1 it is clamped, and both flags
		// clear, releasing the waiting coroutine.
		if (m_bCorrectRocks)
		{
			m_fCurrentFinalBoss_RocksTime += Time.deltaTime;

			float fPercentage = m_fCurrentFinalBoss_RocksTime / m_fCorrectionTime;

			if (fPercentage >= 1.0f)
			{
				fPercentage = 1.0f;
				m_bCorrectRocks = false;
				m_bWaitForCorrection = false;
			}

			m_oFinalBoss_Rocks.transform.localRotation = Quaternion.Lerp(m_qCurrentFinalBoss_Rocks_LocalRotation, m_qInitFinalBoss_Rocks_LocalRotation, fPercentage);
			m_oFinalBoss_Rocks.transform.localPosition = Vector3.Lerp(m_v3CurrentFinalBoss_Rocks_LocalPosition, m_v3InitFinalBoss_Rocks_LocalPosition, fPercentage);
		}
	}
	
	protected override void GameRestarted()
	{
		base.GameRestarted();

		// Reset runs first because it checks for the DamageEye state to drop that state's idle
		// subscription, which it can only do before the jump back to Boot.
		Reset();

		DeactivateFinalBossAndResetToBoot();
	}

	protected override void RestoreLastSpawnPointState()
	{
		base.RestoreLastSpawnPointState();

		Reset();
		DeactivateFinalBossAndResetToBoot();
	}

	/// <summary>
	/// Boot has no incoming transition and DamageEye cannot go to AttackAndWait; the only way back
	/// to Boot is ResetAndGoToState.
	/// </summary>
	protected override void CreateFSM()
	{
		AddState(m_csFSM_Boot, Boot_Enter, Boot_Update, Boot_Exit);
		AddState(m_csFSM_Idle, Idle_Enter, Idle_Update, Idle_Exit);

		AddState(m_ksFSM_AttackAndWait, AttackAndWait_Enter);
		AddState(m_ksFSM_DamageEye, DamageEye_Enter, null, DamageEye_Exit);

		// Direct
		AddTransition(m_csFSM_Boot, m_csFSM_Idle);
		AddTransition(m_csFSM_Idle, m_ksFSM_AttackAndWait);
		AddTransition(m_csFSM_Idle, m_ksFSM_DamageEye);

		// Reverse
		AddTransition(m_ksFSM_AttackAndWait, m_csFSM_Idle);
		AddTransition(m_ksFSM_AttackAndWait, m_ksFSM_DamageEye);
		AddTransition(m_ksFSM_DamageEye, m_csFSM_Idle);

		SetEntryState(m_csFSM_Boot);
	}

	protected override void Activate()
	{
		// Pausing and resuming apply only once the fight is active, so timers and particles are
		// not touched before ActivateFinalBoss.
		if (m_bFinalBossActive)
		{
			base.Activate();
			
			if (m_oBeforeAttackAndWaitAndDeadTimer.IsPaused) m_oBeforeAttackAndWaitAndDeadTimer.UnPause();
			
			if (m_oDeadTimer.IsPaused) m_oDeadTimer.UnPause();
			
			if (m_oFallTimer.IsPaused) m_oFallTimer.UnPause();

			if (m_psRightEyeComb.isPaused) m_psRightEyeComb.Play();
			if (m_psLeftEyeComb.isPaused) m_psLeftEyeComb.Play();

			if (m_psRightEye.isPaused) m_psRightEye.Play();
			if (m_psLeftEye.isPaused) m_psLeftEye.Play();
		}
	}
	
	protected override void Deactivate()
	{
		if (m_bFinalBossActive)
		{
			base.Deactivate();
			
			if (m_oBeforeAttackAndWaitAndDeadTimer.IsRunning) m_oBeforeAttackAndWaitAndDeadTimer.Pause();
			
			if (m_oDeadTimer.IsRunning) m_oDeadTimer.Pause();
			
			if (m_oFallTimer.IsRunning) m_oFallTimer.Pause();

			if (m_psRightEyeComb.isPlaying) m_psRightEyeComb.Pause();
			if (m_psLeftEyeComb.isPlaying) m_psLeftEyeComb.Pause();
			
			if (m_psRightEye.isPlaying) m_psRightEye.Pause();
			if (m_psLeftEye.isPlaying) m_psLeftEye.Pause();
		}
	}

	protected override void Boot_Enter()
	{
		base.Boot_Enter();
		
		SetFinalFightPhase(EFinalFightPhase.INVALID);

		if (OnBootEnter != null) OnBootEnter();

		// When the start cinematic has already played, as on a restore past it, the boss
		// reactivates right away and leaves Boot.
		if (m_oFinalBossStartTrigger.IsStartCinematicPlayed) ActivateFinalBoss();
	}


	private void FadeOutLevelMusic()
	{
		GameManager.FadeOutLevelMusic();
	}

	protected override void Boot_Exit()
	{
		base.Boot_Exit();

		SetFinalFightPhase(EFinalFightPhase.PHASE1);
		
		// On the first run the rocks start only when the animator reaches idle; the handler then
		// removes itself.
		if (!m_bStart)
		{
			m_oFinalBoss_Rocks.Activate();
		}
		else
		{
			m_oFinalBoss_IdleResetBool.OnIdleEnterState += ActivateFinalBossRocksAfterStart;
		}

		m_AudioFade_sfx_boss_phase1_idle.PlayAndFadeIn(m_sSound_sfx_boss_phase1_idle, transform.position);
	}
	
	private void ActivateFinalBossRocksAfterStart()
	{
		m_oFinalBoss_IdleResetBool.OnIdleEnterState -= ActivateFinalBossRocksAfterStart;
		
		m_oFinalBoss_Rocks.Activate();
	}

	protected override void Idle_Enter()
	{
		base.Idle_Enter();
		
		// An attack is scheduled only in phase 1 after the first idle and while at least one eye
		// remains, so phases 2 and 3 idle without rock attacks.
		if (!m_bStart && m_eFFP == EFinalFightPhase.PHASE1)
		{
			if (!IsLeftEyeShot || !IsRightEyeShot) CheckPrepareForAttack();
		}
	}
	
	protected override void Idle_Exit()
	{
		base.Idle_Exit();

		m_bStart = false;
	}
	
	private void AttackAndWait_Enter()
	{
		// Start of the attack loop: OnShoot leads to Shoot, which waits for OnRockBulletHide, then
		// a timed wait, then a bullet restore, then Idle, whose Idle_Enter schedules the next
		// attack.
		m_oFinalBoss_Rocks.OnShoot += Shoot;
		
		m_oFinalBoss_Rocks.MoveAndShootRock();

		AudioManager.Play3DSound(m_sSound_sfx_boss_phase1_rock_charge, transform);
	}
	
	private void Shoot()
	{
		m_oFinalBoss_Rocks.OnShoot -= Shoot;

		m_oFinalBoss_Rocks.OnRockBulletHide += StartTimerForWaitAfterRockBulletHide;
	}
	
	private void StartTimerForWaitAfterRockBulletHide()
	{
		m_oFinalBoss_Rocks.OnRockBulletHide -= StartTimerForWaitAfterRockBulletHide;

		float fWaitTime = 0.0f;

		// Example: with a two-eye array of two entries, successive hides use index 0, then 1, then
		// wrap to 0. When both eyes are shot, neither branch runs and the wait is 0.
		if (!IsLeftEyeShot && !IsRightEyeShot)
		{
			fWaitTime = m_fTimeWaitAfterRockBulletHideTwoEyes[m_iWaitAfterRockBulletHideIndex];
			m_iWaitAfterRockBulletHideIndex++;

			if (m_iWaitAfterRockBulletHideIndex == m_fTimeWaitAfterRockBulletHideTwoEyes.Length) ResetWaitAfterRockBulletHideIndex();
		}
		else if ((IsLeftEyeShot && !IsRightEyeShot) || (!IsLeftEyeShot && IsRightEyeShot))
		{
			fWaitTime = m_fTimeWaitAfterRockBulletHideOneEyes[m_iWaitAfterRockBulletHideIndex];
			m_iWaitAfterRockBulletHideIndex++;
			
			if (m_iWaitAfterRockBulletHideIndex == m_fTimeWaitAfterRockBulletHideOneEyes.Length) ResetWaitAfterRockBulletHideIndex();
		}

		m_oBeforeAttackAndWaitAndDeadTimer.Start(fWaitTime, CheckIfRockBulletIsRestored);
	}
	
	private void DamageEye_Enter()
	{
		// Restarting the index means the waits after a hit are taken from the start of whichever
		// array now applies.
		ResetWaitAfterRockBulletHideIndex();

		// Desactivation of the final boss rocks
		m_oFinalBoss_Rocks.transform.parent = transform;
		m_oFinalBoss_Rocks.Deactivate(false);

		// To see the good animation
		if (IsLeftEyeShot && IsRightEyeShot)
		{
			SetFinalFightPhase(EFinalFightPhase.PHASE2);

			AudioManager.Play3DSound(m_sSound_sfx_boss_phase1_blind, transform);
			m_AudioFade_sfx_boss_phase2_idle.PlayAndFadeIn(m_sSound_sfx_boss_phase2_idle, transform.position, 0.5f);
			GameManager.FadeOutLevelMusic();
		}
		else AudioManager.Play3DSound(m_sSound_sfx_boss_phase1_hit, transform);

		// DamageEye is left only when the animator next enters idle; DamageEye_Exit or Reset
		// removes this subscription.
		m_oFinalBoss_IdleResetBool.OnIdleEnterState += IdleFromDamageEye;

		if (OnDamageEyeEnter != null) OnDamageEyeEnter();

		m_AudioFade_sfx_boss_phase1_idle.FadeOutAndStop();
	}
	
	private void IdleFromDamageEye()
	{
		m_bIgnoreIdleEventForAnimation = true;
		
		Idle();
	}
	
	private void DamageEye_Exit()
	{
		m_oFinalBoss_IdleResetBool.OnIdleEnterState -= IdleFromDamageEye;
		
		// Reactivation of the rock bullet if at least a eye hadn't been shot
		if (!IsLeftEyeShot || !IsRightEyeShot)
		{
			m_oFinalBoss_Rocks.Activate();
			m_AudioFade_sfx_boss_phase1_idle.PlayAndFadeIn(m_sSound_sfx_boss_phase1_idle, transform.position, 0.5f);
			m_oFinalBoss_Rocks.transform.parent = m_trInitFinalBossRocksParent;
		}


		// With both eyes shot the rock bullets are hidden and the fight passes to the head, whose
		// events drive phase 2 and its end.
		if (IsLeftEyeShot && IsRightEyeShot)
		{
			m_oFinalBoss_Rocks.SetRockBulletsActive(false);
			
			// et maintenant on passe en phase 2 avec la destruction de la tête
			m_oFinalBoss_Head.OnDestroy += HeadDestroyed;
			m_oFinalBoss_Head.OnReadyToAttack += HeadReadyToAttack;

			m_oFinalBoss_Head.PrepareToAttack(transform);
		}
	}

	private void HeadReadyToAttack()
	{
		m_oFinalBoss_Head.OnReadyToAttack -= HeadReadyToAttack;
		
		PlayMXBossAndSetPitch(m_fPitchAudioClipBoss2);
	}

	private void HeadDestroyed()
	{
		m_oFinalBoss_Head.OnDestroy -= HeadDestroyed;

		// Phase 3 starts here: the crystals are parented to the boss and activated, and their
		// events later trigger the phase 3 music and the death.
		m_oFinalBoss_Head.DeactivateBouncing();

		// c'est la phase 3, boulet drop et destruction de crystal jusqu'à la win
		SetFinalFightPhase(EFinalFightPhase.PHASE3);
		
		m_oFinalBoss_Animation.Idle();
		m_oFinalBoss_Crystals.transform.parent = transform;
		m_oFinalBoss_Crystals.OnAllCrystalsDestroy += CrystalsDestroyed;
		m_oFinalBoss_Crystals.OnReadyToAttack += CrystalsReadyToAttack;
		m_oFinalBoss_Crystals.Activate();

		m_AudioFade_sfx_boss_phase2_idle.FadeOutAndStop();
		
		m_AudioFade_sfx_boss_phase3_idle.PlayAndFadeIn(m_sSound_sfx_boss_phase3_idle, transform.position, 0.5f);
		GameManager.FadeOutLevelMusic();
	}

	private void CrystalsReadyToAttack()
	{
		m_oFinalBoss_Crystals.OnReadyToAttack -= CrystalsReadyToAttack;
		
		PlayMXBossAndSetPitch(m_fPitchAudioClipBoss3);
	}

	private void CrystalsDestroyed()
	{
		m_oFinalBoss_Crystals.OnAllCrystalsDestroy -= CrystalsDestroyed;

		m_AudioFade_sfx_boss_phase3_idle.FadeOutAndStop(3.0f);

		// Death is delayed by the configured time on the shared timer while the phase 3 idle sound
		// fades out over 3 seconds.
		m_oBeforeAttackAndWaitAndDeadTimer.Start(m_fDelayBeforeDie, DeadBoss);
	}

	private void PlayMXBossAndSetPitch(float fPitch)
	{
		GameManager.SetAndPlayCurrentLevelMusic(m_sSound_mx_boss, fPitch);
	}

	private void DeadBoss()
	{
		GameManager.FadeOutLevelMusic();

		Die(false);

		if (OnDeadBoss != null) OnDeadBoss();

		AudioManager.Play3DSound(m_sSound_sfx_boss_phase3_die, transform);
	}

	private void CheckIfRockBulletIsRestored()
	{
		// On ne restore pas les rocbbullet si on est déjà mort
		if (TrampController.IsDead) return;

		m_oFinalBoss_Rocks.OnRestoreRockBullet += ReadyForIdle;
		m_oFinalBoss_Rocks.RestoreRockBullet();
	}

	private void ReadyForIdle()
	{
		m_oFinalBoss_Rocks.OnRestoreRockBullet -= ReadyForIdle;

		Idle();
	}

	private void PrepareForAttack()
	{
		m_oFinalBoss_Rocks.OnStopRotate += ReadyForAttack;
		
		m_oFinalBoss_Rocks.PrepareToAttack();
	}

	private void ReadyForAttack()
	{
		m_oFinalBoss_Rocks.OnStopRotate -= ReadyForAttack;

		AttackAndWait();
	}

	private void SetFinalFightPhase(EFinalFightPhase eFinalFightPhase)
	{
		m_eFFP = eFinalFightPhase;
		
		if (OnFinalFightPhaseChanged != null) OnFinalFightPhaseChanged(m_eFFP);
	}

	#region Public Methods

	public void Idle()
	{
		GoToState(m_csFSM_Idle);
	}
	
	private void AttackAndWait()
	{
		GoToState(m_ksFSM_AttackAndWait);
	}
	
	private void DamageEye()
	{
		GoToState(m_ksFSM_DamageEye);
	}

	/// <summary>
	/// Passing false leaves the boss in Boot after activation; the eye particles start in either
	/// case.
	/// </summary>
	public void ActivateFinalBoss(bool bCheckIdleTrigger = true)
	{
		GameManager.EnableFinalBossAudio(true);
		PlayMXBossAndSetPitch(1f);
		
		m_bFinalBossActive = true;

		// Activate is guarded by the active flag, so the flag must be set first for this call to
		// have any effect.
		if (!IsActiveCharacter) Activate();
		
		if (bCheckIdleTrigger && IsInState(m_csFSM_Boot)) Idle();

		m_psLeftEye.Play();
		m_psRightEye.Play();
	}
	
	#endregion Public Methods


	#region Private Methods

	private void ResetWaitAfterRockBulletHideIndex()
	{
		m_iWaitAfterRockBulletHideIndex = 0;
	}

	private void Reset()
	{
		StopAllCoroutines();

		m_AudioFade_sfx_boss_phase1_idle.FadeOutAndStop(0.0f);
		m_AudioFade_sfx_boss_phase2_idle.FadeOutAndStop(0.0f);
		m_AudioFade_sfx_boss_phase3_idle.FadeOutAndStop(0.0f);
		// When the respawn was at the boss's own spawn point, boss audio stays enabled and only
		// the music fades; otherwise the default level music returns.
		if (RespawnManager.LastSpawnPointFired != m_oFinalBossSpawnPoint)
		{
			GameManager.EnableFinalBossAudio(false);

			GameManager.RestorDefaultLevleMusic();
		}
		else
		{
			GameManager.FadeOutLevelMusic();
		}

		ResetWaitAfterRockBulletHideIndex();

		m_oFinalBoss_Rocks.SetRockBulletsActive(true);

		// On reparente pour la restoration sinon c'est backsnap et setposition pour la cinématique qui a été effacé
		if (m_oFinalBossStartTrigger.IsStartCinematicPlayed)
		{
			m_oFinalBoss_Rocks.transform.parent = m_trInitFinalBossRocksParent;

			m_oFinalBoss_Rocks.Reset(true);
		}
		else
		{
			m_oFinalBoss_Rocks.transform.parent = transform;

			m_bWaitForCorrection = true;
			m_bCorrectRocks = false;
		}

		m_oFinalBoss_Head.Reset();
		m_oFinalBoss_Crystals.Reset();

		// FX
		m_psLeftEye.Stop();
		m_psLeftEye.Clear();

		m_psRightEye.Stop();
		m_psRightEye.Clear();

		m_psLeftEyeComb.Stop();
		m_psLeftEyeComb.Clear();

		m_psRightEyeComb.Stop();
		m_psRightEyeComb.Clear();


		// ACTIVATE ALL LASER
		m_oLeftEyeCollider.enabled = true;
		m_oRightEyeCollider.enabled = true;
		
		m_bFirstAttack = true;

		m_bStart = true;

		m_bIgnoreIdleEventForAnimation = false;

		m_oBeforeAttackAndWaitAndDeadTimer.Discard();

		// Drops the idle subscription made in DamageEye_Enter when the reset happens partway
		// through the damage state.
		if (IsInState(m_ksFSM_DamageEye)) m_oFinalBoss_IdleResetBool.OnIdleEnterState -= IdleFromDamageEye;
	}

	/// <summary>
	/// Reparenting keeps the rocks' world pose, so their local pose changes; that local pose is
	/// snapshotted as the blend start, and Update eases it back to the initial local pose.
	/// </summary>
	public void Activated()
	{
		m_oFinalBoss_Rocks.transform.parent = m_trInitFinalBossRocksParent;

		m_qCurrentFinalBoss_Rocks_LocalRotation = m_oFinalBoss_Rocks.transform.localRotation;
		m_v3CurrentFinalBoss_Rocks_LocalPosition = m_oFinalBoss_Rocks.transform.localPosition;
		
		m_bCorrectRocks = true;
	}

	/// <summary>
	/// Polls every frame until the correction finishes, then schedules the first attack, starts the
	/// boss music if it is not already playing, and clears the first-attack flag.
	/// </summary>
	public IEnumerator WaitAndThenPrepareForAttack()
	{
		while (m_bWaitForCorrection) yield return null;

		CheckPrepareForAttack();

		GameManager.EnableFinalBossAudio(true);
		
		// Si la cinématique n'est pas jouée on lance le thème du boss en même temps que l'entrée dans la phase 1
		if (!AudioManager.IsPlaying(m_sSound_mx_boss)) PlayMXBossAndSetPitch(1.0f);
		
		m_bFirstAttack = false;
	}

	private void CheckPrepareForAttack()
	{
		m_oFinalBoss_Rocks.StartRotate();

		// The first attack waits the first-attack delay; every later one waits the regular delay,
		// then rotation stops and AttackAndWait is entered.
		m_oBeforeAttackAndWaitAndDeadTimer.Start(m_bFirstAttack ? m_fTimeBeforeFirstAttack : m_fTimeBeforeAttack, PrepareForAttack);
	}

	private void DeactivateFinalBossAndResetToBoot()
	{
		m_bFinalBossActive = false;

		// The jump to Boot is skipped when the boss is already there, so Boot_Enter does not run
		// twice.
		if (!IsInState(m_csFSM_Boot)) ResetAndGoToState(m_csFSM_Boot);
	}

	#endregion Private Methods

	#region Accessors

	public void ShotEye(GameObject oEye)
	{
		// Hits are ignored during DamageEye or a transition. Any accepted hit discards the pending
		// timer and enters DamageEye, but only a matching eye has its collider disabled and its
		// effects switched.
		if (!IsInState(m_ksFSM_DamageEye) && !IsInTransition())
		{
			if (oEye == m_oLeftEye)
			{
				m_oLeftEyeCollider.enabled = false;

				m_psLeftEye.Stop();
				m_psLeftEyeComb.Play();
			}
			else if (oEye == m_oRightEye)
			{
				m_oRightEyeCollider.enabled = false;
				
				m_psRightEye.Stop();
				m_psRightEyeComb.Play();
			}

			m_oBeforeAttackAndWaitAndDeadTimer.Discard();

			DamageEye();
		}
	}

	public bool IsEyeShot(GameObject oEye)
	{
		if (oEye == m_oLeftEye) return IsLeftEyeShot;
		if (oEye == m_oRightEye) return IsRightEyeShot;
		
		return false;
	}

	public bool IsLeftEyeShot
	{
		get { return !m_oLeftEyeCollider.enabled; }
	}

	public bool IsRightEyeShot
	{
		get { return !m_oRightEyeCollider.enabled; }
	}

	public EFinalFightPhase FinalFightPhase
	{
		get { return m_eFFP; }
	}

	public bool IsFinalBossActive
	{
		get { return m_bFinalBossActive; }
	}

	public bool IsFirstAttack
	{
		get { return m_bFirstAttack; }
	}

	/// <summary>
	/// Read-once: the first read after the flag is set returns true and clears it, and later reads
	/// return false.
	/// </summary>
	public bool IgnoreIdleEventForAnimation
	{
		get
		{
			if (m_bIgnoreIdleEventForAnimation)
			{
				m_bIgnoreIdleEventForAnimation = false;

				return true;
			}

			return false;
		}
	}

	#endregion Accessors
}
