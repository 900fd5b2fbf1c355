/*
 * While the nearest GUI_Animator in its parents is playing, marks this Image fully dirty every
 * frame so Unity rebuilds its layout, vertices and material. Without a parent animator it does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUI_ColorUpdate : UIBehaviour
{
	#region Private Fields

	private Image m_gImage = null;
	private GUI_Animator m_kAnimator = null;

	#endregion // Private Fields

	#region MonoBehaviour Functions

	protected override void Awake()
	{
		m_gImage = GetComponent<Image>();	
		m_kAnimator = GetComponentInParent<GUI_Animator>();
	}
	
	private void Update()
	{
		if (m_kAnimator != null && m_kAnimator.IsPlaying == true)
		{
			m_gImage.SetAllDirty();
		}
	}

	#endregion // MonoBehaviour Functions
}
