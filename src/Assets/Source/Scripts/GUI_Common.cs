/*
 * Exposes the scene's GUI_Advice panel through a read-only property for other components.
 */
using UnityEngine;

public class GUI_Common : MonoBehaviour
{
#region Serialize Fields

	[SerializeField]
	private GUI_Advice m_Advice = null;

#endregion // Serialize Fields

	private void Start()
	{
	}

	public GUI_Advice Advice { get { return m_Advice; } }
}
