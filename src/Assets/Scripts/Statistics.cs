/*
 * Keeps persistent play statistics and turns them into achievement progress. Awake reads each
 * achievement's done state from UnityAchievementManager into m_abAchievementDone and reconciles
 * seven saved counters with the manager's ratios. It also builds the level and secret-area tables,
 * restores saved play minutes and subscribes to boss, moon and skate-park trigger events. The
 * public methods add to counters saved through SaveLoad under mk_sSaveDataPrefix plus the
 * achievement name, then report the total divided by a limit constant; most return early once the
 * local flag says the achievement is done. Update counts play time while m_bPlaying is true, and
 * counts time while the moon is shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using LantaRa;

public class Statistics : GameComponent
{
	#region Statics
	#region Static contants numbers
	private const string mk_sSaveDataPrefix = "Save_";
	/// <summary>
	/// Save key of a second death counter, kept apart from the DIE_MANY_TIMES total;
	/// CheckDieEthernalAchievement compares it with mk_fMinDeathForDieEthernalAchievement.
	/// </summary>
	private const string mk_sDeathTimesLocal = "DeathTimesLocal";
	private const string mk_sTotalPlayMinutes = "TotalPlayMinutes";
	/// <summary>
	/// DIE_BEGIN is granted only for a death in Level_01 while TrampTransform's x is below this
	/// value.
	/// </summary>
	private const float mk_fMinxPositionForDieBeginAchievement = -31f;
	private const float mk_fSecondsInMinute = 60f;
	/// <summary>
	/// GOD_SPEED needs fewer whole saved play minutes than this at the first boss defeat, so 89
	/// minutes and 59 seconds still counts as 89.
	/// </summary>
	private const int mk_iMinMinutesForGodSpeedAchievement = 90;
	#endregion
	
	#region Static achievements limits constants numbers
	/// <summary>
	/// These limits are the denominators of the progress ratios. For example, 25 portal entries
	/// give 25 / mk_fUsePortalTime = 1, which completes USE_PORTALS.
	/// </summary>
	private const float mk_fNumOfDeathFor_DieTimesAchievement	= 100f;
    private const float mk_fTotalSecretAreasInGame 				= 7f;
    /// <summary>
    /// Delay passed to the collectible timer; repeated ratio updates within it are folded into one
    /// report.
    /// </summary>
    private const float mk_fCollectableUpdateRatio 				= 4f;
	private const float mk_fBossTwiceTotal 						= 2f;
	private const float mk_fUsePortalTime 						= 25f;
	private const float mk_fMinDeathForDieEthernalAchievement	= 10f;
	private const float mk_fRainLimitForAchievement				= 600f;
	private const float mk_fWalkTimeForAchievement 				= 1800f;
	private const float mk_fSwimTimeForAchievement 				= 300f;
	private const float mk_fMoonShowTimeForAchievement 			= 2400f;
	#endregion
	
	#region Static statistics constants numbers
    /// <summary>
    /// Flush thresholds for in-memory partial values, so SaveLoad and the manager are called only
    /// when a partial total passes one, not every frame. Walk and rain compare with &gt;=, swim and
    /// moon show time with a strict &gt;.
    /// </summary>
    private const float mk_fMoonShowUpdateTime	= 30f;
    private const float mk_fMinWalkTimeForUpdate= 15f;
    private const float mk_fMinSwimTimeForUpdate= 7f;
    private const float mk_fMinRainForUpdate	= 7f;
	#endregion
	#endregion
	
	#region Statics variables

    [SerializeField] FinalBoss	m_oFinalBoss 		= null;
    [SerializeField] Moon		m_oMoon 			= null;
    [SerializeField] Collider	m_oSkatePArkWalkCollider = null;
    [SerializeField] LayerMask	m_lmTrampLayer		= default(LayerMask);

    [SerializeField] bool m_bDebug 					= false;

    Timer 		m_oCollectibleTimer 				= null;
    float 		m_fNewCollectibleRatio 				= 0f;
    TriggeredByLayerNoStay m_oTriggeredByTramp 		= null;

    bool		m_bPlaying 							= false;

    bool 		m_bMoonShowed 						= false;
    
    bool 		m_bTrampInSkatePark					= false;

    /// <summary>
    /// Indexed with (int)GameManager.GameLevel values, so its order has to follow that enum.
    /// Entries are compared with, and combined into, active scene names.
    /// </summary>
    readonly string[] mk_asLevelsName = {
                                            "Level_01",
                                            "Level_02a",
                                            "Level_03",
                                            "Level_04",
                                            "Level_02b",
                                            "Level_05"
                                        };

    /// <summary>
    /// Static, like m_fCurrentPlayTime, so the static GetPlayedTimeInSeconds can read them without
    /// an instance. This holds whole minutes; m_fCurrentPlayTime holds the seconds into the current
    /// minute.
    /// </summary>
    static int 	m_iTotalPlayMinutes 					= 0;
	float 		m_fMoonShowTime 						= 0f;
    float 		m_fPartialWalkTime 						= 0f;
    float 		m_fPartialSwimTime 						= 0f;
    float 		m_fPartialRain 							= 0f;
    
    /// <summary>
    /// Maps the active scene name to the AchievementType of that level's collectible achievement.
    /// </summary>
    Hashtable 	m_oLevelCollectablesTotal 				= null;
    /// <summary>
    /// Maps a secret area key (scene name, underscore, area id) to a boxed int: 1 once unlocked, 0
    /// before.
    /// </summary>
    Hashtable 	m_oSecretAreaUnlocked 					= null;
    /// <summary>
    /// Maps each progressive achievement to its boxed float limit; only LoadProgressionStatus reads
    /// it.
    /// </summary>
    Hashtable 	m_oAchievementsLimit 					= null;
    
    static float 	m_fCurrentPlayTime 					= 0f;

    /// <summary>
    /// Local cache of completed achievements, indexed by (int)AchievementType. A true entry stops
    /// further saving and reporting for that achievement.
    /// </summary>
    bool[]		m_abAchievementDone						= null;
    #endregion

    #region Properties

    /// <summary>
    /// Exposes the save key so other code reads the same stored minutes.
    /// </summary>
    public static string PlayedTimeToken { get { return mk_sTotalPlayMinutes; } }
    #endregion

    #region Behaviour
    protected override void	Awake()
    {
    	base.Awake();
		
        // Allocated before UpdateAchievementStatus, which writes into it.
        m_abAchievementDone	= new bool[(int)AchievementType.COUNT];
		 
        // Added to this object so SetCollectableCatchedRatioInLevel can delay collectible reports.
        m_oCollectibleTimer	= gameObject.AddComponent<Timer>();
				
		// Fills the done flags and the limit table, then reconciles saved counters with the
		// manager.
		UpdateAchievementStatus();
				
    	SetupCollectables();
        SetupSecretAreas();
	
	    // Overwrites the static minute count with the saved one; the seconds in m_fCurrentPlayTime
	    // are left as they are.
	    m_iTotalPlayMinutes = SaveLoad.GetInt(mk_sTotalPlayMinutes, 0);
		
		if (m_oFinalBoss != null)
			m_oFinalBoss.OnDeadBoss += BossCompleted;

		if (m_oMoon != null)
        {
            m_oMoon.OnMoonShow += MoonShow;
			m_oMoon.OnMoonHide += MoonHide;
        }

		if (m_oSkatePArkWalkCollider != null)
        {
            // Added at runtime to the skate park collider's object and filtered to the tramp
            // layer. Its enter and exit events set m_bTrampInSkatePark, which AddWalkTime reads.
            m_oTriggeredByTramp = m_oSkatePArkWalkCollider.gameObject.AddComponent<TriggeredByLayerNoStay>();
			m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);
			m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
			m_oTriggeredByTramp.OnTriggerLayerExit  += TriggerTrampExit;
		}
    }
    
    protected override void Update()
    {
    	base.Update();
		
		// Play time advances only while m_bPlaying is true. GameStarted and UnPause set it;
		// GameFinished, GameStopped and Pause clear it.
		if (m_bPlaying)
			ComputePlayTime();
		
    	// Moon time needs an assigned Moon and also a MoonShow event, which sets m_bMoonShowed.
    	if (m_oMoon != null)
    		ComputeMoonShowTime();
    }
    
    protected override void OnEnable()
    {
    	base.OnEnable();
    	
		// The event is static, so OnDisable removes the handler to stop it reaching a disabled or
		// destroyed instance.
		GameManager.OnLoadLevelRequest += OnLevelUnload;
	}
    
    protected override void OnDisable()
    {
    	base.OnDisable();
		    	
		GameManager.OnLoadLevelRequest -= OnLevelUnload;
    }
    
    protected override void	GameStarted()
    {
		m_bPlaying = true;
	}
    
    protected override void	GameFinished()
    {
    	m_bPlaying = false;
	}
    
    protected override void	GameStopped()
    {
    	m_bPlaying = false;
	}
    
    protected override void	Pause()
    {
    	m_bPlaying = false;
	}
    
    protected override void	UnPause()
    {
    	m_bPlaying = true;
	}
    #endregion
    
	
	#region Events

    /// <summary>
    /// A collectible report still waiting on the timer is cancelled and sent at once. The update
    /// reads the active scene's name, so the ratio counts for whatever scene is active when this
    /// event fires.
    /// </summary>
    private void OnLevelUnload()
    {
    	if (m_oCollectibleTimer.IsRunning)
    	{
    		m_oCollectibleTimer.Discard();
			UpdateCollectibleRatioAchievement();
		}
	}
	#endregion
	
	#region Public methods
    /// <summary>
    /// Adds one to both the saved DIE_MANY_TIMES total and the local death counter, then checks
    /// both death achievements. It runs even when DIE_MANY_TIMES is done, so the counters keep
    /// growing.
    /// </summary>
    public void	Dead()
    {
		float fDeathTotal = SaveLoad.GetFloat(mk_sSaveDataPrefix + AchievementType.DIE_MANY_TIMES.ToString()) + 1f;
		float fDeathLocal = SaveLoad.GetFloat(mk_sDeathTimesLocal, 0f) + 1f;
		
		SaveLoad.SetFloat(mk_sSaveDataPrefix + AchievementType.DIE_MANY_TIMES.ToString(), fDeathTotal);
		SaveLoad.SetFloat(mk_sDeathTimesLocal, fDeathLocal);

		CheckDeathAchievement ();
		CheckDieBeginAchievement ();
	}

    /// <summary>
    /// Only the first call starts the timer; calls while it runs just replace
    /// m_fNewCollectibleRatio, which the callback reads. Ratios 0.2, 0.3 and 0.4 sent within the
    /// delay therefore produce one report of 0.4.
    /// </summary>
    public void	SetCollectableCatchedRatioInLevel(float fRatio)
    {
    	m_fNewCollectibleRatio = fRatio;
		
		if (!m_oCollectibleTimer.IsRunning)
			m_oCollectibleTimer.Start(mk_fCollectableUpdateRatio, UpdateCollectibleRatioAchievement);
	}

    /// <summary>
    /// Unknown keys are logged and ignored. A first unlock sets the flag in the table and in the
    /// save; then all flags are summed and divided by 7, so three unlocked areas report about 0.43.
    /// A repeat unlock resends the same ratio.
    /// </summary>
    public void SecredAreaUnlocked(string sSecretArea)
    {
		if (m_abAchievementDone[(int)AchievementType.ALL_SECRETS_AREAS])
			return;
		        
		string sSecretAreaName = SceneManager.GetActiveScene().name + "_" + sSecretArea;
		
		if (!m_oSecretAreaUnlocked.Contains(sSecretAreaName))
		{
			Debug.LogError("Secret area " + sSecretAreaName + " not exist in statistics!");
			return;
		}
		
		if ((int)m_oSecretAreaUnlocked[sSecretAreaName] == 0)
		{
			m_oSecretAreaUnlocked[sSecretAreaName] = 1;
			SaveLoad.SetInt(sSecretAreaName, 1);
		}

		int iUnlocked = 0;
		
		foreach (var key in m_oSecretAreaUnlocked.Keys)
        	iUnlocked += (int)m_oSecretAreaUnlocked[key];
        	
		float fRatio = iUnlocked / mk_fTotalSecretAreasInGame;

        // The local flag is set only when the manager accepts the update and the ratio has reached
        // 1; the methods below repeat this pattern.
        if (UnityAchievementManager.SetAchievementRatio(AchievementType.ALL_SECRETS_AREAS, fRatio, m_bDebug) && fRatio >= 1f)
        	m_abAchievementDone[(int)AchievementType.ALL_SECRETS_AREAS] = true;
	}

    public void	EnterInPortal()
    {
    	if (m_abAchievementDone[(int)AchievementType.USE_PORTALS])
    		return;

        // The saved count is not clamped, so entries after the 25th give ratios above 1.
        float fEnterCount = SaveLoad.GetFloat(mk_sSaveDataPrefix + AchievementType.USE_PORTALS.ToString()) + 1f;

        SaveLoad.SetFloat(mk_sSaveDataPrefix + AchievementType.USE_PORTALS.ToString(), fEnterCount);

        float fEnterRatio = fEnterCount / mk_fUsePortalTime;

        if (UnityAchievementManager.SetAchievementRatio(AchievementType.USE_PORTALS, fEnterRatio, m_bDebug) && fEnterRatio >= 1f)
        	m_abAchievementDone[(int)AchievementType.USE_PORTALS] = true;
    }

    public void	AddRain(float fRainHeight)
    {
    	if (m_abAchievementDone[(int)AchievementType.RAIN_FOREVER])
			return;
			
    	// With a saved total of 590 and a partial of 7.5, the flush saves 597.5 and reports 597.5
    	// / 600, about 0.996.
    	m_fPartialRain += fRainHeight;

    	if (m_fPartialRain >= mk_fMinRainForUpdate)
    	{
	        float fTotalRain = SaveLoad.GetFloat(mk_sSaveDataPrefix + AchievementType.RAIN_FOREVER.ToString()) + m_fPartialRain;

    	    SaveLoad.SetFloat(mk_sSaveDataPrefix + AchievementType.RAIN_FOREVER.ToString(), fTotalRain);
	
    	    float fRainRatio = fTotalRain / mk_fRainLimitForAchievement;

            if (fRainRatio > 1f)
        	    fRainRatio = 1f;

            if (UnityAchievementManager.SetAchievementRatio(AchievementType.RAIN_FOREVER, fRainRatio, m_bDebug) && fRainRatio >= 1f)
            	m_abAchievementDone[(int)AchievementType.RAIN_FOREVER] = true;
            
    	    // Cleared after every flush, whether or not the manager accepted, because the amount
    	    // is already in the saved total.
    	    m_fPartialRain = 0f;
    	}
    }

    public void	AddWalkTime(float fWalkTime)
    {
    	// Checked before the WALK_FOR_MILES early return, so any call made while the tramp is
    	// inside the trigger can still grant it after walking is complete.
    	if (m_bTrampInSkatePark && !m_abAchievementDone[(int)AchievementType.WALK_IN_SKATEPARK])
    		if (UnityAchievementManager.SetAchievementDone(AchievementType.WALK_IN_SKATEPARK, m_bDebug))
    			m_abAchievementDone[(int)AchievementType.WALK_IN_SKATEPARK] = true;
    			
    	if (m_abAchievementDone[(int)AchievementType.WALK_FOR_MILES])
			return;
			
        m_fPartialWalkTime += fWalkTime;

    	// Same batching as AddRain, flushing every 15 seconds toward a 1800-second limit. A
    	// 15.2-second partial on a saved 0 reports about 0.0084.
    	if (m_fPartialWalkTime >= mk_fMinWalkTimeForUpdate)
    	{
	    	float fTotalWalkTime = SaveLoad.GetFloat(mk_sSaveDataPrefix + AchievementType.WALK_FOR_MILES.ToString()) + m_fPartialWalkTime;
	
	        SaveLoad.SetFloat(mk_sSaveDataPrefix + AchievementType.WALK_FOR_MILES.ToString(), fTotalWalkTime);

	        float fWalkRatio = fTotalWalkTime / mk_fWalkTimeForAchievement;

	        if (fWalkRatio > 1f)
	            fWalkRatio = 1;

	        if (UnityAchievementManager.SetAchievementRatio(AchievementType.WALK_FOR_MILES, fWalkRatio, m_bDebug) && fWalkRatio >= 1f)
	        	m_abAchievementDone[(int)AchievementType.WALK_FOR_MILES] = true;

	        m_fPartialWalkTime = 0f;
    	}
    }

    public void	AddSwimTime(float fSwimTime)
    {
    	if (m_abAchievementDone[(int)AchievementType.SWIM_FOR_TIME])
			return;
			
        m_fPartialSwimTime += fSwimTime;

        // Strict comparison, so a partial of exactly 7 seconds waits for the next call before
        // flushing.
        if (m_fPartialSwimTime > mk_fMinSwimTimeForUpdate)
    	{
	        float fTotalSwimTime = SaveLoad.GetFloat(mk_sSaveDataPrefix + AchievementType.SWIM_FOR_TIME.ToString()) + m_fPartialSwimTime;

	        SaveLoad.SetFloat(mk_sSaveDataPrefix + AchievementType.SWIM_FOR_TIME.ToString(), fTotalSwimTime);

	        float fSwimRatio = fTotalSwimTime / mk_fSwimTimeForAchievement;

	        if (fSwimRatio > 1f)
	            fSwimRatio = 1f;

	        if (UnityAchievementManager.SetAchievementRatio(AchievementType.SWIM_FOR_TIME, fSwimRatio, m_bDebug) && fSwimRatio >= 1f)
	    		m_abAchievementDone[(int)AchievementType.SWIM_FOR_TIME] = true;

    		m_fPartialSwimTime = 0f;
    	}
    }

    public void	CheckFallFromHeightAchievement()
    {
    	if (m_abAchievementDone[(int)AchievementType.FALL_FROM_HIGHT])
    		return;
    	
    	// Called from StatsHeightAchiArea when the tramp enters that trigger.
    	if (UnityAchievementManager.SetAchievementDone(AchievementType.FALL_FROM_HIGHT, m_bDebug))
    		m_abAchievementDone[(int)AchievementType.FALL_FROM_HIGHT] = true;
    }
    #endregion
    
	#region Public static methods
    /// <summary>
    /// A zero minute count is treated as not yet loaded and read from the save, so this works
    /// before any Statistics Awake. The result is whole minutes times 60 plus truncated seconds: 12
    /// minutes and 34.7 seconds give 754.
    /// </summary>
    public static int GetPlayedTimeInSeconds()
    {
		if (m_iTotalPlayMinutes == 0)
			m_iTotalPlayMinutes = SaveLoad.GetInt(mk_sTotalPlayMinutes, 0);
			
    	return (m_iTotalPlayMinutes * 60) + (int)m_fCurrentPlayTime;
    }
    #endregion
    
	#region Private methods
	#region Achievements
    /// <summary>
    /// The active scene name selects the level's collectible achievement, used both as the flag
    /// index and as the achievement to report. The ratio is the latest one stored by
    /// SetCollectableCatchedRatioInLevel.
    /// </summary>
    private void UpdateCollectibleRatioAchievement()
    {
    	if (!m_abAchievementDone[(int)m_oLevelCollectablesTotal[SceneManager.GetActiveScene().name]])
    	{
            if (UnityAchievementManager.SetAchievementRatio((AchievementType)m_oLevelCollectablesTotal[SceneManager.GetActiveScene().name], m_fNewCollectibleRatio, m_bDebug) && m_fNewCollectibleRatio >= 1f)
            	m_abAchievementDone[(int)m_oLevelCollectablesTotal[SceneManager.GetActiveScene().name]] = true;
    	}
    }

    private void TriggerTrampEnter(GameObject oTramp)
    {
    	m_bTrampInSkatePark = true;
    }

    private void TriggerTrampExit(GameObject oTramp)
    {
    	m_bTrampInSkatePark = false;
    }

    private void MoonShow()
    {
    	// Starts a fresh moon session unless PLAY_BY_NIGHT is done; ComputeMoonShowTime then
    	// counts time while m_bMoonShowed is true.
    	if (m_abAchievementDone[(int)AchievementType.PLAY_BY_NIGHT])
			return;
		
		m_bMoonShowed = true;
		m_fMoonShowTime = 0f;
    }

    private void MoonHide()
    {
		// Flushes the unsaved part of the session, then clears the session even if the manager
		// rejected the update.
		if (m_bMoonShowed)
		{
    		UpdatePlayByNightAchievement();
			m_bMoonShowed = false;
			m_fMoonShowTime = 0f;
		}
    }

    private void UpdatePlayByNightAchievement()
    {
        // Adds the unsaved session seconds to the saved total and clamps the ratio at 1. For
        // example, 2385 saved plus 30.5 unsaved saves 2415.5 and reports 1.
        float fTotalMoonShowTime = SaveLoad.GetFloat(mk_sSaveDataPrefix + AchievementType.PLAY_BY_NIGHT.ToString()) + m_fMoonShowTime;

        SaveLoad.SetFloat(mk_sSaveDataPrefix + AchievementType.PLAY_BY_NIGHT.ToString(), fTotalMoonShowTime);

        float fMoonShowRatio = fTotalMoonShowTime / mk_fMoonShowTimeForAchievement;

        if (fMoonShowRatio > 1)
            fMoonShowRatio = 1;

        if (UnityAchievementManager.SetAchievementRatio(AchievementType.PLAY_BY_NIGHT, fMoonShowRatio, m_bDebug))
        {
        	if (fMoonShowRatio >= 1f)
        		m_abAchievementDone[(int)AchievementType.PLAY_BY_NIGHT] = true;
		        	
        	// Reset only when the manager accepts; otherwise ComputeMoonShowTime subtracts one
        	// update period instead.
        	m_fMoonShowTime = 0f;
    	}
    }

    private void BossCompleted()
    {
		// Boss defeats are counted in the save, so the second defeat gives 2 / 2 = 1.
		float fCompletedTotal = SaveLoad.GetFloat(mk_sSaveDataPrefix + AchievementType.FINAL_BOSS_TWICE.ToString()) + 1f;

		SaveLoad.SetFloat(mk_sSaveDataPrefix + AchievementType.FINAL_BOSS_TWICE.ToString(), fCompletedTotal);

		CheckFinalBossAchievement(fCompletedTotal);
		
    	// Exactly 1 only on the first saved defeat, so the speed and low-death achievements are
    	// judged once, at that completion.
    	if (fCompletedTotal == 1f)
		{
			CheckGodSpeedAchievement();
			CheckDieEthernalAchievement();
		}
    }

	private void CheckGodSpeedAchievement()
	{
		// Compares whole minutes only; the seconds of the current minute are ignored.
		if (!m_abAchievementDone[(int)AchievementType.GOD_SPEED] && m_iTotalPlayMinutes < mk_iMinMinutesForGodSpeedAchievement)
		{
			if (UnityAchievementManager.SetAchievementDone(AchievementType.GOD_SPEED, m_bDebug))
    			m_abAchievementDone[(int)AchievementType.GOD_SPEED] = true;
		}
	}

	private void CheckDieEthernalAchievement()
	{
		if (!m_abAchievementDone[(int)AchievementType.RIDE_ETERNAL])
		{
			// Reads the local death counter that Dead increments; fewer than 10 deaths qualify.
			if (SaveLoad.GetFloat(mk_sDeathTimesLocal) < mk_fMinDeathForDieEthernalAchievement)
			{
				if (UnityAchievementManager.SetAchievementDone(AchievementType.RIDE_ETERNAL, m_bDebug))
	    			m_abAchievementDone[(int)AchievementType.RIDE_ETERNAL] = true;
	    	}
    	}
	}

	private void CheckFinalBossAchievement(float fTotalBossCompleted)
	{
        float fBossCompletedRatio = fTotalBossCompleted / mk_fBossTwiceTotal;

        if (UnityAchievementManager.SetAchievementRatio(AchievementType.FINAL_BOSS_TWICE, fBossCompletedRatio, m_bDebug) && fBossCompletedRatio >= 1f)
        	m_abAchievementDone[(int)AchievementType.FINAL_BOSS_TWICE] = true;
	}
	#endregion
	
	#region Statistics
    private void ComputePlayTime()
    {
		// Seconds past 60 carry into the next minute: 59.99 plus 0.02 leaves 0.01 and adds one
		// minute. That minute is saved at once, so the save is written once per completed minute.
		m_fCurrentPlayTime += Time.deltaTime;

		if (m_fCurrentPlayTime >= mk_fSecondsInMinute)
		{
			m_fCurrentPlayTime -= mk_fSecondsInMinute;
    		m_iTotalPlayMinutes++;
    
	        SaveLoad.SetInt(mk_sTotalPlayMinutes, m_iTotalPlayMinutes);
		}		
    }

    private void ComputeMoonShowTime()
    {
    	// Time accumulates while the moon is shown and is flushed every 30 seconds. A successful
    	// flush resets it to 0, so the subtraction runs only when the manager rejected the update.
    	if (m_bMoonShowed)
    	{
			m_fMoonShowTime += Time.deltaTime;
			
			if (m_fMoonShowTime > mk_fMoonShowUpdateTime)
			{
        		UpdatePlayByNightAchievement();
				if (m_fMoonShowTime > mk_fMoonShowUpdateTime)
					m_fMoonShowTime -= mk_fMoonShowUpdateTime;
			}
		}
	}
    #endregion
    
    #region Awake methods
    private void SetupSecretAreas()
    {
        // Seven fixed keys, matching mk_fTotalSecretAreasInGame, each starting from its saved flag
        // or 0. The key format must match the one SecredAreaUnlocked builds from the active scene
        // name.
        m_oSecretAreaUnlocked = new Hashtable();

		string sSecretAreaName = mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_02a] + "_SecretArea_1";
		m_oSecretAreaUnlocked.Add(sSecretAreaName, SaveLoad.GetInt(sSecretAreaName, 0));

		sSecretAreaName = mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_03] + "_SecretArea_1";
		m_oSecretAreaUnlocked.Add(sSecretAreaName, SaveLoad.GetInt(sSecretAreaName, 0));

		sSecretAreaName = mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_03] + "_SecretArea_2";
		m_oSecretAreaUnlocked.Add(sSecretAreaName, SaveLoad.GetInt(sSecretAreaName, 0));

		sSecretAreaName = mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_04] + "_SecretArea_1";
		m_oSecretAreaUnlocked.Add(sSecretAreaName, SaveLoad.GetInt(sSecretAreaName, 0));

		sSecretAreaName = mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_04] + "_SecretArea_2";
		m_oSecretAreaUnlocked.Add(sSecretAreaName, SaveLoad.GetInt(sSecretAreaName, 0));

		sSecretAreaName = mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_04] + "_SecretArea_3";
		m_oSecretAreaUnlocked.Add(sSecretAreaName, SaveLoad.GetInt(sSecretAreaName, 0));

		sSecretAreaName = mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_05] + "_SecretArea_1";
		m_oSecretAreaUnlocked.Add(sSecretAreaName, SaveLoad.GetInt(sSecretAreaName, 0));
	}

	private void SetupCollectables()
	{
        // Maps each level's scene name to its collectible achievement; a scene not listed here has
        // no entry for UpdateCollectibleRatioAchievement to find.
        m_oLevelCollectablesTotal = new Hashtable();

		m_oLevelCollectablesTotal.Add(mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_01], 	AchievementType.COLLECTIBLE_LEV_1);
		m_oLevelCollectablesTotal.Add(mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_02a], AchievementType.COLLECTIBLE_LEV_2A);
		m_oLevelCollectablesTotal.Add(mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_03], 	AchievementType.COLLECTIBLE_LEV_3);
		m_oLevelCollectablesTotal.Add(mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_04], 	AchievementType.COLLECTIBLE_LEV_4);
		m_oLevelCollectablesTotal.Add(mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_02b], AchievementType.COLLECTIBLE_LEV_2B);
		m_oLevelCollectablesTotal.Add(mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_05], 	AchievementType.COLLECTIBLE_LEV_5);
	}

	private void SetupLimitHashTable()
    {
		// Lists only the seven achievements that UpdateAchievementStatus reconciles;
		// LoadProgressionStatus unboxes the entry as float.
		m_oAchievementsLimit = new Hashtable();

		m_oAchievementsLimit.Add(AchievementType.DIE_MANY_TIMES,mk_fNumOfDeathFor_DieTimesAchievement);
		m_oAchievementsLimit.Add(AchievementType.FINAL_BOSS_TWICE,		mk_fBossTwiceTotal);
		m_oAchievementsLimit.Add(AchievementType.USE_PORTALS,			mk_fUsePortalTime);
		m_oAchievementsLimit.Add(AchievementType.RAIN_FOREVER,			mk_fRainLimitForAchievement);
		m_oAchievementsLimit.Add(AchievementType.WALK_FOR_MILES,		mk_fWalkTimeForAchievement);
		m_oAchievementsLimit.Add(AchievementType.SWIM_FOR_TIME,			mk_fSwimTimeForAchievement);
		m_oAchievementsLimit.Add(AchievementType.PLAY_BY_NIGHT,			mk_fMoonShowTimeForAchievement);
	}
	#endregion
	
	#region SaveLoad Achievements
	private void LoadProgressionStatus(AchievementType eAchievement)
	{
        if (m_abAchievementDone[(int)eAchievement])
        	return;

        // Turns the manager's ratio back into a count; for example, USE_PORTALS at 0.5 gives 12.5.
        // If that is at least the saved count, the save is raised to it. Otherwise the ratio is
        // rebuilt from that same value and sent to the manager, and the flag is set if it reaches
        // 1.
        float fTotal = UnityAchievementManager.GetAchievementRatio(eAchievement) * (float)m_oAchievementsLimit[eAchievement];
		string sSaveToken = mk_sSaveDataPrefix + eAchievement.ToString();
		
		if (fTotal >= SaveLoad.GetFloat(sSaveToken))
		{
        	SaveLoad.SetFloat(sSaveToken, fTotal);
		}
		else
		{
        	float fRatio = fTotal / (float)m_oAchievementsLimit[eAchievement];
        	
        	if (UnityAchievementManager.SetAchievementRatio(eAchievement, fRatio, m_bDebug) && fRatio >= 1f)
        		m_abAchievementDone[(int)eAchievement] = true;
		}
    }

	private void UpdateAchievementStatus()
	{
        // Covers every enum value from RIDE_ETERNAL up to, but not including, COUNT. The limit
        // table is built after this and before the calls that read it.
        for (AchievementType eAchievement = AchievementType.RIDE_ETERNAL; eAchievement < AchievementType.COUNT; eAchievement++)
        	m_abAchievementDone[(int)eAchievement] = UnityAchievementManager.IsAchievementDone(eAchievement);
			
		SetupLimitHashTable();
		
		LoadProgressionStatus(AchievementType.DIE_MANY_TIMES);
		LoadProgressionStatus(AchievementType.FINAL_BOSS_TWICE);
		LoadProgressionStatus(AchievementType.USE_PORTALS);
		LoadProgressionStatus(AchievementType.RAIN_FOREVER);
		LoadProgressionStatus(AchievementType.WALK_FOR_MILES);
		LoadProgressionStatus(AchievementType.SWIM_FOR_TIME);
		LoadProgressionStatus(AchievementType.PLAY_BY_NIGHT);
	}

    private void CheckDeathAchievement()
    {
		if (m_abAchievementDone[(int)AchievementType.DIE_MANY_TIMES])
			return;
		
		// The ratio is not clamped, so deaths past 100 report values above 1.
		float fDeathCountRatio = SaveLoad.GetFloat(mk_sSaveDataPrefix + AchievementType.DIE_MANY_TIMES.ToString()) / mk_fNumOfDeathFor_DieTimesAchievement;

        if (UnityAchievementManager.SetAchievementRatio(AchievementType.DIE_MANY_TIMES, fDeathCountRatio, m_bDebug) && fDeathCountRatio >= 1f)
        	m_abAchievementDone[(int)AchievementType.DIE_MANY_TIMES] = true;
    }

    private void CheckDieBeginAchievement()
    {
    	if (m_abAchievementDone[(int)AchievementType.DIE_BEGIN])
    		return;

        // Requires both the Level_01 scene and the tramp's x below -31 at the moment Dead is
        // called.
        if (SceneManager.GetActiveScene().name.Equals(mk_asLevelsName[(int)GameManager.GameLevel.LEVEL_01]))
        {
        	if (TrampTransform.position.x < mk_fMinxPositionForDieBeginAchievement)
            	if (UnityAchievementManager.SetAchievementDone(AchievementType.DIE_BEGIN, m_bDebug))
            		m_abAchievementDone[(int)AchievementType.DIE_BEGIN] = true;
        }
    }
	#endregion
    #endregion
}
