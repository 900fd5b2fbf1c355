/*
 * Plays the ending after the final boss dies. It brings the player out of the god state if needed
 * and runs the end cinematic. It then fades in a set of texts, waits, fades them out, and shows
 * the credits before returning to the menu. Each step picks between the normal and the alternative
 * text sets by comparing the saved collected count with CollectableManager.TotalCollectableCount,
 * read again at every step. Fade completions are counted per text, and once the skip delay has
 * passed, a touch shortens the fade-in or the wait before the fade-out.
 */
using UnityEngine;
using LantaRa;
using LantaRa.InputSystem;
using PRIRALIX;

public class FinalBossEndCinematic : MonoBehaviour 
{
	[SerializeField]
	private float m_fBeforeFadingOutDelay = 5.0f;
	[SerializeField]
	private float m_fBeforeAlternativeFadingOutDelay = 5.0f;
	[SerializeField]
	private float m_fSkipDelay = 2.0f;
	[SerializeField]
	private StoryChapterName m_eName = StoryChapterName.MEMORY_THE_END;
	[SerializeField]
	private StoryChapterName m_eAlternativeName = StoryChapterName.MEMORY_THE_SECRET_END;
	[SerializeField]
	private string m_sStoryVO = "VO_outro_";
	[SerializeField]
	private string m_sAlternativeStoryVO = "VO_outro_special_";
	[SerializeField]
	private float m_fFadeInVO = 1F;
	[SerializeField]
	private float m_fFadeOutVO = 2F;
	
    [SerializeField]
	private FinalBoss m_oFinalBoss = null;
	[SerializeField]
	private Cinematic m_oFinalBossEndCinematic = null;
	[SerializeField]
	private MaskManager m_oMaskManager = null;
	[SerializeField]
	private NewMaskInput m_oNewMaskInput = null;
	[SerializeField]
	private TrampPlayerInput	m_oTrampPlayerInput	= null;
	[SerializeField]
	private CharStateWalkThroughFinalDoor m_oCharStateWalkThroughFinalDoor = null;
	
	[SerializeField]
	private FadeTextTrigger[] m_aoFinalFadeInText = null;
	[SerializeField]
	private FadeTextTrigger[] m_aoFinalFadeOutText = null;
	
	[SerializeField]
	private FadeTextTrigger[] m_aoAlternativeFinalFadeInText = null;
	[SerializeField]
	private FadeTextTrigger[] m_aoAlternativeFinalFadeOutText = null;
	
	[SerializeField]
	private GameObject m_oFinalCredits = null;
	[SerializeField]
	private GUI_Credits m_oGUIFinalCredits = null;
	
	[SerializeField]
	private GUI_BlackBands m_oBlackBands = null;
	
	[SerializeField]
	private InputManager m_oInputManager = null;
	[SerializeField]
	private InputManager m_oInputSystem = null;
	[SerializeField]
	private GameManager m_oGameManager = null;
	
	/// <summary>
	/// Set by EnableSkip after m_fSkipDelay and cleared once the fade-out ends; touches do nothing
	/// while it is false.
	/// </summary>
	private bool m_bSkipFade = false;
	/// <summary>
	/// True from the start of the text fade-in until every fade-in text has finished, which tells
	/// ScreenSelected which phase to shorten.
	/// </summary>
	private bool m_bFadeIn	= false;
	/// <summary>
	/// Tells Update to call HumanState once the mask input allows the god transition again.
	/// </summary>
	private bool m_bBackToHuman = false;
	private Timer m_oSkipTimer = null;
	private Timer m_oBeforeFadingOutTimer = null;
	/// <summary>
	/// Counts finished fades of the current text set; it is reset before the fade-in and again
	/// before the fade-out.
	/// </summary>
	private int m_iFinalFadeCount = 0;
	
	protected void Awake()
	{
		m_oSkipTimer = gameObject.AddComponent<Timer>();
		m_oBeforeFadingOutTimer = gameObject.AddComponent<Timer>();
		m_oFinalCredits.SetActive(false);
	}
	
	protected void OnEnable()
	{
		m_oFinalBoss.OnDeadBoss += StartFinalBossCinematic;
		m_oFinalBossEndCinematic.OnCinematicFinished += FinalCinematicFinished;
		
        m_oInputSystem.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.TOUCH, ScreenSelected);
	}
	
	protected void OnDisable()
	{
		m_oFinalBoss.OnDeadBoss -= StartFinalBossCinematic;
		m_oFinalBossEndCinematic.OnCinematicFinished -= FinalCinematicFinished;
	
        m_oInputSystem.InputDispatcher.DeregisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.TOUCH, ScreenSelected);
	}
	
	private void Update()
	{
		// Checked every frame because the switch back to human must wait until
		// TransitionToFromGodEnabled becomes true.
		if(m_bBackToHuman)
		{
			if(m_oNewMaskInput.TransitionToFromGodEnabled)
			{
				m_bBackToHuman = false;
				m_oMaskManager.HumanState();
			}
		}
	}
	
	protected void ScreenSelected(Vector3 v3Point, int iID) 
	{
		if(m_bSkipFade)
		{
			if(!m_bFadeIn)
			{
				// During the wait between fade-in and fade-out, a touch finishes the timer at
				// once.
				if(m_oBeforeFadingOutTimer.IsRunning)
				{
					m_oBeforeFadingOutTimer.FinishTimer();
				}
			}
			else
			{
				// During the fade-in, a touch forces every text of the active set to its end.
				if(SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) == CollectableManager.TotalCollectableCount)
				{
					FadeToEnd(m_aoAlternativeFinalFadeInText);
				}
				else
				{
					FadeToEnd(m_aoFinalFadeInText);
				}
			}
		}
	}
	
	private void FadeToEnd(FadeTextTrigger[] aoFTT)
	{
		for(int iIndex = 0;iIndex < aoFTT.Length;++iIndex)
		{
			aoFTT[iIndex].FadeToEnd();
		}
	}
	
	private void Fade(FadeTextTrigger[] aoFTT)
	{
		for(int iIndex = 0;iIndex < aoFTT.Length;++iIndex)
		{
			aoFTT[iIndex].Fade();
		}
	}
	
	private void RegisterToFinishFade(FadeTextTrigger[] aoFTT, System.Action OnFinishFade)
	{
		for(int iIndex = 0;iIndex < aoFTT.Length;++iIndex)
		{
			aoFTT[iIndex].OnFinishFade += OnFinishFade;
		}
	}
	
	private void DeregisterToFinishFade(FadeTextTrigger[] aoFTT, System.Action OnFinishFade)
	{
		for(int iIndex = 0;iIndex < aoFTT.Length;++iIndex)
		{
			aoFTT[iIndex].OnFinishFade -= OnFinishFade;
		}
	}
	
	private void StartFinalBossCinematic()
	{
		// In the god state, the return to human is left to Update; otherwise the god transition is
		// switched off for the ending.
		if(m_oMaskManager.IsInGodState)
		{
			m_bBackToHuman = true;
		}
		else
		{
			m_oNewMaskInput.TransitionToFromGodEnabled = false;
		}
		
		m_oFinalBossEndCinematic.StartCinematic();
		m_oBlackBands.SetDontShowInGame(true);
	}
	
	private void FinalCinematicFinished()
	{
        // Input stays off until EnableSkip turns it back on after m_fSkipDelay seconds.
        m_oInputSystem.DeactivateInput();
		m_oTrampPlayerInput.Disable();
		m_iFinalFadeCount = 0;

		if(SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) == CollectableManager.TotalCollectableCount)
		{
			Fade(m_aoAlternativeFinalFadeInText);
			RegisterToFinishFade(m_aoAlternativeFinalFadeInText, FinishedFadeInFinalText);
			// The voice-over name is the set's prefix followed by EN.
			m_oGameManager.PlayVOFadeIn(m_sAlternativeStoryVO + "EN", m_fFadeInVO);
			
			// Each chapter key is set to 1 the first time it is seen, and that adds one to the
			// unseen memory count. The alternative path marks both the alternative chapter and
			// m_eName.
			if(SaveLoad.GetInt(m_eAlternativeName.ToString(), -1) != 1)
			{
				int iUnseenStoryChapters = SaveLoad.GetInt(GameManager.KeyUnseenMemory, 0);
				SaveLoad.SetInt(GameManager.KeyUnseenMemory, ++iUnseenStoryChapters);
				SaveLoad.SetInt(m_eAlternativeName.ToString(), 1);
			}
		}
		else
		{
			Fade(m_aoFinalFadeInText);
			RegisterToFinishFade(m_aoFinalFadeInText, FinishedFadeInFinalText);
			m_oGameManager.PlayVOFadeIn(m_sStoryVO + "EN", m_fFadeInVO);
		}
		
		if(SaveLoad.GetInt(m_eName.ToString(), -1) != 1)
		{
			int iUnseenStoryChapters = SaveLoad.GetInt(GameManager.KeyUnseenMemory, 0);
			SaveLoad.SetInt(GameManager.KeyUnseenMemory, ++iUnseenStoryChapters);
			SaveLoad.SetInt(m_eName.ToString(), 1);
		}

		m_bFadeIn = true;

		m_oSkipTimer.Start(m_fSkipDelay, EnableSkip);
	}
	
	private void EnableSkip()
	{
		m_bSkipFade = true;
        m_oInputSystem.ActivateInput();
	}
	
	private void FinishedFadeInFinalText()
	{
		++m_iFinalFadeCount;

		// Goes on only when every text of the active set has finished: with 3 texts, the first two
		// calls return and the third call continues.
		if((SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) == CollectableManager.TotalCollectableCount && m_iFinalFadeCount < m_aoAlternativeFinalFadeInText.Length)
		|| (SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) != CollectableManager.TotalCollectableCount && m_iFinalFadeCount < m_aoFinalFadeInText.Length))
		{
			return;
		}
		
		if(SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) == CollectableManager.TotalCollectableCount)
		{
			DeregisterToFinishFade(m_aoAlternativeFinalFadeInText, FinishedFadeInFinalText);
			m_oBeforeFadingOutTimer.Start(m_fBeforeAlternativeFadingOutDelay, FinalFadeOut);
		}
		else
		{
			DeregisterToFinishFade(m_aoFinalFadeInText, FinishedFadeInFinalText);
			m_oBeforeFadingOutTimer.Start(m_fBeforeFadingOutDelay, FinalFadeOut);
		}
	
		// From here until the timer fires, a touch shortens the wait instead of the fade-in.
		m_bFadeIn = false;
	}
	
	private void FinalFadeOut()
	{
		// The fade-out reuses the counter, so the count restarts from zero.
		m_iFinalFadeCount = 0;

		if(SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) == CollectableManager.TotalCollectableCount)
		{
			Fade(m_aoAlternativeFinalFadeOutText);
			RegisterToFinishFade(m_aoAlternativeFinalFadeOutText, FinishedFadeOutFinalText);
		}
		else
		{
			Fade(m_aoFinalFadeOutText);
			RegisterToFinishFade(m_aoFinalFadeOutText, FinishedFadeOutFinalText);
		}

		// FadeOut character movement sounds fade
		m_oCharStateWalkThroughFinalDoor.FadeOutAndStopAudioFade();
	}
	
	private void FinishedFadeOutFinalText()
	{
		++m_iFinalFadeCount;
		if((SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) == CollectableManager.TotalCollectableCount && m_iFinalFadeCount < m_aoAlternativeFinalFadeOutText.Length) 
		|| (SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) != CollectableManager.TotalCollectableCount && m_iFinalFadeCount < m_aoFinalFadeOutText.Length))
		{
			return;
		}
		
		// Skipping stops and input is turned off before the credits appear.
		m_bSkipFade = false;
		m_oInputSystem.DeactivateInput();
		m_oGameManager.StopVOFadeOut(m_fFadeOutVO, false);
	
		if(SaveLoad.GetInt(CollectableManager.CollectablesCollectedKey, 0) == CollectableManager.TotalCollectableCount)
		{
			DeregisterToFinishFade(m_aoAlternativeFinalFadeOutText, FinishedFadeOutFinalText);
		}
		else
		{
			DeregisterToFinishFade(m_aoFinalFadeOutText, FinishedFadeOutFinalText);
		}
		
		m_oFinalCredits.SetActive(true);
		// EndFinalCredits removes this subscription and then returns to the menu.
		m_oGUIFinalCredits.OnCreditsScrollFinished += EndFinalCredits;
	}
	
	private void EndFinalCredits()
	{
		m_oGUIFinalCredits.OnCreditsScrollFinished -= EndFinalCredits;
		
		m_oGameManager.BackToMenu();
	}
}
