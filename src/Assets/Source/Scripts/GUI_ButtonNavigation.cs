/*
 * Links UI elements into a joystick navigation graph with explicit up, down, left and right
 * neighbours. GetNextButton takes 1 (up), 2 (down), 3 (left) or 4 (right) and returns that
 * neighbour when it is interactable and active. Otherwise it keeps walking in the same direction
 * through unusable neighbours. A per-object flag stops that walk from looping forever.
 * IsInteractable is virtual so dropdown subclasses can read a Dropdown or Toggle instead of a
 * Button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUI_ButtonNavigation : MonoBehaviour
{
	#region Serialize Fields

	[SerializeField]
	protected GUI_ButtonNavigation m_oNextButtonUp = null;

	[SerializeField]
	protected GUI_ButtonNavigation m_oNextButtonDown = null;

	[SerializeField]
	protected GUI_ButtonNavigation m_oNextButtonLeft = null;

	[SerializeField]
	protected GUI_ButtonNavigation m_oNextButtonRight = null;

	#endregion // Serialize Fields

	#region Private Fields

	private Button m_oMyButton = null;

	/// <summary>
	/// True while this object is forwarding a search; it turns a cycle in the graph into a null
	/// result instead of endless recursion.
	/// </summary>
	private bool m_bSearching = false;

	#endregion // Private Fields

	#region Functions

	protected virtual void Awake()
	{
		m_oMyButton = gameObject.GetComponent<Button>();
	}

	public GUI_ButtonNavigation GetNextButton(int iDirection)
	{
		// Reached only when a skip chain loops back to an object already forwarding, for example A
		// up to disabled B, B up to disabled C, and C up back to B.
		if (m_bSearching)
		{
			return null;
		}

		switch (iDirection)
		{
			case 1:
			{
				// A missing neighbour returns null, a usable one is returned directly, and an
				// inactive or non-interactable one is skipped by asking it for its own neighbour
				// in the same direction.
				if (m_oNextButtonUp == null || (m_oNextButtonUp.IsInteractable() == true && m_oNextButtonUp.gameObject.activeInHierarchy == true))
				{
					return m_oNextButtonUp;
				}
				else if (m_oNextButtonUp != null)
				{
					if ((m_oNextButtonUp.gameObject.activeInHierarchy == false  || m_oNextButtonUp.IsInteractable() == false))
					{
						return GetNextButtonFrom(m_oNextButtonUp, iDirection);
					}
				}
			} break;

			case 2:
			{
				if (m_oNextButtonDown == null || (m_oNextButtonDown.IsInteractable() == true && m_oNextButtonDown.gameObject.activeInHierarchy == true))
				{
					return m_oNextButtonDown;
				}
				else if (m_oNextButtonDown != null)
				{
					if ((m_oNextButtonDown.gameObject.activeInHierarchy == false  || m_oNextButtonDown.IsInteractable() == false))
					{
						return GetNextButtonFrom(m_oNextButtonDown, iDirection);
					}
				}
			} break;

			case 3:
			{
				if (m_oNextButtonLeft == null || (m_oNextButtonLeft.IsInteractable() == true && m_oNextButtonLeft.gameObject.activeInHierarchy == true))
				{
					return m_oNextButtonLeft;
				}
				else if (m_oNextButtonLeft != null)
				{
					if ((m_oNextButtonLeft.gameObject.activeInHierarchy == false  || m_oNextButtonLeft.IsInteractable() == false))
					{
						return GetNextButtonFrom(m_oNextButtonLeft, iDirection);
					}
				}
			} break;

			case 4:
			{
				if (m_oNextButtonRight == null || (m_oNextButtonRight.IsInteractable() == true && m_oNextButtonRight.gameObject.activeInHierarchy == true))
				{
					return m_oNextButtonRight;
				}
				else if (m_oNextButtonRight != null)
				{
					if ((m_oNextButtonRight.gameObject.activeInHierarchy == false || m_oNextButtonRight.IsInteractable() == false))
					{
						return GetNextButtonFrom(m_oNextButtonRight, iDirection);
					}
				}
			} break;

			default:
			{
				// Any other direction value has no neighbour.
				return null;
			}
		}

		return null;
	}

	private GUI_ButtonNavigation GetNextButtonFrom(GUI_ButtonNavigation oNext, int iDirection)
	{
		m_bSearching = true;
		try
		{
			return oNext.GetNextButton(iDirection);
		}
		finally
		{
			// The flag is reset in finally, so an exception during the walk cannot leave this
			// object blocked for later searches.
			m_bSearching = false;
		}
	}

	// Virtual function cause dropdown navigation can't be seen it
	public virtual bool IsInteractable()
	{
		return m_oMyButton.IsInteractable();
	}

	#endregion // Functions
}
