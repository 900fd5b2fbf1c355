/*
 * Scrolls a credits rect upward at a speed derived from the screen height and loops it back to its
 * start. It raises OnCreditsScrollFinished each time the top limit is passed. Scrolling pauses
 * while any key is held or the screen is touched. Each time the object is enabled, the scroll
 * restarts from the position captured in Awake.
 */
using UnityEngine;

public class GUI_Credits : MonoBehaviour
{
#region Constants

	private const float mk_fScrollSpeed = 500.0f;
	private const float mk_fLimitY = 5100.0f;

#endregion // Constants

#region Serialize Fields

	[SerializeField]
	private float m_fTimePerPage = 1.0f;

	[SerializeField]
	private RectTransform m_kRectTransform = null;
	#region Android TV

	[SerializeField, Header("Android TV")]
	private JoystickNavigation m_oJoystickNavigation = null;

	#endregion // Android TV

#endregion // Serialize Fields

#region Private Fields

	#region Android TV

	private float m_fSpeed = 0.0f;
	private float m_fOriginalPosition = 0.0f;

	#endregion//Android TV

#endregion // Private Fields

	public System.Action OnCreditsScrollFinished = null;

#region MonoBehaviour Functions

	private void Awake()
	{
		if (m_kRectTransform == null)
		{
			m_kRectTransform = GetComponent<RectTransform>();
		}

		// A screen height per m_fTimePerPage seconds; at a height of 1080 and 1.0 s this gives
		// 1080 units per second.
		m_fSpeed = Screen.height / m_fTimePerPage;

		// Awake runs before the first OnEnable, so this start position is already set when
		// OnEnable first resets to it.
		m_fOriginalPosition = m_kRectTransform.anchoredPosition.y;
	}

	private void OnEnable()
	{
		Vector3 v3AnchoredPosition = m_kRectTransform.anchoredPosition;
		v3AnchoredPosition.y = m_fOriginalPosition;
		m_kRectTransform.anchoredPosition = v3AnchoredPosition;
	}

	private void Update()
	{
		// Holding any key or touching freezes the scroll in place.
		if (Input.anyKey == true || Input.touchCount > 0)
		{
			return;
		}

		Vector3 v3AnchoredPosition = m_kRectTransform.anchoredPosition;

		// Time.deltaTime is scaled, so the scroll stops when the time scale is zero.
		v3AnchoredPosition.y += m_fSpeed * Time.deltaTime;
		// From y = 0 at 1080 units per second, the limit of 5100 is reached in about 4.7 s, after
		// which the rect snaps back to its start.
		if (v3AnchoredPosition.y >= mk_fLimitY)
		{
			v3AnchoredPosition.y = m_fOriginalPosition;

			if (OnCreditsScrollFinished != null)
			{
				OnCreditsScrollFinished();
			}
		}

		m_kRectTransform.anchoredPosition = v3AnchoredPosition;
	}

#endregion // MonoBehaviour Functions
}
