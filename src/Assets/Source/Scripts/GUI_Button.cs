/*
 * Base for UI buttons: it wires the Unity Button's click event to a virtual OnClick that plays a
 * click sound at the button's position.
 */
using UnityEngine;
using UnityEngine.UI;

using LantaRa;

public class GUI_Button : MonoBehaviour
{
	#region Serialize Fields

	[SerializeField]
	protected Button m_kButton = null;

	[SerializeField]
	private string m_sOnClickSound = "sfx_gui_click";

	#endregion // Serialize Fields

	#region MonoBehaviour Functions

	protected virtual void Awake()
	{
		if (m_kButton == null)
		{
			// Falls back to a Button on the same object, so a missing reference still works but
			// logs a warning.
			m_kButton = GetComponent<Button>();

			Debug.LogWarning("Button is not assigned");
		}

		// Subclasses that override OnClick must call the base to keep the click sound.
		m_kButton.onClick.AddListener(OnClick);
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnEnable()
	{
	}
	
	#endregion // MonoBehaviour Functions

	/// <summary>
	/// Callback sent when Button is clicked
	/// </summary>
	protected virtual void OnClick()
	{
		AudioManager.PlaySound(m_sOnClickSound, transform.position);	
	}
}
