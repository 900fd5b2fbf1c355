/*
 * Adds a Selected state to the button transition. Setting Selected recolors the background at once
 * to the highlight or the normal color. While the button is selected, hover fades are skipped, so
 * the highlight stays. UpdateColors recolors only the background here; border and icon keep their
 * current colors.
 */
using UnityEngine;

/// <summary>
/// Provides a simple transition from one color or alpha to another color or alpha
/// </summary>
public class GUI_InputButtonTransition : GUI_ButtonTransition
{
    private bool m_bSelected = false;

    protected override void FadeOn()
    {
        // Update still runs and advances time while selected; only the recoloring is skipped.
        if (!m_bSelected)
        {
            base.FadeOn();
        }
    }

    protected override void FadeOff()
    {
        if (!m_bSelected)
        {
            base.FadeOff();
        }
    }

    protected override void UpdateColors()
    {
        if (m_iBackground != null)
        {
            m_iBackground.color = m_bSelected ? GUI_ButtonColors.BackgroundHighlight : GUI_ButtonColors.Background;
        }
    }

    public bool Selected
    {
        get
        {
            return m_bSelected;
        }
        set
        {
            // The recolor happens right away, not through a fade.
            m_bSelected = value;
            UpdateColors();
        }
    }
}
