/*
 * Joystick navigation node for a Dropdown: it tracks whether the list is open and holds the list's
 * item nodes in a fixed-size array. Items call SetDown when the list opens, which moves selection
 * into it and resets the slot counter. Each item then calls AddDropdownItemNavigation, which fills
 * the next slot. CloseDropdown moves selection back to the dropdown itself, but only if the list
 * was opened.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUI_DropdownNavigation : GUI_ButtonNavigation
{
	#region Serialize Fields

	[SerializeField]
	private JoystickNavigation m_oJoystickNavigation = null;

	#endregion // Serialize Fields

	#region Private Fields

	private Dropdown m_oMyDropdown = null;

	private Scrollbar m_oMyScrollbar = null;
	/// <summary>
	/// Looks up an active child Scrollbar lazily and caches it once one is found; while none
	/// exists, every access searches again.
	/// </summary>
	protected Scrollbar MyScrollbar {
		get
		{
			if (m_oMyScrollbar == null)
			{
				m_oMyScrollbar = GetComponentInChildren<Scrollbar>(false);
			}
			return m_oMyScrollbar;
		}
	}

	private GUI_DropdownItemNavigation[] m_aoDropdownItem = null;
	private int m_iDropdownItemIndex = 0;

	private bool m_bOpen = false;

	#endregion // Private Fields

	#region Functions

	protected override void Awake()
	{
		base.Awake();

		m_oMyDropdown = gameObject.GetComponent<Dropdown>();

		// Sized to the current option count unless already allocated; owners with changing options
		// call SetupDropdownItems with bForce.
		SetupDropdownItems(m_oMyDropdown.options.Count, false);
	}

	public void SetupDropdownItems(int iLength, bool bForce)
	{
		if (m_aoDropdownItem == null || bForce == true)
		{
			// Forcing reallocates and drops earlier registrations, for example when the resolution
			// list is rebuilt.
			m_aoDropdownItem = new GUI_DropdownItemNavigation[iLength];
		}
	}

	public override bool IsInteractable()
	{
		return m_oMyDropdown.IsInteractable();
	}

	public void SetDown(GUI_ButtonNavigation oDown)
	{
		m_oJoystickNavigation.SetMenuFirstSelectedObject(oDown, oDown.transform.position, true);
		m_iDropdownItemIndex = 0;
		m_bOpen = true;
	}

	public void AddDropdownItemNavigation(GUI_DropdownItemNavigation oItem)
	{
		// There must be a slot for each item; registering more items than the array length since
		// the last SetDown throws IndexOutOfRangeException.
		m_aoDropdownItem[m_iDropdownItemIndex] = oItem;
		if (m_iDropdownItemIndex == 0)
		{
			SelectDropdownItem(oItem);
		}
		m_iDropdownItemIndex++;
	}

	public void SelectDropdownItem(GUI_DropdownItemNavigation oItem)
	{
	}

	public void CloseDropdown()
	{
		// Only an opened list hands selection back, so repeated closes do not move the joystick
		// focus again.
		if (m_bOpen == true)
		{
			m_bOpen = false;
			m_oJoystickNavigation.SetMenuFirstSelectedObject(this, transform.position, true);
		}
	}
	#endregion // Functions
}
