/*
 * Graphics options panel for resolution, fullscreen, antialiasing and quality, with values saved
 * through SaveLoad. Awake loads the saved values into the dropdowns and builds the resolution
 * list. Close reads the widgets and either applies and saves them at once or, when the resolution
 * crosses the 1920-pixel width line, asks through GUI_Advice first. AdviceClosed then applies,
 * saves and quits, or reverts the resolution while still saving the other settings. Joystick
 * selection goes to the panel's first item on Show and back to the options menu after each path.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using LantaRa;

public class GUI_GraphicSettings : MonoBehaviour
{
	#region Constants

	private const string m_ksResolution = "Resolution";
	private const string m_ksFullscreen = "Fullscreen";
	private const string m_ksQuality = "Quality";
	private const string m_ksAntialiasing = "Antialiasing";
	private const int mk_iMinResolutionForHD = 1920;

	#endregion // Constants

	#region Serialize Fields

	[SerializeField]
	private GUI_DropdownNavigation m_oResolutionDropdownNavigation = null;
	[SerializeField]
	private Dropdown m_oResolutionDropdown = null;
	[SerializeField]
	private Dropdown m_oAntialiasingDropdown = null;
	[SerializeField]
	private Dropdown m_oQualityDropdown = null;
	[SerializeField]
	private GUI_Animator m_oGUI_GraphicSettings = null;
	[SerializeField]
	private GUI_InputButtonTransition m_uiFullscreen = null;
	[SerializeField]
	private GUI_InputButtonTransition m_uiWindowed = null;
	[SerializeField]
	private Button m_uiButtonFullscreen = null;
	[SerializeField]
	private Button m_uiButtonWindowed = null;
	[SerializeField]
	private bool m_bDebug = false;

	#region Standalone

	[SerializeField, Header("Standalone")]
	private GUI_ButtonNavigation m_oGraphicSettingsFirstSelectable = null;
	[SerializeField]
	private GUI_ButtonNavigation m_oOptionsFirstSelectable = null;

	[SerializeField]
	private JoystickNavigation m_oJoystickNavigation = null;

	#endregion // Standalone

	#endregion // Serialize Fields

	#region Private Fields

	#region Standalone

	private Vector3 m_v3GraphicSettingsFirstSelectable = Vector3.zero;
	private Vector3 m_v3OptionsFirstSelectable = Vector3.zero;

	#endregion // Standalone

	private Resolution[] m_aoResolution = null;
	private GUI_Advice m_oAdvice = null;
	private bool m_bActualFullscreen = false;
	private bool m_bNewFullscreen = false;
	private int m_iActualResIndex = 0;
	private int m_iNewResIndex = 0;
	private int m_iNewAA = 0;
    private int m_iNewQuality = 0;

	#endregion // Private Fields

	#region MonoBehaviour Functions

	private void Awake()
	{
		m_oAdvice = FindObjectOfType<GUI_Advice>();
		m_oGUI_GraphicSettings.gameObject.SetActive(false);
		
		// -1 marks no saved resolution; it and any index beyond the current list fall back to the
		// last entry below.
		m_iActualResIndex = SaveLoad.GetInt(m_ksResolution, -1);
		// Fullscreen defaults to on when nothing is saved.
		m_bActualFullscreen = (SaveLoad.GetInt(m_ksFullscreen, 1) == 1) ? (true) : (false);	
		// Dropdown order is 8x, 4x, 2x, off; any other level leaves the dropdown at its current
		// value.
		switch (Quality.AALevel)
		{
			case 8: { m_oAntialiasingDropdown.value = 0; } break;
			case 4: { m_oAntialiasingDropdown.value = 1; } break;
			case 2: { m_oAntialiasingDropdown.value = 2; } break;
			case 0: { m_oAntialiasingDropdown.value = 3; } break;
		}
        switch (Quality.QualityLevel)
        {
            case LantaRa.QualityLevel.HIGH: { m_oQualityDropdown.value = 0; } break;
            case LantaRa.QualityLevel.MEDIUM: { m_oQualityDropdown.value = 1; } break;
            case LantaRa.QualityLevel.LOW: { m_oQualityDropdown.value = 2; } break;
        }

		// Indices saved under Resolution refer to positions in this array, so they can point at a
		// different mode if the list changes.
		m_aoResolution = Screen.resolutions;
		if (m_iActualResIndex == -1 || m_iActualResIndex >= Screen.resolutions.Length)
		{
			m_iActualResIndex = m_aoResolution.Length - 1;
		}
		CreateResolutionOptions();
	}

	private void Start()
	{
		#region Standalone

		if (m_v3GraphicSettingsFirstSelectable == Vector3.zero)
		{
			m_v3GraphicSettingsFirstSelectable = m_oGraphicSettingsFirstSelectable.gameObject.transform.position;
		}
		if (m_v3OptionsFirstSelectable == Vector3.zero)
		{
			m_v3OptionsFirstSelectable = m_oOptionsFirstSelectable.gameObject.transform.position;
		}

		#endregion // Standalone
	}

	#endregion // MonoBehaviour Functions

	public void Show()
	{
		if (m_oGUI_GraphicSettings.gameObject.activeInHierarchy == false)
		{
			m_oGUI_GraphicSettings.gameObject.SetActive(true);
		}
		
		m_oGUI_GraphicSettings.PlayIn();
		SetFullscreenButtons(m_bActualFullscreen);
		m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oGraphicSettingsFirstSelectable, m_v3GraphicSettingsFirstSelectable, true);
	}

	private void CreateResolutionOptions()
	{
		System.Collections.Generic.List<Dropdown.OptionData> aoOptions = new System.Collections.Generic.List<Dropdown.OptionData>();
		// Options are added in reverse, so dropdown value v maps to array index Length-1-v; with 5
		// modes, index 4 shows as value 0 and index 1 as value 3.
		for (int i = m_aoResolution.Length - 1; i > -1; i--)
		{
			aoOptions.Add(new Dropdown.OptionData(m_aoResolution[i].width + "x" 
				+ m_aoResolution[i].height + " " + m_aoResolution[i].refreshRate + "Hz"));
		}
		m_oResolutionDropdown.options = aoOptions;
		m_oResolutionDropdown.value = Mathf.Abs(m_iActualResIndex - (m_aoResolution.Length - 1));

		// The dropdown's item slots are resized to the number of modes so every list item can
		// register.
		m_oResolutionDropdownNavigation.SetupDropdownItems(m_aoResolution.Length, true);
	}

	public void Close()
	{
		m_oGUI_GraphicSettings.PlayOut();
		m_bNewFullscreen = (m_uiFullscreen.Selected == true) ? (true) : (false);
		// Both branches compute Length-1-value; with 5 modes, value 2 gives index 2 and value 0
		// gives index 4.
		m_iNewResIndex = (m_oResolutionDropdown.value == 0) ? (m_aoResolution.Length - 1) :
			Mathf.Abs(m_oResolutionDropdown.value - (m_aoResolution.Length - 1));
		// Dropdown value 3 (off) matches no case and keeps 0.
		m_iNewAA = 0;
		switch (m_oAntialiasingDropdown.value)
		{
			case 0: { m_iNewAA = 8; } break;
			case 1: { m_iNewAA = 4; } break;
			case 2: { m_iNewAA = 2; } break;
		}
		// Values other than 0 and 1 give LOW.
		m_iNewQuality = (int)LantaRa.QualityLevel.LOW;
        switch (m_oQualityDropdown.value)
        {
            case 0: { m_iNewQuality = (int)LantaRa.QualityLevel.HIGH; } break;
            case 1: { m_iNewQuality = (int)LantaRa.QualityLevel.MEDIUM; } break;
        }

		// Confirmation is needed only when the width crosses 1920 in either direction; for
		// example, 2560 to 1280 asks, while 1280 to 1600 applies at once.
		if (m_iNewResIndex != m_iActualResIndex
			&& ((m_aoResolution[m_iActualResIndex].width >= mk_iMinResolutionForHD && m_aoResolution[m_iNewResIndex].width < mk_iMinResolutionForHD)
			|| (m_aoResolution[m_iActualResIndex].width < mk_iMinResolutionForHD && m_aoResolution[m_iNewResIndex].width >= mk_iMinResolutionForHD)))
		{
			// Nothing is applied or saved until AdviceClosed receives the answer.
			m_oAdvice.ShowAdvice(string.Empty, LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_NEWRESOLUTION), AdviceClosed);
		}
		else
		{
			UpdateResolutionSettings();
			UpdateNewGraphicSettings();

			#region Standalone

			m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oOptionsFirstSelectable, m_v3OptionsFirstSelectable, true);

			#endregion // Standalone
		}
	}

	private void UpdateResolutionSettings()
	{
		m_iActualResIndex = m_iNewResIndex;
		// The index is committed before the call, so it and the saved value match the resolution
		// just requested.
		Screen.SetResolution(m_aoResolution[m_iNewResIndex].width, m_aoResolution[m_iNewResIndex].height,
			m_bNewFullscreen, m_aoResolution[m_iNewResIndex].refreshRate);
		SaveLoad.SetInt(m_ksResolution, m_iActualResIndex);
	}

	private void UpdateNewGraphicSettings()
	{
		// Quality is only written to SaveLoad here; this method applies antialiasing and
		// fullscreen but does not change the quality level.
		QualitySettings.antiAliasing = m_iNewAA;
		m_bActualFullscreen = m_bNewFullscreen;
		SaveLoad.SetInt(m_ksFullscreen, (m_bActualFullscreen == true) ? 1 : 0);

		SaveLoad.SetInt(m_ksAntialiasing, m_iNewAA);
        SaveLoad.SetInt(m_ksQuality, m_iNewQuality);

		SaveLoad.Save(true);
	}

	private void AdviceClosed(bool bChoice)
	{
		#region Standalone

		// Selection goes back to the options menu first, whichever answer was given.
		m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oOptionsFirstSelectable, m_v3OptionsFirstSelectable, true);

		#endregion // Standalone

		if (bChoice == true)
		{
			UpdateResolutionSettings();
			UpdateNewGraphicSettings();
			// Accepting saves everything and quits the application.
			Application.Quit();
		}
		else
		{
			// Declining puts the dropdown back on the committed mode and re-applies it with the
			// new fullscreen flag; AA, fullscreen and quality are still saved.
			m_oResolutionDropdown.value = Mathf.Abs(m_iActualResIndex - (m_aoResolution.Length - 1));
			Screen.SetResolution(m_aoResolution[m_iActualResIndex].width, m_aoResolution[m_iActualResIndex].height,
				m_bNewFullscreen, m_aoResolution[m_iActualResIndex].refreshRate);
			UpdateNewGraphicSettings();
		}
	}

	public void SetFullscreenButtons(bool bFullscreen)
	{
		// Exactly one of the two buttons is marked selected; Close later reads the fullscreen one.
		m_uiFullscreen.Selected = bFullscreen;
		m_uiWindowed.Selected = !bFullscreen;
	}
}
