using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Provides a simple transition from one color or alpha to another color or alpha
/// </summary>
public class GUI_AudioButtonTransition : GUI_ButtonTransition
{
    [SerializeField]
    private Image m_iOff;

    protected override void FadeOn()
    {
        // The base colors are applied first; this extra image then follows the border colors.
        base.FadeOn();
        
        m_iOff.color = GUI_ButtonColors.BorderHighlight;
    }

    protected override void FadeOff()
    {
        base.FadeOff();

        m_iOff.color = GUI_ButtonColors.Border;
    }
}
