/*
 * Serializable pair linking a language code to the sprite shown as its flag.
 */
using UnityEngine;

[System.Serializable]
public struct GUI_Flag
{
	[SerializeField]
	private LantaRa.LanguageCode m_eCode;
	public LantaRa.LanguageCode LanguageCode { get { return m_eCode; } }

	[SerializeField]
	private Sprite m_txtFlag;
	public Sprite Flag { get { return m_txtFlag; } }
}
