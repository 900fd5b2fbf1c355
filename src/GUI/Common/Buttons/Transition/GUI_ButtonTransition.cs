/*
 * Fades a button's background, border and icon Graphics between normal and highlight colors over
 * 0.1 seconds. HighLightOn and HighLightOff only set a direction flag; if a fade is under way they
 * mirror the elapsed time, so the reverse fade starts from the current color. Update then advances
 * time and calls FadeOn or FadeOff, which subclasses override to recolor other parts. Resting
 * colors, including the inactive palette, are set on Start and OnEnable. Highlight requests are
 * ignored while the cursor is hidden and mouse is the current input.
 */
using UnityEngine;
using UnityEngine.UI;
using LantaRa.InputSystem;

/// <summary>
/// Provides a simple transition from one color or alpha to another color or alpha
/// </summary>
public class GUI_ButtonTransition : GUI_Button
{
    [SerializeField]
    private InputManager m_oInputManager;

    [SerializeField]
    protected Graphic m_iBackground;
    [SerializeField]
    protected Graphic m_iBorder;
    [SerializeField]
    protected Graphic m_iIcon;
    [SerializeField]
    private bool m_bDebug;

    /// <summary>
    /// Fade length in seconds. m_fTimeElapsed runs from 0 to this value, and m_fNormalizedTime is
    /// their ratio, from 0 to 1.
    /// </summary>
    private float m_fFadeTime = 0.1f;
    protected float m_fNormalizedTime;
    private float m_fTimeElapsed;
    private bool m_bFadeOn;
    private bool m_bFadeOff;
    /// <summary>
    /// True when the InputManager was found at runtime instead of being assigned. OnDisable then
    /// clears it, so the next use searches again.
    /// </summary>
    private bool m_bWasNull = false;

    protected override void Awake()
    {
        base.Awake();

        m_bFadeOn = false;
        m_bFadeOff = false;
        m_fTimeElapsed = 0.0f;
    }

    protected override void Start()
    {
        base.Start();

        UpdateColors();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        UpdateColors();
    }

    private void OnDisable()
    {
        // Only a reference found at runtime is dropped; a reference assigned in the inspector is
        // kept.
        if(m_bWasNull)
        {
            m_oInputManager = null;
            m_bWasNull = false;
        }
    }

    protected virtual void UpdateColors()
    {
        if (m_iBackground != null)
        {
            // Non-interactable buttons get the inactive palette; this method is the only place in
            // the class that applies it.
            m_iBackground.color = m_kButton.interactable == false ? GUI_ButtonColors.BkgInactive : GUI_ButtonColors.Background;
        }

        if (m_iBorder != null)
        {
            m_iBorder.color = m_kButton.interactable == false ? GUI_ButtonColors.BorderInactive : GUI_ButtonColors.Border;
        }

        if (m_iIcon != null)
        {
            m_iIcon.color = m_kButton.interactable == false ? GUI_ButtonColors.IconInactive : GUI_ButtonColors.Icon;
        }
    }

    public void HighLightOn()
    {
        // While the cursor is hidden and mouse is the current input, hover events do not change
        // the highlight.
        if (IsCursorNotVisibleAndMouseInput() == true)
        {
            return;
        }

        // Repeat calls in the same direction, and calls on non-interactable buttons, are ignored.
        if (m_bFadeOn || !m_kButton.interactable)
        {
            return;
        }

        m_bFadeOn = true;
        m_bFadeOff = false;

        // Mirroring example: 0.03 s into a 0.1 s fade-off, HighLightOn sets elapsed to 0.07, so
        // FadeOn resumes at t=0.7. That is the same color fade-off had reached at t=0.3.
        if (m_fTimeElapsed > 0.0f)
        {
            m_fTimeElapsed = m_fFadeTime - m_fTimeElapsed;
        }
    }

    public void HighLightOff()
    {
        if (IsCursorNotVisibleAndMouseInput() == true)
        {
            return;
        }

        if (m_bFadeOff || !m_kButton.interactable)
        {
            return;
        }

        m_bFadeOff = true;
        m_bFadeOn = false;

        if (m_fTimeElapsed > 0.0f)
        {
            m_fTimeElapsed = m_fFadeTime - m_fTimeElapsed;
        }
    }

    void Update()
    {
        if (!m_bFadeOff && !m_bFadeOn)
        {
            return;
        }

        // Elapsed is clamped to m_fFadeTime, so the last frame of a fade applies t=1 exactly. The
        // following frame takes the else branch and resets the state.
        if (m_fTimeElapsed < m_fFadeTime)
        {
            m_fTimeElapsed += Time.deltaTime;

            if (m_fTimeElapsed >= m_fFadeTime)
            {
                m_fTimeElapsed = m_fFadeTime;
            }

            m_fNormalizedTime = m_fTimeElapsed / m_fFadeTime;

            if (m_bFadeOn)
            {
                FadeOn();
            }
            else
            {
                FadeOff();
            }
        }
        else
        {
            // Clearing both flags stops the Update work until the next highlight call. Elapsed 0
            // makes the next fade start from its beginning.
            m_bFadeOn = false;
            m_bFadeOff = false;
            m_fTimeElapsed = 0.0f;
        }
    }

    protected virtual void FadeOn()
    {
        if (m_iBackground != null)
        {
            m_iBackground.color = Color.Lerp(GUI_ButtonColors.Background, GUI_ButtonColors.BackgroundHighlight, m_fNormalizedTime);
        }

        if (m_iBorder != null)
        {
            m_iBorder.color = Color.Lerp(GUI_ButtonColors.Border, GUI_ButtonColors.BorderHighlight, m_fNormalizedTime);
        }

        if (m_iIcon != null)
        {
            m_iIcon.color = Color.Lerp(GUI_ButtonColors.Icon, GUI_ButtonColors.IconHighlight, m_fNormalizedTime);
        }
    }

    protected virtual void FadeOff()
    {
        if (m_iBackground != null)
        {
            m_iBackground.color = Color.Lerp(GUI_ButtonColors.BackgroundHighlight, GUI_ButtonColors.Background, m_fNormalizedTime);
        }

        if (m_iBorder != null)
        {
            m_iBorder.color = Color.Lerp(GUI_ButtonColors.BorderHighlight, GUI_ButtonColors.Border, m_fNormalizedTime);
        }

        if (m_iIcon != null)
        {
            m_iIcon.color = Color.Lerp(GUI_ButtonColors.IconHighlight, GUI_ButtonColors.Icon, m_fNormalizedTime);
        }
    }

    private bool IsCursorNotVisibleAndMouseInput()
    {
        if(m_oInputManager == null)
        {
            // The InputManager is looked up lazily on first use and marked for reset on disable.
            m_oInputManager = FindObjectOfType<InputManager>();
            m_bWasNull = true;
        }

        return !Cursor.visible && m_oInputManager.GetCurrentInputControllerProcessed() == eInputController.MOUSE;
    }
}
