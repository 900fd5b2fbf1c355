/*
 * Runs the options panel: sound and music toggles, touch input type, language flag, legal page,
 * cloud load and joystick focus targets. Each enable loads sound, music, input type and language
 * into the UI and subscribes to the save-reset callback; each disable writes sound and music back
 * to Options and unsubscribes. Toggle clicks update AudioManager at once and raise OnSoundChange
 * or OnMusicChange, but saving them waits until disable. Panel buttons move joystick focus by
 * passing a first selectable and its cached position to JoystickNavigation.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GUI_Options : MonoBehaviour
{
    // Delegates
    public delegate void MusicEvent(bool bMusicOn);


    // Events
    public event MusicEvent OnMusicChange;
    /// <summary>
    /// Both this event and OnMusicChange are raised with the new state after AudioManager has taken
    /// it; having no handler is allowed.
    /// </summary>
    public event MusicEvent OnSoundChange;


    // Static
    private const string mk_sLegalPage = "https://www.iubenda.com/privacy-policy/00000000";

    [SerializeField]
    private GameObject m_oOptionsObjects = null;

    [SerializeField]
    private GameObject m_oLegal = null;

    [SerializeField]
    private GameObject m_oLanguages = null;

    /// <summary>
    /// Shown while sound is off; m_oMusicImage works the same way for music.
    /// </summary>
    [SerializeField, Header("Sounds")]
    private GameObject m_oSoundImage = null;

    [SerializeField]
    private GameObject m_oMusicImage = null;

    [SerializeField]
    private RectTransform m_rtSound = null;

    [SerializeField]
    private RectTransform m_rtMusic = null;

    [SerializeField]
    private RectTransform m_rtSoundCircle = null;

    [SerializeField]
    private AudioSource m_oMusicSource = null;

    [SerializeField, Header("Credits")]
    private GameObject m_oCredits = null;

    [SerializeField, Header("Input")]
    private GUI_InputButtonTransition m_oInputTouch = null;

    [SerializeField]
    private GUI_InputButtonTransition m_oInputVS = null;

    [SerializeField]
    private GameObject m_oInputCircle = null;

	[SerializeField, Header("Language")]
	private GameObject m_oLanguagePanel = null;

	[SerializeField]    
	private Image m_imgCurrentLanguage = null;

    [SerializeField]
    private GUI_Flag[] m_dFlags = null;

    [SerializeField, Header("CloudSave")]
    private GameObject m_oCloudSavesButton;

    [Header("Android TV")]
    [SerializeField] private GUI_ButtonNavigation m_oOptionMenuFirstSelectable = null;
    /// <summary>
    /// Zero means the position is not cached yet; Update fills this and the two positions below on
    /// the first frame their selectable is assigned.
    /// </summary>
    private Vector3 m_v3OptionMenuFirstSelectable = Vector3.zero;
    [SerializeField] private GUI_ButtonNavigation m_oLanguageMenuFirstSelectable = null;
    [SerializeField] private GUI_ButtonNavigation m_oCreditsFirstSelectable = null;
    private Vector3 m_v3LanguageMenuFirstSelectable = Vector3.zero;
    private Vector3 m_v3CreditsFirstSelectable = Vector3.zero;
    [SerializeField] private JoystickNavigation m_oJoystickNavigation = null;
    [SerializeField] private LantaRa.InputSystem.JoystickInputController m_oJoystickInputController = null;

    private bool m_bMusicOn = default( bool );
	private bool m_bSoundOn = default( bool );
    private PRIRALIX.TouchInputType m_eInputType = default( PRIRALIX.TouchInputType );


    private void OnEnable()
    {
        Setup();
        LantaRa.SaveLoad.ResetSettingsCallback += ResetSettings;
	}

    private void OnDisable()
    {
        UpdateOptionsSettings();
        LantaRa.SaveLoad.ResetSettingsCallback -= ResetSettings;
    }

    /// <summary>
    /// The cloud save button is shown only when assigned; the options root, credits and language
    /// panel start hidden.
    /// </summary>
    private void Start()
    {
        if(m_oCloudSavesButton != null)
        {
            m_oCloudSavesButton.SetActive(true);
        }
        m_oOptionsObjects.SetActive( false );

        if(m_oCredits != null)
        {
            m_oCredits.SetActive(false);
        }

		if( m_oLanguagePanel != null )
		{
			m_oLanguagePanel.SetActive( false );
		}
    }

    void Update()
    {
        if(m_oCreditsFirstSelectable != null && m_v3CreditsFirstSelectable == Vector3.zero)
        {
            m_v3CreditsFirstSelectable = m_oCreditsFirstSelectable.gameObject.transform.position;
        }
        if( m_oLanguageMenuFirstSelectable != null && m_v3LanguageMenuFirstSelectable == Vector3.zero)
        {
            m_v3LanguageMenuFirstSelectable = m_oLanguageMenuFirstSelectable.gameObject.transform.position;
        }
        if( m_oOptionMenuFirstSelectable != null && m_v3OptionMenuFirstSelectable == Vector3.zero )
        {
            m_v3OptionMenuFirstSelectable = m_oOptionMenuFirstSelectable.gameObject.transform.position;
        }
    }

    private void Setup()
    {
        m_bSoundOn = Options.IsSoundOn();
		m_oSoundImage.SetActive( !m_bSoundOn );

        m_bMusicOn = Options.IsMusicOn();
		m_oMusicImage.SetActive( !m_bMusicOn );

        // Music is started here only when enabled; it is not stopped when disabled.
        if( m_oMusicSource != null && m_bMusicOn)
        {
            m_oMusicSource.Play();
        }

        CheckInputType();
		CheckLanguage();
	}

	private void UpdateOptionsSettings()
	{
        // The only place the toggles are saved to Options.
        Options.SetMusicOn( m_bMusicOn );
        Options.SetSoundOn( m_bSoundOn );
    }

	private void CheckInputType()
	{
		// With nothing saved the default -1 is read. If that value is INVALID, OnInputTap(0) saves
		// 0 and re-enters this method, which reloads the field, so the switch below sees type 0.
		m_eInputType = ( PRIRALIX.TouchInputType ) LantaRa.SaveLoad.GetInt( PRIRALIX.TrampPlayerInput.TouchInputTypeKey, -1 );

		if( m_eInputType == PRIRALIX.TouchInputType.INVALID )
		{
			OnInputTap( 0 );
		}

		// Only VIRTUAL_STICK selects the stick button; every other value selects touch.
		switch( m_eInputType )
		{
			case PRIRALIX.TouchInputType.VIRTUAL_STICK:
			{
				m_oInputTouch.Selected = false;
				m_oInputVS.Selected = true;
				break;
			}
			default:
			{
				m_oInputTouch.Selected = true;
				m_oInputVS.Selected = false;
				break;
			}
		}
	}

	private void CheckLanguage()
	{
		LantaRa.LanguageCode eCode = LantaRa.LocalizationManager.CurrentLanguage;

		// The first flag with the current code sets the sprite; with no match the sprite keeps its
		// previous value.
		foreach( var oFlag in m_dFlags )
		{
			if(eCode == oFlag.LanguageCode)
			{
				m_imgCurrentLanguage.sprite = oFlag.Flag;
				break;
			}
		}
	}

	#region Click
	private void SetSound( bool bSoundOn )
	{
		m_bSoundOn = bSoundOn;

		m_oSoundImage.SetActive( !m_bSoundOn );

		AudioManager.SetSoundOn( m_bSoundOn );

		if( OnSoundChange != null )
		{
			OnSoundChange( m_bSoundOn );
		}
	}

	private void SetMusic( bool bMusicOn )
	{
		m_bMusicOn = bMusicOn;

		m_oMusicImage.SetActive( !m_bMusicOn );

		AudioManager.SetMusicOn( m_bMusicOn );

		PlayMusicIfEnabled();

		if( OnMusicChange != null )
		{
			OnMusicChange( m_bMusicOn );
		}
	}

	// Unity editor
	public void OnSoundClick()
	{
		SetSound( !m_bSoundOn );
	}

	// Unity editor
	public void OnMusicClick()
	{
		SetMusic( !m_bMusicOn );
	}

    // Unity editor
    public void OnLegalClick()
    {
        Application.OpenURL(mk_sLegalPage);
    }

    // Unity editor
    public void OnCloudSaveClick()
    {
        LantaRa.SaveLoad.ForceLoadFromCloud();
    }

    // Unity editor
    public void OnInputTap( int iType )
	{
		PRIRALIX.TouchInputType eType = ( PRIRALIX.TouchInputType ) iType;

		// Tapping the type that is already active returns before any save write.
		if( m_eInputType == eType )
		{
			return;
		}

		LantaRa.SaveLoad.SetInt( PRIRALIX.TrampPlayerInput.TouchInputTypeKey, iType );

		CheckInputType();
    }

	// Unity editor
	public void OnLanguageSelect( string sCode )
	{
		// Enum.Parse accepts a member name or numeric string and throws for anything else.
		LantaRa.LocalizationManager.SetLanguage( ( LantaRa.LanguageCode ) ( int ) Enum.Parse( typeof( LantaRa.LanguageCode ), sCode ) );
		CheckLanguage();
    }

    // Unity editor
	public void OpenLanguagePanel()
	{
		m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oLanguageMenuFirstSelectable, m_v3LanguageMenuFirstSelectable, true);
	}

    // Unity editor
    public void OnLanguageDiscard()
    {
        m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oOptionMenuFirstSelectable, m_v3OptionMenuFirstSelectable, true);
    }

    // Unity editor
    public void ShowCreditPressed()
    {
        m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oCreditsFirstSelectable, m_v3CreditsFirstSelectable, true);
	}

    // Unity editor
    public void CreditClosePressed()
    {
        m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oOptionMenuFirstSelectable, m_v3OptionMenuFirstSelectable, true);
    }
    #endregion

    /// <summary>
    /// Starts or stops the music source to match m_bMusicOn; a missing source is allowed and
    /// skipped.
    /// </summary>
    public void PlayMusicIfEnabled()
    {
        if(m_oMusicSource != null)
        {
            if(m_bMusicOn)
            {
                m_oMusicSource.Play();
            }
            else
            {
                m_oMusicSource.Stop();
            }
        }
	}

    public void ResetSettings()
    {
        // After a reset the values are reloaded from Options and applied through SetMusic and
        // SetSound, so AudioManager and listeners get them too.
        SetMusic(Options.IsMusicOn());
        SetSound(Options.IsSoundOn());

        CheckInputType();
        // The saved language is applied before CheckLanguage refreshes the flag.
        LantaRa.LocalizationManager.SetSavedLanguage();
        CheckLanguage();
    }

    public void ShowOption()
    {
        m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oOptionMenuFirstSelectable, m_v3OptionMenuFirstSelectable, true);
    }
}
