/*
 * Shows the flag color in place of the button background. After the base logic colors all parts,
 * the background is overwritten with the transparent Flag color at rest, and fades toward the
 * half-transparent FlagHighlight. UpdateColors sets Flag whether or not the button is
 * interactable.
 */
using UnityEngine;

/// <summary>
/// Transitions from background off to background on
/// </summary>
public class GUI_FlagButtonTransition : GUI_ButtonTransition
{
    protected override void UpdateColors()
    {
        base.UpdateColors();

        if (m_iBackground != null)
        {
            m_iBackground.color = GUI_ButtonColors.Flag;
        }
    }

    protected override void FadeOn()
    {
        base.FadeOn();

        if (m_iBackground != null)
        {
            // The base fade has already set the background for this frame; this overwrite decides
            // the final color.
            m_iBackground.color = Color.Lerp(GUI_ButtonColors.Flag, GUI_ButtonColors.FlagHighlight, m_fNormalizedTime);
        }
    }

    protected override void FadeOff()
    {
        base.FadeOff();

        if (m_iBackground != null)
        {
            m_iBackground.color = Color.Lerp(GUI_ButtonColors.FlagHighlight, GUI_ButtonColors.Flag, m_fNormalizedTime);
        }
    }
}
