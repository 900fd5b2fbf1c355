/*
 * Navigation node for one item of an open dropdown list. Start turns the item's Toggle up and down
 * links into GUI_ButtonNavigation neighbours. It then registers the item with the
 * GUI_DropdownNavigation in its parents. The item with no up neighbour is treated as the top of
 * the list: it takes the joystick selection and resets the dropdown's item counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_DropdownItemNavigation : GUI_ButtonNavigation
{
	private Toggle m_oMyToggle = null;

	private GUI_DropdownNavigation m_oGUI_DropdownNavigation = null;

	#region MonoBehaviour Functions

	protected override void Awake()
	{
		base.Awake();

		m_oMyToggle = gameObject.GetComponent<Toggle>();
	}

	protected void Start()
	{
		if (m_oMyToggle.navigation.selectOnDown != null)
		{
			// A linked selectable without a GUI_DropdownItemNavigation leaves this neighbour null,
			// which ends navigation in that direction.
			m_oNextButtonDown = m_oMyToggle.navigation.selectOnDown.GetComponent<GUI_DropdownItemNavigation>();
		}

		if (m_oMyToggle.navigation.selectOnUp != null)
		{
			m_oNextButtonUp = m_oMyToggle.navigation.selectOnUp.GetComponent<GUI_DropdownItemNavigation>();
		}

		// A GUI_DropdownNavigation must exist among the parents; the calls below use it unguarded.
		m_oGUI_DropdownNavigation = GetComponentInParent<GUI_DropdownNavigation>();

		if (m_oNextButtonUp == null)
		{
			// Runs before registering, so the counter reset places this top item in slot 0.
			m_oGUI_DropdownNavigation.SetDown(this);
		}

		m_oGUI_DropdownNavigation.AddDropdownItemNavigation(this);
	}

	#endregion // MonoBehaviour Functions

	/// <summary>
	/// Dropdown items are Toggles rather than Buttons, so interactability is read from the Toggle.
	/// </summary>
	public override bool IsInteractable()
	{
		return m_oMyToggle.IsInteractable();
	}
}
