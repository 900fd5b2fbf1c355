/*
 * Shows and hides a black-band overlay through its animator and swaps the in-game menu out while
 * the bands are visible. When the bands are hidden, the menu comes back unless
 * SetDontShowInGame(true) was called. Both calls do nothing when the canvas is already in the
 * requested state.
 */
using UnityEngine;

using LantaRa;

public class GUI_BlackBands : MonoBehaviour
{
	[SerializeField]
	private GUI_IngameMenu m_scpInGameMenu = null;

	[SerializeField]
	private GameObject m_oBlackBandsCanvas = null;

	[SerializeField]
	private GUI_Animator m_oBlackBandAnimator = null;

	private bool m_bDontShowInGame = false;

	private void Awake()
	{
		m_oBlackBandsCanvas.SetActive(false);
	}

	public void SetDontShowInGame(bool bValue)
	{
		m_bDontShowInGame = bValue;
	}

	public void Show()
	{
		if (m_oBlackBandsCanvas.activeInHierarchy == true)
		{
			return;
		}

		m_oBlackBandAnimator.PlayIn();
		m_scpInGameMenu.HideInGame();
	}

	public void Hide()
	{
		if (m_oBlackBandsCanvas.activeInHierarchy == false)
		{
			return;
		}

		m_oBlackBandAnimator.PlayOut();

		// With the flag set, the in-game menu stays hidden after the bands leave.
		if (m_bDontShowInGame == false)
		{
			m_scpInGameMenu.ShowInGame();
		}
	}
}
