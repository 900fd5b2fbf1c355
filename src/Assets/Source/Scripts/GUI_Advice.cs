/*
 * Shows a modal message panel with a title, body text and optional Yes/No buttons, and reports the
 * player's answer through a single stored callback. ShowAdvice fills the texts, stores the
 * callback, plays the panel's in-animation and points joystick selection at a button. CloseAdvice
 * passes the choice to that callback once, clears it and plays the out-animation. m_bShowAdvice
 * records whether a panel is open, so the no-free-space path can close a pending panel before
 * replacing it. Start records the buttons' positions, which ShowAdvice later hands to joystick
 * navigation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using LantaRa;
using LantaRa.InputSystem;

public class GUI_Advice : MonoBehaviour
{
#region Serialize Fields

	[SerializeField]
	private GameObject m_oAdvice = null;
	[SerializeField]
	private GUI_Animator m_oAdviceAnimator = null;
	[SerializeField]
	private Text m_txtTitle = null;
	[SerializeField]
	private Text m_txtContent = null;
	[SerializeField]
	private GameObject m_oBTN_Yes = null;
	[SerializeField]
	private GameObject m_oBTN_No = null;
	[SerializeField]
	private JoystickNavigation m_oJoystickNavigation = null;

#endregion // Serialize Fields

#region Private Fields

	private JoystickInputController m_oJoystickInputController = null;

	private bool m_bShowAdvice = false;

	private System.Action<bool> m_aCallback = null;

	private Vector3 m_v3NoFirstSelectable = Vector3.zero;
	private Vector3 m_v3YesFirstSelectable = Vector3.zero;

#endregion // Private Fields

#region MonoBehaviour Functions

	private void Awake()
	{
		// The panel starts hidden; GUI_Animator.PlayIn activates its own object when the advice is
		// shown.
		m_oAdvice.SetActive(false);
	}

	private void OnEnable()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene oScene, LoadSceneMode eSceneMode)
	{
	}

	private void Start()
	{
		// The positions are read once, on the first Start where they are still zero, and are
		// reused for every later ShowAdvice.
		if (m_v3NoFirstSelectable == Vector3.zero)
		{
			m_v3NoFirstSelectable = m_oBTN_No.transform.position;
		}
		if (m_v3YesFirstSelectable == Vector3.zero)
		{
			m_v3YesFirstSelectable = m_oBTN_Yes.transform.position;
		}
	}

#endregion // MonoBehaviour Functions

	private void ShowBlockAdvice(string sTitle, string sContent)
	{
		m_txtTitle.text = sTitle;
		m_txtContent.text = sContent;
		m_oBTN_Yes.SetActive(false);
		m_oBTN_No.SetActive(false);

		m_oAdviceAnimator.PlayIn();
	}

	public void ShowNoAvailableFreeSpaceAdvice()
	{
		if (m_bShowAdvice == true)
		{
			// Closing first fires the pending callback with false, so the earlier caller still
			// gets an answer before its callback is overwritten.
			CloseAdvice(false);
		}

		// Passing false for bNoBtn leaves only the Yes button, and its callback quits the
		// application.
		ShowAdvice(string.Empty, LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_NO_SPACE_AVAILABLE), NoAvailableFreeSpaceCallback, false);
	}

	public void ShowAdvice(string sTitle, string sContent, System.Action<bool> aCallback, bool bNoBtn = true)
	{
		// A direct call replaces any earlier callback without invoking it; only CloseAdvice
		// delivers answers.
		m_aCallback = aCallback;

		m_txtTitle.text = sTitle;
		m_txtContent.text = sContent;
		m_oBTN_Yes.SetActive(true);
		m_oBTN_No.SetActive(bNoBtn);

		m_oAdviceAnimator.PlayIn();
		// The safe answer (No, as the back button gives) is selected first; Yes when it is the only button.
		m_oJoystickNavigation.SetMenuFirstSelectedObject((bNoBtn ? m_oBTN_No : m_oBTN_Yes).GetComponent<GUI_ButtonNavigation>(), bNoBtn ? m_v3NoFirstSelectable : m_v3YesFirstSelectable, true);

		m_bShowAdvice = true;
	}

	public void CloseAdvice(bool bChoice)
	{
		if (m_aCallback != null)
		{
			m_aCallback(bChoice);
			// Cleared right after the call, so a second CloseAdvice plays the out-animation but
			// reports nothing.
			m_aCallback = null;
		}

		m_oAdviceAnimator.PlayOut();

		m_bShowAdvice = false;
	}

	private void NoAvailableFreeSpaceCallback(bool bValue)
	{
		// Quits whichever value is passed.
		Application.Quit();
	}

	public GameObject GetAdviceNOBtn()
	{
		return m_oBTN_No;
	}
}
