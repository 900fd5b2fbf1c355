/*
 * Runs the final boss's crystal phase. Three crystal lasers move to start points and then onto
 * objects that circle a shared iTween path. After a set number of laps, one or two of them leave
 * the path to attack. Each step waits on laser callbacks (OnMovedToPoint, OnFinishedShootSequence,
 * OnDestroy), which bump a shared counter; when IsEventsCountFinished is met the next step runs,
 * sometimes after a Timer delay. While active, unpaused and spinning, Update advances the lap
 * clock, blends lap time and side offsets after a phase change, places the path objects and checks
 * the lap limit. Destroying crystals steps the phase from three to two to one, and losing the last
 * raises OnAllCrystalsDestroy; Reset, which Awake also calls, clears both events' subscribers.
 */
using UnityEngine;

public class FinalBoss_Crystals : GameComponent 
{
	#region delegates and events

	/// <summary>
	/// Parameterless callback type shared by both events below.
	/// </summary>
	public delegate void FinalBoss_CrystalEvent();
	/// <summary>
	/// Raised from CrystalDestroyed when no crystal remains: in the two-crystal phase once both
	/// side lasers are destroyed, or on any destruction in the one-crystal phase.
	/// </summary>
	public event FinalBoss_CrystalEvent OnAllCrystalsDestroy;
	/// <summary>
	/// Raised at the end of StartSpinning, when the crystals begin circling the path.
	/// </summary>
	public event FinalBoss_CrystalEvent OnReadyToAttack;
	
	#endregion // delegates and events
	
	#region variables
	
	//GameObjects
	[SerializeField]
	FinalBoss m_oFinalBoss;

	/// <summary>
	/// Crystal model animations: Crystal2 goes with the central laser, 1L with the left and 1R with
	/// the right. Each plays an Open clip when its laser starts attacking and a Loop clip while it
	/// circles.
	/// </summary>
	[SerializeField]
	Animation m_oCrystal1LAnimation;
	[SerializeField]
	Animation m_oCrystal2Animation;
	[SerializeField]
	Animation m_oCrystal1RAnimation;

	//transform[]
	[SerializeField]
	Transform[] m_atrPath;

	//custom types
	[SerializeField]
	FinalBoss_CrystalLaser m_oFinalBoss_CentralCrystalLaser;
	[SerializeField]
	FinalBoss_CrystalLaser m_oFinalBoss_LeftCrystalLaser;
	[SerializeField]
	FinalBoss_CrystalLaser m_oFinalBoss_RightCrystalLaser;

	//GameObject
	[SerializeField]
	GameObject m_oPointOnPathCentral;
	[SerializeField]
	GameObject m_oPointOnPathLeft;
	[SerializeField]
	GameObject m_oPointOnPathRight;

	/// <summary>
	/// Points each laser flies to first on Activate; CrystalLaserMoved treats an arrival at any of
	/// them as an initial arrival.
	/// </summary>
	[SerializeField]
	GameObject m_oInitPointCentral;
	[SerializeField]
	GameObject m_oInitPointLeft;
	[SerializeField]
	GameObject m_oInitPointRight;

	/// <summary>
	/// Attack destinations: one for the central laser in the three-crystal phase, a pair for the
	/// side lasers in the two-crystal phase, and one shared by whichever side laser survives into
	/// the one-crystal phase.
	/// </summary>
	[SerializeField]
	GameObject m_o3CrystalAttackPoint;
	[SerializeField]
	GameObject m_o2CrystalAttackPointOnLeft;
	[SerializeField]
	GameObject m_o2CrystalAttackPointOnRight;
	[SerializeField]
	GameObject m_o1CrystalAttackPoint;

	//bools
	bool m_bActive = false;
	/// <summary>
	/// Set by StartSpinning; Update moves the path objects and counts laps only while this is true,
	/// and CrystalLaserMoved uses it to tell the first arrival on the path from later ones.
	/// </summary>
	bool m_bRotating = false;
	/// <summary>
	/// True from MoveToAttackPointAndParentTo until the shot ends or the central crystal is
	/// destroyed; keeps CheckLoop from starting a second attack.
	/// </summary>
	bool m_bAttack = false;
	/// <summary>
	/// While true, ChangePercOnPath blends the side offsets toward their two-crystal values.
	/// </summary>
	bool m_bChangePercOnPath = false;

	//float
	[SerializeField]
	float m_fTimeWaitBeforeMoveToSpinningPos = 2.0f;
	/// <summary>
	/// Delay between arriving on the path points and StartSpinning; the field above is the delay
	/// before MoveToSpinningPos.
	/// </summary>
	[SerializeField]
	float m_fTimeWaitBeforeStartSpinning = 2.0f;
	/// <summary>
	/// Path offsets are fractions of the whole path, 0 to 1, added to the lap fraction in
	/// PutOnPath.
	/// </summary>
	[SerializeField]
	float m_fInitCentralCrystalPercOnPathFor3CrystalsPhase = 0.0f;
	/// <summary>
	/// Seconds per lap in each phase; on a phase change the lap time is blended from old to new
	/// over m_fTimeChangeTimeCrystalsLoop seconds.
	/// </summary>
	[SerializeField]
	float m_fTime3CrystalsLoop = 15.0f;
	[SerializeField]
	float m_fTime2CrystalsLoop = 13.0f;
	[SerializeField]
	float m_fTime1CrystalLoop = 10.0f;  
	[SerializeField]
	float m_fTimeChangeTimeCrystalsLoop = 2.0f;
	/// <summary>
	/// Laps before the first attack, then before each attack in the three-, two- and one-crystal
	/// phases; CheckLoop compares these for equality.
	/// </summary>
	[SerializeField]
	int m_iFirstLoopBeforeAttackCount = 3;
	[SerializeField]
	int m_i3CrystalsLoopBeforeAttackCount = 3;
	[SerializeField]
	int m_i2CrystalsLoopBeforeAttackCount = 3;
	[SerializeField]
	int m_i1CrystalsLoopBeforeAttackCount = 3;
	/// <summary>
	/// With the defaults, side offsets start at 0.6 and 0.4 and are blended to 0.75 and 0.25 in the
	/// two-crystal phase, putting the two survivors half a path apart.
	/// </summary>
	[SerializeField]
	float m_fInitLeftCrystalPercOnPathFor3CrystalsPhase = 0.6f;
	[SerializeField]
	float m_fInitRightCrystalPercOnPathFor3CrystalsPhase = 0.4f;
	[SerializeField]
	float m_fLeftCrystalPercOnPathFor2CrystalsPhase = 0.75f;
	[SerializeField]
	float m_fRightCrystalPercOnPathFor2CrystalsPhase = 0.25f;	
	/// <summary>
	/// Seconds elapsed in the current offset blend; SetPhase resets it to zero.
	/// </summary>
	float m_fActualChangePercOnPathLoop = 0.0f;
	[SerializeField]
	float m_fTimeChangePercOnPath = 2.0f;

	//string
	private const string m_ksCrystal2AnimLoop = "Crystals2_Loop";
	private const string m_ksCrystal2AnimOpen = "Crystals2_Open";
	private const string m_ksCrystal1RAnimLoop = "Crystals1R_Loop";
	private const string m_ksCrystal1RAnimOpen = "Crystals1R_Open";
	private const string m_ksCrystal1LAnimLoop = "Crystals1L_Loop";
	private const string m_ksCrystal1LAnimOpen = "Crystals1L_Open";
	
	//timers
	private Timer m_oWaitTimer;

	//int
	int m_iEventsCount = 0;
	/// <summary>
	/// Laps completed since the last reset, checked against m_iActualLoopLimit to trigger an
	/// attack.
	/// </summary>
	int m_iCurrentLoopCount = 0;
	int m_iActualLoopLimit = 0;

	//float
	float m_fActualCentralCrystalPercOnPath = 0.0f;
	float m_fActualLeftCrystalPercOnPath = 0.0f;
	float m_fActualRightCrystalPercOnPath = 0.0f;
	float m_fLoopRatio = 0.0f;
	/// <summary>
	/// Seconds into the current lap, kept below m_fActualTimeLoop by the modulo in PutOnPath.
	/// </summary>
	float m_fCurrentTime = 0.0f;

	/// <summary>
	/// Lap-time blend state: start value, the value PutOnPath uses, target, and elapsed seconds.
	/// </summary>
	float m_fInitTimeLoop = 0.0f;
	float m_fActualTimeLoop = 0.0f;
	float m_fTargetTimeLoop = 0.0f;
	float m_fActualChangeTimeLoop = 0.0f;
	bool m_bChangeTimeLoop = false;

	/// <summary>
	/// Set after an attack ends or the central crystal is destroyed, so the next lap wrap, which
	/// closes a lap already partly run, does not count toward the limit.
	/// </summary>
	bool m_bFinishIncompleteLoop = false;

	[SerializeField]
	string m_sSound_sfx_boss_phase3_crystal_move = "sfx_boss_phase3_crystal_move";

	/// <summary>
	/// Non-null while the move sound started for that crystal in Activate has not been stopped;
	/// checked before each Stop3DSound.
	/// </summary>
	DarkTonic.MasterAudio.PlaySoundResult m_PlaySoundResult_sfx_boss_phase3_crystalCentral_move;
	DarkTonic.MasterAudio.PlaySoundResult m_PlaySoundResult_sfx_boss_phase3_crystalLeft_move;
	DarkTonic.MasterAudio.PlaySoundResult m_PlaySoundResult_sfx_boss_phase3_crystalRight_move;

	//bool
	[SerializeField]
	private bool m_bDebug = false;

	//enum
	private EFinalBossCrystalsPhase m_eFinalBossCrystalsPhase = EFinalBossCrystalsPhase.INVALID;
	
	#endregion // variables
	
	#region properties

	/// <summary>
	/// Callbacks needed to close the current batch: one in the three- and one-crystal phases, two
	/// in the two-crystal phase where both side lasers report, never in INVALID. Both
	/// CrystalLaserMoved and FinishedShootSequence read it.
	/// </summary>
	private bool IsEventsCountFinished
	{
		get
		{
			switch (m_eFinalBossCrystalsPhase)
			{
			case EFinalBossCrystalsPhase.THREE_CRYSTALS:
				return m_iEventsCount == 1;
			case EFinalBossCrystalsPhase.TWO_CRYSTALS:
				return m_iEventsCount == 2;
			case EFinalBossCrystalsPhase.ONE_CRYSTAL:
				return m_iEventsCount == 1;
			default:
				return false;
			}
		}
	}
	
	#endregion //properties

	#region initialization functions

	protected override void Awake()
	{
		base.Awake ();

		// Added at runtime; drives the delayed calls to MoveToSpinningPos and StartSpinning.
		m_oWaitTimer = gameObject.AddComponent<Timer>();
		
		// Reset calls Stop on the three Animation references, so they must be assigned before
		// Awake runs.
		Reset ();
	}

	protected override void OnEnable()
	{
		// Pause handlers are tied to the enabled state, so a disabled object drops out of
		// GameManager's pause events.
		GameManager.OnPause += Pause;
		GameManager.OnUnPause += UnPause;
	}
	
	protected override void OnDisable()
	{
		GameManager.OnPause -= Pause;
		GameManager.OnUnPause -= UnPause;
	}

	#endregion // initialization functions

	#region update functions

	protected override void Update()
	{
		// Nothing moves before StartSpinning or after Deactivate, and pausing freezes both the lap
		// clock and the blends.
		if (m_bActive && !Paused)
		{
			if (m_bRotating)
			{
				// Blends run before PutOnPath so this frame's lap time and offsets are used for
				// placement.
				if (m_bChangeTimeLoop)
				{
					ChangeTimeLoop();
				}
				if (m_bChangePercOnPath)
				{
					ChangePercOnPath();
				}

				PutOnPath();
				// CheckLoop reads the lap count PutOnPath has just updated.
				CheckLoop();
			}
		}
	}

	#endregion // update functions

	#region funcs

	void OnDrawGizmos()
	{
		// Editor preview of the path the crystals circle.
		if (m_atrPath != null && m_atrPath.Length > 0)
		{
			iTween.DrawPath(m_atrPath);
		}
	}

	#endregion // funcs

	#region pause functions

	protected override void Pause()
	{
		base.Pause ();

		// Only a running timer is paused, so UnPause resumes just the delay that was interrupted.
		if (m_oWaitTimer.IsRunning)
		{
			m_oWaitTimer.Pause();
		}
	}
	
	protected override void UnPause()
	{
		base.UnPause ();

		if (m_oWaitTimer.IsPaused)
		{
			m_oWaitTimer.UnPause();
		}
	}
	
	#endregion // pause functions
	
	#region custom functions

	public void Activate()
	{
		m_bActive = true;
		m_bRotating = false;

		// The three-crystal phase sets lap time directly, with no blend.
		SetPhase (EFinalBossCrystalsPhase.THREE_CRYSTALS);

		// The three start-point arrivals reported through CrystalLaserMoved are counted from zero.
		m_iEventsCount = 0;

		m_oFinalBoss_CentralCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
		m_oFinalBoss_LeftCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
		m_oFinalBoss_RightCrystalLaser.OnMovedToPoint += CrystalLaserMoved;

		m_oFinalBoss_CentralCrystalLaser.StartMoveToPointAndParentTo (m_oInitPointCentral.transform, transform);
		m_oFinalBoss_LeftCrystalLaser.StartMoveToPointAndParentTo (m_oInitPointLeft.transform, transform);
		m_oFinalBoss_RightCrystalLaser.StartMoveToPointAndParentTo (m_oInitPointRight.transform, transform);

		// The results are kept so CrystalDestroyed and Reset stop a crystal's move sound only if
		// it was started.
		m_PlaySoundResult_sfx_boss_phase3_crystalCentral_move = AudioManager.PlaySoundAndFollow(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_CentralCrystalLaser.transform);
		m_PlaySoundResult_sfx_boss_phase3_crystalLeft_move = AudioManager.PlaySoundAndFollow(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_LeftCrystalLaser.transform);
		m_PlaySoundResult_sfx_boss_phase3_crystalRight_move = AudioManager.PlaySoundAndFollow(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_RightCrystalLaser.transform);

		m_oFinalBoss_LeftCrystalLaser.PlaySFXGlowShield();
		m_oFinalBoss_RightCrystalLaser.PlaySFXGlowShield();
		m_oFinalBoss_CentralCrystalLaser.PlaySFXGlowShield();
	}

	public void Deactivate()
	{
		m_bActive = false;
	}

	void MoveToAttackPointAndParentTo()
	{
		// The counter is shared, so it is cleared before this batch's arrivals are counted.
		m_iEventsCount = 0;
		// Set before the lasers arrive, because CheckLoop runs every frame while the lap count
		// still equals the limit and would otherwise call this again.
		m_bAttack = true;

		switch (m_eFinalBossCrystalsPhase)
		{
		case EFinalBossCrystalsPhase.THREE_CRYSTALS:
			m_oFinalBoss_CentralCrystalLaser.OnMovedToPoint += CrystalLaserMoved;			
			m_oFinalBoss_CentralCrystalLaser.StartMoveToPointAndParentTo (m_o3CrystalAttackPoint.transform, transform);
			break;
		case EFinalBossCrystalsPhase.TWO_CRYSTALS:
			m_oFinalBoss_LeftCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
			m_oFinalBoss_RightCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
			
			m_oFinalBoss_LeftCrystalLaser.StartMoveToPointAndParentTo(m_o2CrystalAttackPointOnLeft.transform, transform);
			m_oFinalBoss_RightCrystalLaser.StartMoveToPointAndParentTo(m_o2CrystalAttackPointOnRight.transform, transform);
			break;
		// The left laser is preferred; the right one attacks only once the left is destroyed. The
		// same order is used when the shot starts and when it ends.
		case EFinalBossCrystalsPhase.ONE_CRYSTAL:
			if (!m_oFinalBoss_LeftCrystalLaser.IsDestroyed)
			{
				m_oFinalBoss_LeftCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
				m_oFinalBoss_LeftCrystalLaser.StartMoveToPointAndParentTo(m_o1CrystalAttackPoint.transform, transform);
			}
			else if (!m_oFinalBoss_RightCrystalLaser.IsDestroyed)
			{
				m_oFinalBoss_RightCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
				m_oFinalBoss_RightCrystalLaser.StartMoveToPointAndParentTo(m_o1CrystalAttackPoint.transform, transform);
			}
			break;
		}
	}

	/// <summary>
	/// Entering the two- or one-crystal phase starts a lap-time blend from the current value.
	/// Example with defaults: 15 s blends to 13 s over 2 s.
	/// </summary>
	void SetPhase(EFinalBossCrystalsPhase eFBCP)
	{
		switch (eFBCP)
		{
		case EFinalBossCrystalsPhase.THREE_CRYSTALS:
			m_fActualTimeLoop = m_fTime3CrystalsLoop;
			break;
		case EFinalBossCrystalsPhase.TWO_CRYSTALS:
			m_fTargetTimeLoop = m_fTime2CrystalsLoop;
			
			m_fActualChangePercOnPathLoop = 0.0f;
			m_bChangePercOnPath = true;

			m_bChangeTimeLoop = true;
			break;
		case EFinalBossCrystalsPhase.ONE_CRYSTAL:
			m_fTargetTimeLoop = m_fTime1CrystalLoop;
			m_bChangeTimeLoop = true;
			break;
		default:
			Debug.LogError("FinalBossCrystalsPhase error, invalid choose: " + eFBCP.ToString());
			// An invalid phase is logged and the current phase is kept.
			return;
		}
		
		// The blend starts from the lap time in effect now, which may itself be mid-blend.
		if (m_bChangeTimeLoop)
		{
			m_fInitTimeLoop = m_fActualTimeLoop;
			m_fActualChangeTimeLoop = 0.0f;
		}

		m_eFinalBossCrystalsPhase = eFBCP;
	}

	/// <summary>
	/// Handles each OnMovedToPoint arrival. The target point shows which laser arrived and whether
	/// it was an initial move, and the handler is removed from lasers that reached a start or path
	/// point.
	/// </summary>
	void CrystalLaserMoved(Transform trToPoint)
	{
		bool bInit = false;

		if (trToPoint.gameObject == m_oPointOnPathCentral)
		{
			m_oFinalBoss_CentralCrystalLaser.OnMovedToPoint -= CrystalLaserMoved;
		}
		else if (trToPoint.gameObject == m_oPointOnPathLeft)
		{
			m_oFinalBoss_LeftCrystalLaser.OnMovedToPoint -= CrystalLaserMoved;
		}
		else if (trToPoint.gameObject == m_oPointOnPathRight)
		{
			m_oFinalBoss_RightCrystalLaser.OnMovedToPoint -= CrystalLaserMoved;
		}
		else if (trToPoint.gameObject == m_oInitPointCentral)
		{
			m_oFinalBoss_CentralCrystalLaser.OnMovedToPoint -= CrystalLaserMoved;
			bInit = true;
		}
		else if (trToPoint.gameObject == m_oInitPointLeft)
		{
			m_oFinalBoss_LeftCrystalLaser.OnMovedToPoint -= CrystalLaserMoved;
			bInit = true;
		}
		else if (trToPoint.gameObject == m_oInitPointRight)
		{
			m_oFinalBoss_RightCrystalLaser.OnMovedToPoint -= CrystalLaserMoved;
			bInit = true;
		}

		// Every arrival counts toward the current batch, whichever point it was.
		m_iEventsCount++;

		if (IsEventsCountFinished)
		{
			// Branch order matters: a start-point arrival leads to the move onto the path, a path
			// arrival before spinning leads to StartSpinning, and an arrival while attacking fires
			// the laser.
			if (bInit)
			{
				m_oWaitTimer.Start(m_fTimeWaitBeforeMoveToSpinningPos, MoveToSpinningPos, true);
			}
			else if (!m_bRotating)
			{
				m_oWaitTimer.Start(m_fTimeWaitBeforeStartSpinning, StartSpinning, true);
			}
			else if (m_bAttack)
			{
				// Cleared because the same counter next counts OnFinishedShootSequence callbacks.
				m_iEventsCount = 0;

				switch (m_eFinalBossCrystalsPhase)
				{
				case EFinalBossCrystalsPhase.THREE_CRYSTALS:
					// Shot-end and destruction handlers are attached only to the attacking lasers;
					// DeregisterAndDeactivateCrystalLaser removes them again.
					m_oFinalBoss_CentralCrystalLaser.OnFinishedShootSequence += FinishedShootSequence;
					m_oFinalBoss_CentralCrystalLaser.OnDestroy += CrystalDestroyed;
					m_oFinalBoss_CentralCrystalLaser.Activate();
					
					// Rewinding first makes the Open clip replay from its start on every attack.
					m_oCrystal2Animation.Rewind(m_ksCrystal2AnimOpen);				
					m_oCrystal2Animation.CrossFade(m_ksCrystal2AnimOpen);
					break;
				case EFinalBossCrystalsPhase.TWO_CRYSTALS:
					m_oFinalBoss_LeftCrystalLaser.OnFinishedShootSequence += FinishedShootSequence;
					m_oFinalBoss_LeftCrystalLaser.OnDestroy += CrystalDestroyed;
					m_oFinalBoss_RightCrystalLaser.OnFinishedShootSequence += FinishedShootSequence;
					m_oFinalBoss_RightCrystalLaser.OnDestroy += CrystalDestroyed;
					m_oFinalBoss_LeftCrystalLaser.Activate();
					m_oFinalBoss_RightCrystalLaser.Activate();
					
					m_oCrystal1LAnimation.Rewind(m_ksCrystal1LAnimOpen);
					m_oCrystal1RAnimation.Rewind(m_ksCrystal1RAnimOpen);				
					m_oCrystal1LAnimation.CrossFade(m_ksCrystal1LAnimOpen);
					m_oCrystal1RAnimation.CrossFade(m_ksCrystal1RAnimOpen);
					break;
				case EFinalBossCrystalsPhase.ONE_CRYSTAL:
					if (!m_oFinalBoss_LeftCrystalLaser.IsDestroyed)
					{
						m_oFinalBoss_LeftCrystalLaser.OnFinishedShootSequence += FinishedShootSequence;
						m_oFinalBoss_LeftCrystalLaser.OnDestroy += CrystalDestroyed;
						m_oFinalBoss_LeftCrystalLaser.Activate();
						
						m_oCrystal1LAnimation.Rewind(m_ksCrystal1LAnimOpen);
						m_oCrystal1LAnimation.CrossFade(m_ksCrystal1LAnimOpen);
					}
					else if (!m_oFinalBoss_RightCrystalLaser.IsDestroyed)
					{
						m_oFinalBoss_RightCrystalLaser.OnFinishedShootSequence += FinishedShootSequence;
						m_oFinalBoss_RightCrystalLaser.OnDestroy += CrystalDestroyed;
						m_oFinalBoss_RightCrystalLaser.Activate();
						
						m_oCrystal1RAnimation.Rewind(m_ksCrystal1RAnimOpen);
						m_oCrystal1RAnimation.CrossFade(m_ksCrystal1RAnimOpen);
					}
					break;
				}				
			}
		}
	}

	void MoveToSpinningPos()
	{
		// New batch: three arrivals on the path points, counted in CrystalLaserMoved.
		m_iEventsCount = 0;

		m_oFinalBoss_CentralCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
		m_oFinalBoss_LeftCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
		m_oFinalBoss_RightCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
		
		m_oFinalBoss_CentralCrystalLaser.StartMoveToPointAndParentTo (m_oPointOnPathCentral.transform, transform);
		m_oFinalBoss_LeftCrystalLaser.StartMoveToPointAndParentTo (m_oPointOnPathLeft.transform, transform);
		m_oFinalBoss_RightCrystalLaser.StartMoveToPointAndParentTo (m_oPointOnPathRight.transform, transform);
	}

	void StartSpinning()
	{
		// From here on, arrivals on path points no longer lead to StartSpinning in
		// CrystalLaserMoved.
		m_bRotating = true;

		m_iCurrentLoopCount = 0;
		// The first attack uses its own lap count, separate from the per-phase counts set after
		// each attack.
		m_iActualLoopLimit = m_iFirstLoopBeforeAttackCount;

		// Cross-fades from a clip already playing; otherwise plays the loop directly.
		if (m_oCrystal2Animation.isPlaying)
		{
			m_oCrystal2Animation.CrossFade(m_ksCrystal2AnimLoop);
		}
		else
		{
			m_oCrystal2Animation.Play(m_ksCrystal2AnimLoop);
		}

		if (m_oCrystal1RAnimation.isPlaying)
		{
			m_oCrystal1RAnimation.CrossFade(m_ksCrystal1RAnimLoop);
		}
		else
		{
			m_oCrystal1RAnimation.Play(m_ksCrystal1RAnimLoop);
		}

		if (m_oCrystal1LAnimation.isPlaying)
		{
			m_oCrystal1LAnimation.CrossFade(m_ksCrystal1LAnimLoop);
		}
		else
		{
			m_oCrystal1LAnimation.Play(m_ksCrystal1LAnimLoop);
		}

		if (OnReadyToAttack != null)
		{
			OnReadyToAttack.Invoke();
		}
	}

	/// <summary>
	/// Removes the shot-end and destruction handlers of whichever of the three lasers is passed,
	/// and ignores any other. Deactivate is called only when bDeactivate is true, as on
	/// destruction.
	/// </summary>
	void DeregisterAndDeactivateCrystalLaser(FinalBoss_CrystalLaser eFinalBoss_CrystalLaser, bool bDeactivate = false)
	{
		if (eFinalBoss_CrystalLaser == m_oFinalBoss_CentralCrystalLaser)
		{
			m_oFinalBoss_CentralCrystalLaser.OnFinishedShootSequence -= FinishedShootSequence;
			m_oFinalBoss_CentralCrystalLaser.OnDestroy -= CrystalDestroyed;
			if (bDeactivate) m_oFinalBoss_CentralCrystalLaser.Deactivate();
		}
		else if (eFinalBoss_CrystalLaser == m_oFinalBoss_LeftCrystalLaser)
		{
			m_oFinalBoss_LeftCrystalLaser.OnFinishedShootSequence -= FinishedShootSequence;
			m_oFinalBoss_LeftCrystalLaser.OnDestroy -= CrystalDestroyed;
			if (bDeactivate) m_oFinalBoss_LeftCrystalLaser.Deactivate();
		}
		else if (eFinalBoss_CrystalLaser == m_oFinalBoss_RightCrystalLaser)
		{
			m_oFinalBoss_RightCrystalLaser.OnFinishedShootSequence -= FinishedShootSequence;
			m_oFinalBoss_RightCrystalLaser.OnDestroy -= CrystalDestroyed;
			if (bDeactivate) m_oFinalBoss_RightCrystalLaser.Deactivate();
		}
	}
	
	void CrystalDestroyed(FinalBoss_CrystalLaser eFinalBoss_CrystalLaser)
	{
		// The destroyed laser is always detached and deactivated before the phase logic runs.
		DeregisterAndDeactivateCrystalLaser(eFinalBoss_CrystalLaser, true);

		switch (m_eFinalBossCrystalsPhase)
		{
		case EFinalBossCrystalsPhase.THREE_CRYSTALS:
			// Losing the central crystal ends its attack at once and starts two-crystal laps, with
			// the partial lap not counted.
			m_bAttack = false;
			m_bFinishIncompleteLoop = true;
			m_iCurrentLoopCount = 0;
			m_iActualLoopLimit = m_i2CrystalsLoopBeforeAttackCount;
			SetPhase(EFinalBossCrystalsPhase.TWO_CRYSTALS);
			if (m_PlaySoundResult_sfx_boss_phase3_crystalCentral_move != null)
			{
				AudioManager.Stop3DSound(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_CentralCrystalLaser.transform);
				m_PlaySoundResult_sfx_boss_phase3_crystalCentral_move = null;
			}
			break;
		case EFinalBossCrystalsPhase.TWO_CRYSTALS:
			// A destroyed side laser also counts as a finished shot, so the two-event batch can
			// still close. If FinishedShootSequence switches to ONE_CRYSTAL, this case keeps
			// running because the switch value was already read.
			FinishedShootSequence(eFinalBoss_CrystalLaser);

			// The left side is checked first, and one call stops at most one move sound.
			if (m_oFinalBoss_LeftCrystalLaser.IsDestroyed && m_PlaySoundResult_sfx_boss_phase3_crystalLeft_move != null)
			{
				AudioManager.Stop3DSound(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_LeftCrystalLaser.transform);
				m_PlaySoundResult_sfx_boss_phase3_crystalLeft_move = null;
			}
			else if(m_oFinalBoss_RightCrystalLaser.IsDestroyed && m_PlaySoundResult_sfx_boss_phase3_crystalRight_move != null)
			{
				AudioManager.Stop3DSound(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_RightCrystalLaser.transform);
				m_PlaySoundResult_sfx_boss_phase3_crystalRight_move = null;
			}

			// The two-crystal phase is only entered after the central crystal is destroyed, so
			// losing both sides means none remain.
			if (m_oFinalBoss_LeftCrystalLaser.IsDestroyed && m_oFinalBoss_RightCrystalLaser.IsDestroyed)
			{
				if (OnAllCrystalsDestroy != null)
				{
					OnAllCrystalsDestroy.Invoke();
				}

				Deactivate();
			}
			break;
		case EFinalBossCrystalsPhase.ONE_CRYSTAL:
			if (m_oFinalBoss_LeftCrystalLaser.IsDestroyed && m_PlaySoundResult_sfx_boss_phase3_crystalLeft_move != null)
			{
				AudioManager.Stop3DSound(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_LeftCrystalLaser.transform);
				m_PlaySoundResult_sfx_boss_phase3_crystalLeft_move = null;
			}
			else if(m_oFinalBoss_RightCrystalLaser.IsDestroyed && m_PlaySoundResult_sfx_boss_phase3_crystalRight_move != null)
			{
				AudioManager.Stop3DSound(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_RightCrystalLaser.transform);
				m_PlaySoundResult_sfx_boss_phase3_crystalRight_move = null;
			}

			// The one-crystal phase is only entered once a side laser is gone, so any destruction
			// here is of the last laser.
			if (OnAllCrystalsDestroy != null)
			{
				OnAllCrystalsDestroy.Invoke();
			}

			Deactivate();
			break;
		}
	}

	/// <summary>
	/// Counts shot ends, and in the two-crystal phase side destructions too. When the batch closes,
	/// surviving lasers fly back to their path points and lap counting restarts.
	/// </summary>
	void FinishedShootSequence(FinalBoss_CrystalLaser eFinalBoss_CrystalLaser)
	{
		// Handlers are removed without deactivating the laser.
		DeregisterAndDeactivateCrystalLaser (eFinalBoss_CrystalLaser);

		m_iEventsCount++;
		if(IsEventsCountFinished)
		{
			m_iEventsCount = 0;

			m_bAttack = false;
			// The lap in progress when the attack ends is skipped, so the limit counts whole laps
			// from here.
			m_bFinishIncompleteLoop = true;
			m_iCurrentLoopCount = 0;

			switch (m_eFinalBossCrystalsPhase)
			{
			case EFinalBossCrystalsPhase.THREE_CRYSTALS:
				// CrystalLaserMoved counts the return arrivals but starts nothing, since spinning
				// is on and the attack flag is now false.
				m_oFinalBoss_CentralCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
				m_oFinalBoss_CentralCrystalLaser.StartMoveToPointAndParentTo(m_oPointOnPathCentral.transform, transform);
				m_oCrystal2Animation.CrossFade(m_ksCrystal2AnimLoop);
				
				m_iActualLoopLimit = m_i3CrystalsLoopBeforeAttackCount;
				break;
			case EFinalBossCrystalsPhase.TWO_CRYSTALS:
				// Each side is checked separately: a destroyed side switches to the one-crystal
				// phase and its limit, and a surviving side returns to the path.
				if (!m_oFinalBoss_LeftCrystalLaser.IsDestroyed)
				{
					m_oFinalBoss_LeftCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
					m_oFinalBoss_LeftCrystalLaser.StartMoveToPointAndParentTo(m_oPointOnPathLeft.transform, transform);
					m_oCrystal1LAnimation.CrossFade(m_ksCrystal1LAnimLoop);
				}
				else
				{
					m_iActualLoopLimit = m_i1CrystalsLoopBeforeAttackCount;
					SetPhase(EFinalBossCrystalsPhase.ONE_CRYSTAL);
				}

				if (!m_oFinalBoss_RightCrystalLaser.IsDestroyed)
				{
					m_oFinalBoss_RightCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
					m_oFinalBoss_RightCrystalLaser.StartMoveToPointAndParentTo (m_oPointOnPathRight.transform, transform);
					m_oCrystal1RAnimation.CrossFade(m_ksCrystal1RAnimLoop);
				}
				else
				{
					m_iActualLoopLimit = m_i1CrystalsLoopBeforeAttackCount;
					SetPhase(EFinalBossCrystalsPhase.ONE_CRYSTAL);
				}

				// The two-crystal limit is restored only when both sides survive, since either
				// else branch above has set the one-crystal limit.
				if (!m_oFinalBoss_RightCrystalLaser.IsDestroyed && !m_oFinalBoss_LeftCrystalLaser.IsDestroyed)
				{
					m_iActualLoopLimit = m_i2CrystalsLoopBeforeAttackCount;
				}
				break;
			case EFinalBossCrystalsPhase.ONE_CRYSTAL:
				if (!m_oFinalBoss_LeftCrystalLaser.IsDestroyed)
				{
					m_oFinalBoss_LeftCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
					m_oFinalBoss_LeftCrystalLaser.StartMoveToPointAndParentTo(m_oPointOnPathLeft.transform, transform);
					m_oCrystal1LAnimation.CrossFade(m_ksCrystal1LAnimLoop);
				}
				else if (!m_oFinalBoss_RightCrystalLaser.IsDestroyed)
				{
					m_oFinalBoss_RightCrystalLaser.OnMovedToPoint += CrystalLaserMoved;
					m_oFinalBoss_RightCrystalLaser.StartMoveToPointAndParentTo(m_oPointOnPathRight.transform, transform);
					m_oCrystal1RAnimation.CrossFade(m_ksCrystal1RAnimLoop);
				}
				m_iActualLoopLimit = m_i1CrystalsLoopBeforeAttackCount;
				break;
			}
		}
	}

	/// <summary>
	/// Linear lap-time blend. Example: from 13 to 10 over 2 s, 0.5 s in gives 13 + (10 - 13) * 0.25
	/// = 12.25.
	/// </summary>
	void ChangeTimeLoop()
	{
		m_fActualChangeTimeLoop += Time.deltaTime;

		if (m_fActualChangeTimeLoop <= m_fTimeChangeTimeCrystalsLoop)
		{
			m_fActualTimeLoop = Mathf.Lerp(m_fInitTimeLoop, m_fTargetTimeLoop, m_fActualChangeTimeLoop / m_fTimeChangeTimeCrystalsLoop);
		}
		else
		{
			// Once past the duration, it snaps to the target and stops blending, so PutOnPath gets
			// a constant lap time.
			m_fActualTimeLoop = m_fTargetTimeLoop;
			m_bChangeTimeLoop = false;
		}
	}

	/// <summary>
	/// Moves both side offsets from their three-crystal start values, not their current ones, to
	/// the two-crystal values; the central offset is not blended. Example with defaults, 1 s into a
	/// 2 s blend: left 0.675, right 0.325.
	/// </summary>
	void ChangePercOnPath()
	{
		m_fActualChangePercOnPathLoop += Time.deltaTime;

		if (m_fActualChangePercOnPathLoop <= m_fTimeChangePercOnPath)
		{
			m_fActualLeftCrystalPercOnPath = Mathf.Lerp(m_fInitLeftCrystalPercOnPathFor3CrystalsPhase, m_fLeftCrystalPercOnPathFor2CrystalsPhase, m_fActualChangePercOnPathLoop / m_fTimeChangePercOnPath);
			m_fActualRightCrystalPercOnPath = Mathf.Lerp(m_fInitRightCrystalPercOnPathFor3CrystalsPhase, m_fRightCrystalPercOnPathFor2CrystalsPhase, m_fActualChangePercOnPathLoop / m_fTimeChangePercOnPath);
		}
		else
		{
			m_fActualLeftCrystalPercOnPath = m_fLeftCrystalPercOnPathFor2CrystalsPhase;
			m_fActualRightCrystalPercOnPath = m_fRightCrystalPercOnPathFor2CrystalsPhase;

			m_bChangePercOnPath = false;
		}
	}
	
	/// <summary>
	/// Advances the lap clock and places the three path objects along m_atrPath at their offset
	/// plus the lap fraction, wrapped into 0 to 1.
	/// </summary>
	void PutOnPath()
	{
		m_fCurrentTime += Time.deltaTime;
		
		m_fLoopRatio = m_fCurrentTime / m_fActualTimeLoop;
		// A ratio above one means a lap boundary was crossed this frame; at most one lap is
		// counted per frame.
		if(m_fLoopRatio > 1.0f)
		{
			if (m_bFinishIncompleteLoop)
			{				
				// Skips the count for the lap partly run before the attack ended.
				m_bFinishIncompleteLoop = false;
			}
			else
			{
				++m_iCurrentLoopCount;
			}
		}
		// Example: 16 s into a 15 s lap gives ratio 1.0667, wrapped to 0.0667, with time wrapped
		// to 1 s.
		m_fLoopRatio %= 1.0f;
		// Both the ratio and the wrap use the current lap time, so a lap time blended mid-lap
		// shifts the ratio.
		m_fCurrentTime %= m_fActualTimeLoop;
		
		// Example: left offset 0.6 at ratio 0.5 gives 1.1 % 1 = 0.1 along the path.
		iTween.PutOnPath(m_oPointOnPathCentral, m_atrPath, (m_fActualCentralCrystalPercOnPath + m_fLoopRatio) % 1.0f);
		iTween.PutOnPath(m_oPointOnPathLeft, m_atrPath, (m_fActualLeftCrystalPercOnPath + m_fLoopRatio) % 1.0f);
		iTween.PutOnPath(m_oPointOnPathRight, m_atrPath, (m_fActualRightCrystalPercOnPath + m_fLoopRatio) % 1.0f);
	}

	void CheckLoop()
	{
		// Equality test: the count keeps rising during an attack and goes back to zero when the
		// shot ends or the central crystal is destroyed.
		if (m_iCurrentLoopCount == m_iActualLoopLimit && !m_bAttack)
		{
			MoveToAttackPointAndParentTo ();
		}
	}

	public void Reset()
	{
		m_bActive = false;
		m_bRotating = false;
		m_bAttack = false;
		m_bChangePercOnPath = false;

		m_oCrystal1LAnimation.Stop();
		m_oCrystal1RAnimation.Stop();
		m_oCrystal2Animation.Stop();

		m_iEventsCount = 0;

		// Clears all subscribers, so listeners must subscribe again after each Reset.
		OnAllCrystalsDestroy = null;
		OnReadyToAttack = null;

		m_eFinalBossCrystalsPhase = EFinalBossCrystalsPhase.INVALID;

		if ( m_oFinalBoss_CentralCrystalLaser != null ){ m_oFinalBoss_CentralCrystalLaser.Reset(); }
		if ( m_oFinalBoss_LeftCrystalLaser != null ){ m_oFinalBoss_LeftCrystalLaser.Reset(); }
		if ( m_oFinalBoss_RightCrystalLaser != null ){ m_oFinalBoss_RightCrystalLaser.Reset(); }

		// Each sound is stopped only if its result was recorded, and the result is cleared so a
		// repeated Reset skips it.
		if (m_PlaySoundResult_sfx_boss_phase3_crystalCentral_move != null)
		{
			AudioManager.Stop3DSound(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_CentralCrystalLaser.transform);
			m_PlaySoundResult_sfx_boss_phase3_crystalCentral_move = null;
		}

		if (m_PlaySoundResult_sfx_boss_phase3_crystalLeft_move != null)
		{
			AudioManager.Stop3DSound(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_LeftCrystalLaser.transform);
			m_PlaySoundResult_sfx_boss_phase3_crystalLeft_move = null;
		}

		if (m_PlaySoundResult_sfx_boss_phase3_crystalRight_move != null)
		{
			AudioManager.Stop3DSound(m_sSound_sfx_boss_phase3_crystal_move, m_oFinalBoss_RightCrystalLaser.transform);
			m_PlaySoundResult_sfx_boss_phase3_crystalRight_move = null;
		}

		m_fLoopRatio = 0.0f;
		m_fCurrentTime = 0.0f;

		m_bChangeTimeLoop = false;

		m_bFinishIncompleteLoop = false;

		// Restores the three-crystal offsets that ChangePercOnPath replaced.
		m_fActualCentralCrystalPercOnPath = m_fInitCentralCrystalPercOnPathFor3CrystalsPhase;
		m_fActualLeftCrystalPercOnPath = m_fInitLeftCrystalPercOnPathFor3CrystalsPhase;
		m_fActualRightCrystalPercOnPath = m_fInitRightCrystalPercOnPathFor3CrystalsPhase;
		
		// Places the path objects at their start positions, since PutOnPath only runs once
		// spinning starts.
		iTween.PutOnPath(m_oPointOnPathCentral, m_atrPath, m_fInitCentralCrystalPercOnPathFor3CrystalsPhase);
		iTween.PutOnPath(m_oPointOnPathLeft, m_atrPath, m_fInitLeftCrystalPercOnPathFor3CrystalsPhase);
		iTween.PutOnPath(m_oPointOnPathRight, m_atrPath, m_fInitRightCrystalPercOnPathFor3CrystalsPhase);
	}
	
	#endregion // custom functions 
}
