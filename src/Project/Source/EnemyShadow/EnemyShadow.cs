/*
 * Drives a patrolling enemy through a small state machine. It walks between the waypoint
 * transforms of several paths, chases the player while the player stays inside the limit area,
 * attacks at close range, turns around through a timed Turn state, and dies and later respawns.
 * Movement callbacks (arrival, hit detected, hit finished) and the aggro trigger's stay event feed
 * StopWalk, HitTramp, HitTrampFinished and TrampTriggerUpdate, which pick the next state.
 * m_iCurrentPath, m_iNextPoint and m_bForward form the shared patrol cursor. m_bIsFollowing and
 * m_bTurning gate most decisions, and a turn holds most other choices until the turn timer calls
 * FinishedTurn.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class EnemyShadow : BaseCharacter
{	
	[SerializeField][Header("General Links")]private Path[] m_aoPaths;
	/// <summary>
	/// Enabled only while in the Hit state; Awake, HitExit, DeadEnter and DeadExit all switch them
	/// off.
	/// </summary>
	[SerializeField]private Collider[] m_aoKillColliders;
	[SerializeField]private EnemyShadow_Animation m_oEnemyShadowAnimation;
	[SerializeField][Header("Area and trigger links")]private Collider m_oAggroArea;
	[SerializeField]private Collider m_oEnemyDeadTrigger;
	[SerializeField]private EnemyShadowLimitArea m_oEnemyShadowLimitArea;

	[SerializeField][Header("SFX")]private ParticleSystem m_oEnemyShadowSFXDeath;
	[SerializeField]private ParticleSystem m_oEnemyShadowSFXBody;
	[SerializeField][Header("Debug")]private bool m_bDebug;
	
	/// <summary>
	/// Created on the aggro collider's object in Awake; its stay update is what starts a chase.
	/// </summary>
	private TriggeredByTrampWithStay m_oTrigger;
	private EnemyShadowHit m_oEnemyShadowHit;
	private EnemyShadowMove m_oEnemyShadowMove;
	/// <summary>
	/// True while chasing; while set, StopWalk ignores arrivals and HitTrampFinished resumes the
	/// chase instead of the patrol.
	/// </summary>
	private bool m_bIsFollowing;
	private Timer m_oSFXDeathTimer;
	private Timer m_oTurnTimer;

	[Header("Tuning")][SerializeField]private float m_fSFXDeathTime = 1.0f;
	/// <summary>
	/// Chance of staying on the current path at a waypoint; otherwise FindNextPoint tries to switch
	/// to another path sharing that waypoint. At 0.3, about three rolls in ten keep the path.
	/// </summary>
	[SerializeField]private float m_fKeepSamePathChance = 0.3f;
	
	[Header("Sound")][SerializeField]private string m_sSound_sfx_enemy2_float = "sfx_enemy2_float";
	[SerializeField]private string m_sSound_sfx_enemy2_turn = "sfx_enemy2_turn";
	[SerializeField]private string m_sSound_sfx_enemy2_die = "sfx_enemy2_die";
	[SerializeField]private string m_sSound_sfx_enemy2_attack = "sfx_enemy2_attack";

	[System.Serializable]
	private class Path
	{ public Transform[] m_aoPathPoints = new Transform[0]; };
	
	private const string m_csFSM_Walk = "Walk";
	private const string m_csFSM_Turn = "Turn";
	private const string m_csFSM_Hit = "Hit";
	private const string m_csFSM_Dead = "Dead";
	private const string m_csFSM_Follow = "Follow";

	/// <summary>
	/// Seconds a turn lasts before the turn timer calls FinishedTurn.
	/// </summary>
	private const float m_kfTurnAnimTime = 1.2f;
	/// <summary>
	/// Interval in seconds between retargets on the player's position while following.
	/// </summary>
	private const float m_kfNewFollowPointTime = 0.5f;

	private bool m_bForward = true;
	private DarkTonic.MasterAudio.PlaySoundResult m_oFloatSoundResult;
	/// <summary>
	/// Set by Turn and cleared by FinishedTurn; while true, HitTramp, Follow, CheckTurn and
	/// FollowUpdate do nothing.
	/// </summary>
	private bool m_bTurning = false;
	/// <summary>
	/// Remembers that the enemy was dead when the last spawn point fired, so restoring that spawn
	/// point leaves it dead; only GameRestarted clears it.
	/// </summary>
	private bool m_bWasDeadLastSpawnPoint = false;

	/// <summary>
	/// Each waypoint transform once, even if several paths share it; FindNearestPoint searches this
	/// list.
	/// </summary>
	private List<Transform> m_aoDistinctPathPoints = new List<Transform>();
	private float m_fActualGetFollowPointTime = 0;
	private int m_iCurrentPath = 0;
	/// <summary>
	/// Index, within the current path, of the waypoint being walked to.
	/// </summary>
	private int m_iNextPoint = 1;

	private Renderer m_oRenderer;
	
	private float m_fLastCutoffOscValue;
	
	public delegate void EnemyShadowEvent();
	public event EnemyShadowEvent OnTurnEnter;
	public event EnemyShadowEvent OnTurnExit;
	public event EnemyShadowEvent OnHitEnter;
	public event EnemyShadowEvent OnHitExit;
	public event EnemyShadowEvent OnFollowEnter;
	public event EnemyShadowEvent OnFollowExit;
	public event EnemyShadowEvent OnWalkEnter;
	public event EnemyShadowEvent OnDeadExit;
	
	protected override void Awake()
	{
		base.Awake();

		// Flattens every waypoint to z = 0, moving the scene transforms themselves, and gathers
		// the distinct list; null entries are skipped here only.
		for(int i = 0; i < m_aoPaths.Length; ++i)
		{
			for(int j = 0; j < m_aoPaths[i].m_aoPathPoints.Length; ++j)
			{
				if(m_aoPaths[i].m_aoPathPoints[j] != null)
				{
					if(!m_aoDistinctPathPoints.Contains(m_aoPaths[i].m_aoPathPoints[j]))
					{
						m_aoDistinctPathPoints.Add(m_aoPaths[i].m_aoPathPoints[j]);
					}
					
					Vector3 oPosition = m_aoPaths[i].m_aoPathPoints[j].position;
					oPosition.z = 0;
					m_aoPaths[i].m_aoPathPoints[j].position = oPosition;
				}
			}
		}
		
		m_oRenderer = gameObject.GetComponentInChildren<Renderer>();

		m_oSFXDeathTimer = gameObject.AddComponent<Timer>();
		m_oTurnTimer = gameObject.AddComponent<Timer>();
		// Added at runtime on the aggro collider so that OnEnable, which runs after Awake, can
		// subscribe to it.
		m_oTrigger = m_oAggroArea.gameObject.AddComponent<TriggeredByTrampWithStay>();
		m_oEnemyShadowHit = m_oMovement.Hit as EnemyShadowHit;
		m_oEnemyShadowMove = m_oMovement.Move as EnemyShadowMove;

		if(m_oEnemyShadowLimitArea == null)
		{
			Debug.LogError("Link an enemy shadow limit area to the enemy shadow");
		}

		// Kill colliders start off; HitEnter turns them on.
		for(int j = 0; j < m_aoKillColliders.Length; ++j)
		{
			m_aoKillColliders[j].enabled = false;
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();

		m_oMovement.Move.OnFinishMoving += StopWalk;
		m_oMovement.Hit.OnHit += HitTramp;
		m_oMovement.Hit.OnHitFinished += HitTrampFinished;
		m_oTrigger.OnTriggerTrampUpdate += TrampTriggerUpdate;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		m_oMovement.Move.OnFinishMoving -= StopWalk;
		m_oMovement.Hit.OnHit -= HitTramp;
		m_oMovement.Hit.OnHitFinished -= HitTrampFinished;
		m_oTrigger.OnTriggerTrampUpdate -= TrampTriggerUpdate;
	}
	
	protected override void Pause()
	{
		base.Pause();

		// UnPause below resumes only what was paused here.
		if(m_oTurnTimer.IsRunning)
		{
			m_oTurnTimer.Pause();
		}

		if(m_oEnemyShadowSFXDeath.isPlaying)
		{
			m_oEnemyShadowSFXDeath.Pause();
		}

		if(m_oEnemyShadowSFXBody.isPlaying)
		{
			m_oEnemyShadowSFXBody.Pause();
		}
	}
	
	protected override void UnPause()
	{
		base.UnPause();

		if(m_oTurnTimer.IsPaused)
		{
			m_oTurnTimer.UnPause();
		}

		if(m_oEnemyShadowSFXDeath.isPaused)
		{
			// Play on a paused particle system resumes it from where it stopped.
			m_oEnemyShadowSFXDeath.Play();
		}

		if(m_oEnemyShadowSFXBody.isPaused)
		{
			m_oEnemyShadowSFXBody.Play();
		}
	}
	
	/// <summary>
	/// Boot leads only to Walk, and Dead only back to Walk. Hit is reachable from Follow and Turn
	/// but not directly from Walk, so an attack first needs a chase or a turn. Turn may re-enter
	/// itself.
	/// </summary>
	protected override void CreateFSM()
	{
		AddState(m_csFSM_Boot, Boot_Enter, Boot_Update, Boot_Exit);
		AddState(m_csFSM_Walk, WalkEnter);
		AddState(m_csFSM_Dead, DeadEnter, null, DeadExit);
		AddState(m_csFSM_Turn, TurnEnter, null, TurnExit);
		AddState(m_csFSM_Hit, HitEnter, null, HitExit);
		AddState(m_csFSM_Follow, FollowEnter, FollowUpdate, FollowExit);
		
		AddTransition(m_csFSM_Boot, m_csFSM_Walk);
		
		AddTransition(m_csFSM_Walk, m_csFSM_Turn);
		AddTransition(m_csFSM_Walk, m_csFSM_Follow);
		AddTransition(m_csFSM_Walk, m_csFSM_Dead);
		
		AddTransition(m_csFSM_Follow, m_csFSM_Walk);
		AddTransition(m_csFSM_Follow, m_csFSM_Turn);
		AddTransition(m_csFSM_Follow, m_csFSM_Hit);
		AddTransition(m_csFSM_Follow, m_csFSM_Dead);
		
		AddTransition(m_csFSM_Hit, m_csFSM_Walk);
		AddTransition(m_csFSM_Hit, m_csFSM_Follow);
		AddTransition(m_csFSM_Hit, m_csFSM_Turn);
		AddTransition(m_csFSM_Hit, m_csFSM_Dead);
		
		AddTransition(m_csFSM_Turn, m_csFSM_Walk);
		AddTransition(m_csFSM_Turn, m_csFSM_Follow);
		AddTransition(m_csFSM_Turn, m_csFSM_Turn);
		AddTransition(m_csFSM_Turn, m_csFSM_Dead);
		AddTransition(m_csFSM_Turn, m_csFSM_Hit);
		
		AddTransition(m_csFSM_Dead, m_csFSM_Walk);
		
		SetEntryState(m_csFSM_Boot);
	}

	/// <summary>
	/// Runs on each aggro-trigger stay update. An attack in progress is never interrupted, and a
	/// chase starts only when the player is also inside the limit area.
	/// </summary>
	private void TrampTriggerUpdate()
	{
		if(IsInState(m_csFSM_Hit))
		{
			return;
		}

		if(m_oEnemyShadowLimitArea.IsTrampInArea)
		{
			Follow();
		}
	}

	/// <summary>
	/// Returns false while the player is inside the limit area. Otherwise it ends the chase as a
	/// side effect: it disables the hit, snaps the patrol cursor to the nearest waypoint and heads
	/// there, entering Walk only if no turn was needed and no transition is running. It returns
	/// true in that case.
	/// </summary>
	private bool DontFollowTramp()
	{
		if(m_oEnemyShadowLimitArea.IsTrampInArea)
		{
			return false;
		}
		else
		{
			m_oEnemyShadowHit.DeactivateHit();

			m_bIsFollowing = false;

			FindNearestPoint();

			// ReachPoint returns false when it started a turn instead; FinishedTurn then resumes
			// the patrol.
			if(ReachPoint(m_aoPaths[m_iCurrentPath].m_aoPathPoints[m_iNextPoint].position))
			{
				if(!IsInState(m_csFSM_Walk) && !IsInTransition())
				{
					GoToState(m_csFSM_Walk);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Raised by the hit component when the player is in range. It is ignored if the player is
	/// dead, a transition or turn is running, or an attack is already under way.
	/// </summary>
	private void HitTramp()
	{
		if(TrampController.IsDead || IsInTransition() || IsInState(m_csFSM_Hit) || m_bTurning)
		{
			return;
		}
		
		if(IsInState(m_csFSM_Follow) || IsInState(m_csFSM_Idle) || IsInState(m_csFSM_Turn))
		{
			if(m_oMovement.Move.IsMoving)
			{
				m_oMovement.Move.StopMove();
			}
			
			// When the enemy faces away from the player, it turns first. FinishedTurn calls back
			// here if the hit check still reports a hit.
			if(m_oMovement.CurrentPosition.x > TrampTransform.position.x && m_oMovement.Rotation.CurrentState == BaseRotation.eRotationState.RIGHT)
			{
				Turn(true);
				
				return;
			}
			else if(m_oMovement.CurrentPosition.x < TrampTransform.position.x && m_oMovement.Rotation.CurrentState == BaseRotation.eRotationState.LEFT)
			{
				Turn(false);
				
				return;
			}

			GoToState(m_csFSM_Hit);

			AudioManager.Play3DSound(m_sSound_sfx_enemy2_attack, transform);
		}
	}
	
	/// <summary>
	/// After an attack, goes back to chasing if still following, otherwise continues the patrol. At
	/// a path end, a turn starts instead and FinishedTurn takes over.
	/// </summary>
	private void HitTrampFinished()
	{
		if(IsInState(m_csFSM_Hit))
		{
			if(m_bIsFollowing)
			{
				Follow(false);
			}
			else
			{
				if(MoveToNextPoint())
				{
					GoToState(m_csFSM_Walk);
				}
			}
		}
	}
	
	/// <summary>
	/// Places the enemy on the first waypoint of path 0 and forces the position update, going
	/// forward and facing left.
	/// </summary>
	private void ResetEnemyBehavior()
	{
		m_bForward = true;
		m_iCurrentPath = 0;
		m_iNextPoint = 0;
		m_oMovement.CurrentPosition = m_aoPaths[m_iCurrentPath].m_aoPathPoints[m_iNextPoint].position;
		m_oMovement.ForcePositionUpdate();
		m_oMovement.Rotation.RotateToLeft(true);
	}
	
	/// <summary>
	/// With the next index at 0 and direction forward, the following MoveToNextPoint normally steps
	/// to index 1, or first switches path at a shared waypoint.
	/// </summary>
	private void StartEnemyBehavior()
	{
		ResetEnemyBehavior();
		
		if(MoveToNextPoint())
		{
			if(!IsInState(m_csFSM_Walk))
			{
				GoToState(m_csFSM_Walk);
			}
		}
	}
	
	/// <summary>
	/// bForce skips the next-point search and walks straight to the current m_iNextPoint. Returns
	/// false when the search started a turn instead.
	/// </summary>
	private bool MoveToNextPoint(bool bForce = false, bool bForceCheckNextPoint = false)
	{
		if(bForce || FindNextPoint(bForceCheckNextPoint))
		{
			m_oMovement.Move.ReachPoint(m_aoPaths[m_iCurrentPath].m_aoPathPoints[m_iNextPoint].position);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Scans linearly for the closest distinct waypoint, keeping the earlier one on ties. It then
	/// points the cursor at that waypoint's first occurrence, by path order and then point order.
	/// </summary>
	private void FindNearestPoint()
	{
		int iIndex = 0;
		
		for(int i = 1; i < m_aoDistinctPathPoints.Count; ++i)
		{
			if(Vector3.Distance(m_oMovement.CurrentPosition, m_aoDistinctPathPoints[i].position) < Vector3.Distance(m_oMovement.CurrentPosition, m_aoDistinctPathPoints[iIndex].position))
			{
				iIndex = i;
			}
		}
		
		for(int i = 0; i < m_aoPaths.Length; ++i)
		{
			for(int j = 0; j < m_aoPaths[i].m_aoPathPoints.Length; ++j)
			{
				if(m_aoPaths[i].m_aoPathPoints[j] == m_aoDistinctPathPoints[iIndex])
				{
					if(m_bForward)
					{
						m_iNextPoint = j;
					}
					else
					{
						m_iNextPoint = j;
					}
					
					m_iCurrentPath = i;
					
					return;
				}
			}
		}
	}
	
	private bool FindNextPoint(bool bForceCheckNextPoint)
	{
		// Stays on the current path when forced, when the random roll falls under
		// m_fKeepSamePathChance, or when the index fails this range check.
		if(bForceCheckNextPoint || Random.value < m_fKeepSamePathChance || m_iNextPoint < 0 || m_iNextPoint > m_aoPaths[m_iCurrentPath].m_aoPathPoints.Length)
		{
			return CheckNextPoint();
		}
		else
		{
			bool bFindPath = false;
			
			// Tries the other paths in order, starting after the current one and wrapping: with
			// three paths and current path 2, it checks 0 then 1. The first path holding the same
			// waypoint transform becomes current, with that waypoint's index in it.
			for(int i = 1; i < m_aoPaths.Length && !bFindPath; ++i)
			{
				int iIndex = (m_iCurrentPath + i) % m_aoPaths.Length ;
				
				for(int j = 0; j < m_aoPaths[iIndex].m_aoPathPoints.Length && !bFindPath; ++j)
				{
					if(m_aoPaths[iIndex].m_aoPathPoints[j] == m_aoPaths[m_iCurrentPath].m_aoPathPoints[m_iNextPoint])
					{
						m_iCurrentPath = iIndex;
						m_iNextPoint = j;
						bFindPath = true;
					}
				}
			}
		}
		
		// In both branches the actual step happens in CheckNextPoint, along m_bForward from the
		// chosen index.
		return CheckNextPoint();
	}
	
	/// <summary>
	/// Moves the index one step in the current direction. At a path end it instead starts a turn
	/// that reverses direction and returns false. Example with four points going forward: next
	/// index 2 becomes 3; at 3, 3 + 1 equals the length, so Turn(false) runs.
	/// </summary>
	private bool CheckNextPoint()
	{
		if(m_bForward)
		{
			if(m_aoPaths[m_iCurrentPath].m_aoPathPoints.Length == (m_iNextPoint + 1))
			{
				Turn(false);

				return false;
			}
			else
			{
				m_iNextPoint++;

				return true;
			}
		}
		else 
		{
			if((m_iNextPoint - 1) == -1)
			{
				Turn(true);

				return false;
			}
			else
			{
				m_iNextPoint--;

				return true;
			}
		}
	}
	
	/// <summary>
	/// Arrival callback from the mover. While patrolling, the next waypoint is chosen at once;
	/// during a chase, FollowUpdate retargets instead.
	/// </summary>
	private void StopWalk()
	{
		if(!m_bIsFollowing)
		{
			MoveToNextPoint();
		}
	}

	/// <summary>
	/// bValue becomes the new patrol direction; the Turn state's timer completes the turn.
	/// </summary>
	private void Turn(bool bValue)
	{
		m_bForward = bValue;
		m_bTurning = true;

		GoToState(m_csFSM_Turn);
	}

	/// <summary>
	/// With bCheckFollow, an ongoing chase is not restarted. When that check does not
	/// short-circuit, DontFollowTramp runs with its side effects, so calling this with the player
	/// outside the limit area sends the enemy back to its path. Returns true only when Follow was
	/// entered.
	/// </summary>
	private bool Follow(bool bCheckFollow = true)
	{
		if(((bCheckFollow && m_bIsFollowing) || DontFollowTramp()) || IsInTransition() || m_bTurning)
		{
			return false;
		}
		
		m_bIsFollowing = true;

		// ActivateHit calls ResetHit, so it runs only when the hit is inactive.
		if(!m_oEnemyShadowHit.IsActive)
		{
			m_oEnemyShadowHit.ActivateHit();
		}

		GoToState(m_csFSM_Follow);

		return true;
	}

	/// <summary>
	/// Called by the turn timer. If still in Turn, it flips the facing and drops the hit when the
	/// player has left the limit area. It then prefers a pending hit, then the chase, then the
	/// patrol. If the state has already left Turn, only m_bTurning is cleared.
	/// </summary>
	public void FinishedTurn()
	{
		m_bTurning = false;

		if(IsInState(m_csFSM_Turn))
		{
			if(m_oMovement.Rotation.CurrentState == BaseRotation.eRotationState.RIGHT)
			{
				m_oMovement.Rotation.RotateToLeft(true);
			}
			else if(m_oMovement.Rotation.CurrentState == BaseRotation.eRotationState.LEFT)
			{
				m_oMovement.Rotation.RotateToRight(true);
			}
			
			if(!m_oEnemyShadowLimitArea.IsTrampInArea && m_oEnemyShadowHit.IsActive)
			{
				m_oEnemyShadowHit.DeactivateHit();
			}
			
			if(m_oEnemyShadowHit.IsHit)
			{
				HitTramp();
			}
			else if(m_bIsFollowing)
			{
				Follow(false);
			}
			else
			{
				if(MoveToNextPoint())
				{
					GoToState(m_csFSM_Walk);
				}
			}
		}
	}

	/// <summary>
	/// A full restart forgets the spawn-point death and resets the enemy.
	/// </summary>
	protected override void GameRestarted()
	{
		base.GameRestarted();

		m_bWasDeadLastSpawnPoint = false;

		Reset();
	}

	/// <summary>
	/// Only ever sets the flag; RestoreLastSpawnPointState then skips the restore.
	/// </summary>
	protected override void SpawnPointFired()
	{
		if(IsInState(m_csFSM_Dead))
		{
			m_bWasDeadLastSpawnPoint = true;
		}
	}

	protected override void RestoreLastSpawnPointState()
	{
		if(!m_bWasDeadLastSpawnPoint)
		{
			base.RestoreLastSpawnPointState();

			Reset();
		}
	}

	/// <summary>
	/// Clears the attack, follow and turn flags before restarting the patrol from path 0.
	/// </summary>
	private void Reset()
	{
		m_oEnemyShadowHit.DeactivateHit();

		m_bIsFollowing = false;
		m_bTurning = false;

		StartEnemyBehavior();
	}

	private void WalkEnter()
	{
		if(OnWalkEnter != null)
		{
			OnWalkEnter();
		}
		
		// The float loop starts only when no earlier result says it is still playing; Boot, Turn,
		// Hit and Dead stop it and null the result.
		if(m_oFloatSoundResult == null || !m_oFloatSoundResult.SoundPlayed)
		{
			m_oFloatSoundResult = AudioManager.PlaySoundAndFollow(m_sSound_sfx_enemy2_float, transform);
		}
	}

	protected override void Boot_Enter()
	{
		base.Boot_Enter();

		if(m_oFloatSoundResult != null && m_oFloatSoundResult.SoundPlayed)
		{
			AudioManager.Stop3DSound(m_sSound_sfx_enemy2_float, transform);
			m_oFloatSoundResult = null;
		}
	}

	private void TurnEnter()
	{
		if(OnTurnEnter != null)
		{
			OnTurnEnter();
		}
		
		if(m_oFloatSoundResult != null && m_oFloatSoundResult.SoundPlayed)
		{
			AudioManager.Stop3DSound(m_sSound_sfx_enemy2_float, transform);
			m_oFloatSoundResult = null;
		}
		
		AudioManager.Play3DSound(m_sSound_sfx_enemy2_turn, transform);

		// FinishedTurn runs after m_kfTurnAnimTime seconds; the timer is paused along with the
		// game.
		m_oTurnTimer.Start(m_kfTurnAnimTime, FinishedTurn);
	}
	
	private void TurnExit()
	{
		if(OnTurnExit != null)
		{
			OnTurnExit();
		}
	}
	
	/// <summary>
	/// Kill colliders exist only for the duration of the Hit state; HitExit turns them off.
	/// </summary>
	private void HitEnter()
	{
		for(int j = 0; j < m_aoKillColliders.Length; ++j)
		{
			m_aoKillColliders[j].enabled = true;
		}

		if(OnHitEnter != null)
		{
			OnHitEnter();
		}
		
		if(m_oFloatSoundResult != null && m_oFloatSoundResult.SoundPlayed)
		{
			AudioManager.Stop3DSound(m_sSound_sfx_enemy2_float, transform);
			m_oFloatSoundResult = null;
		}
	}
	
	private void HitExit()
	{
		for(int j = 0; j < m_aoKillColliders.Length; ++j)
		{
			m_aoKillColliders[j].enabled = false;
		}

		if(OnHitExit != null)
		{
			OnHitExit();
		}
	}
	
	private void FollowEnter()
	{
		if(OnFollowEnter != null)
		{
			OnFollowEnter();
		}
		
		// Primes the accumulator so the first FollowUpdate retargets at once. For example, 0.5
		// plus a 0.016 s frame gives 0.516, so the target is set and 0.016 carries over.
		m_fActualGetFollowPointTime = m_kfNewFollowPointTime;
		
		m_oEnemyShadowMove.FollowSpeed();
		
		if(m_oFloatSoundResult == null || !m_oFloatSoundResult.SoundPlayed)
		{
			m_oFloatSoundResult = AudioManager.PlaySoundAndFollow(m_sSound_sfx_enemy2_float, transform);
		}
	}
	
	/// <summary>
	/// Each frame first checks the limit area, which may end the chase, and waits out any turn
	/// before retargeting.
	/// </summary>
	private void FollowUpdate()
	{
		if(DontFollowTramp())
		{
			return;
		}
		
		if(m_bTurning)
		{
			return;
		}
		
		m_fActualGetFollowPointTime += Time.deltaTime;
		
		if(m_fActualGetFollowPointTime >= m_kfNewFollowPointTime)
		{
			// Subtracting rather than zeroing keeps the retarget interval steady across uneven
			// frames.
			m_fActualGetFollowPointTime -= m_kfNewFollowPointTime;
			
			ReachPoint(TrampTransform.position);
		}
	}

	/// <summary>
	/// Returns true when the enemy already faces v3Pos or is level with it in x. Otherwise it
	/// stops, starts a turn and returns false. It also returns false while a turn is running.
	/// </summary>
	private bool CheckTurn(Vector3 v3Pos)
	{
		if(m_bTurning)
		{
			return false;
		}

		if(m_oMovement.CurrentPosition.x > v3Pos.x && m_oMovement.Rotation.CurrentState == BaseRotation.eRotationState.RIGHT)
		{
			if(m_oMovement.Move.IsMoving)
			{
				m_oMovement.Move.StopMove();
			}
			
			Turn(true);
			
			return false;
		}
		else if(m_oMovement.CurrentPosition.x < v3Pos.x && m_oMovement.Rotation.CurrentState == BaseRotation.eRotationState.LEFT)
		{
			if(m_oMovement.Move.IsMoving)
			{
				m_oMovement.Move.StopMove();
			}
			
			Turn(false);
			
			return false;
		}

		return true;
	}

	/// <summary>
	/// Moves toward v3Pos only when no turn is needed; a false result means a turn was started or
	/// one is already running.
	/// </summary>
	private bool ReachPoint(Vector3 v3Pos)
	{
		if(CheckTurn(v3Pos))
		{
			m_oMovement.Move.ReachPoint(v3Pos);

			return true;
		}

		return false;
	}
	
	private void FollowExit()
	{
		// Undoes the FollowSpeed call made in FollowEnter.
		m_oEnemyShadowMove.RestoreSpeed();
		
		if(OnFollowExit != null)
		{
			OnFollowExit();
		}
	}
	
	/// <summary>
	/// Disabling the aggro collider stops chase triggers while dead; the death particles start
	/// m_fSFXDeathTime seconds later.
	/// </summary>
	private void DeadEnter()
	{
		for(int j = 0; j < m_aoKillColliders.Length; ++j)
		{
			m_aoKillColliders[j].enabled = false;
		}

		m_oAggroArea.enabled = false;
		m_oSFXDeathTimer.Start(m_fSFXDeathTime, PlaySFXDeath);
		
		if(m_oFloatSoundResult != null && m_oFloatSoundResult.SoundPlayed)
		{
			AudioManager.Stop3DSound(m_sSound_sfx_enemy2_float, transform);
			m_oFloatSoundResult = null;
		}
		
		AudioManager.Play3DSound(m_sSound_sfx_enemy2_die, transform);
	}
	
	private void PlaySFXDeath()
	{
		m_oEnemyShadowSFXDeath.Play();
	}
	
	/// <summary>
	/// Called from FinishDead once the base death handling ends; it hides the body and its dead
	/// trigger until DeadExit.
	/// </summary>
	private void HideEnemyShadow()
	{
		m_oRenderer.enabled = false;
		m_oEnemyDeadTrigger.enabled = false;
		
		m_oEnemyShadowSFXBody.Stop();
		m_oEnemyShadowSFXBody.Clear();
	}
	
	/// <summary>
	/// Leaving Dead, which leads only to Walk, revives the enemy: it discards the base dead timer,
	/// shows the body and restores the triggers. Kill colliders stay off until the next Hit.
	/// </summary>
	private void DeadExit()
	{
		m_oDeadTimer.Discard();
		m_bDead = false;
		m_oRenderer.enabled = true;
		
		m_oEnemyShadowSFXBody.Play();

		for(int j = 0; j < m_aoKillColliders.Length; ++j)
		{
			m_aoKillColliders[j].enabled = false;
		}

		m_oAggroArea.enabled = true;
		m_oEnemyDeadTrigger.enabled = true;

		if(OnDeadExit != null)
		{
			OnDeadExit();
		}
	}
	
	protected override void FinishDead()
	{
		base.FinishDead();
		
		m_bDead = true;

		HideEnemyShadow();
	}
	
	/// <summary>
	/// Only dies from states allowed to enter Dead. base.Die may leave IsDead false, in which case
	/// nothing else happens.
	/// </summary>
	public override void Die(bool bForHeight = false)
	{
		if(IsTransitionPermitted(m_csFSM_Dead))
		{
			base.Die(bForHeight);
			
			if(IsDead)
			{
				if(m_oMovement.Move.IsMoving)
				{
					m_oMovement.Move.StopMove(false);
				}
				
				GoToState(m_csFSM_Dead);
			}
		}
	}
}
