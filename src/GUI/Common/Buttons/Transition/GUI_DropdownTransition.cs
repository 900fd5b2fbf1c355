/*
 * Applies the same timed highlight fade as GUI_ButtonTransition to a Dropdown's image color. It
 * uses serialized normal and highlight colors and a fixed inactive color. Down plays the click
 * sound through AudioManager and then asks for the highlight. The state flags, elapsed-time
 * mirroring and hidden-cursor mouse check are repeated here, because this class derives from
 * MonoBehaviour rather than from the button transition.
 */
using UnityEngine;
using UnityEngine.UI;
using LantaRa.InputSystem;

/// <summary>
/// Provides a simple transition from one color or alpha to another color or alpha
/// </summary>
public class GUI_DropdownTransition : MonoBehaviour
{
    [SerializeField]
    private InputManager m_oInputManager;

    [SerializeField]
    protected Dropdown m_kDropdown;
    /// <summary>
    /// Not serialized; its value matches GUI_ButtonColors Background, (0, 0.28, 0.34).
    /// </summary>
    private Color m_colDropdownInactive = new Color(0.00f, 0.28f, 0.34f);
    [SerializeField]
    private Color m_colDropdown;
    [SerializeField]
    private Color m_colDropdownHighlight;

    private float m_fFadeTime = 0.1f;
    protected float m_fNormalizedTime;
    private float m_fTimeElapsed;
    private bool m_bFadeOn;
    private bool m_bFadeOff;
    private bool m_bWasNull = false;

    /// <summary>
    /// Serialized, so an inspector value replaces this default.
    /// </summary>
    [SerializeField]
    private string m_sOnClickSound = "sfx_gui_click";

    protected virtual void Awake()
    {
        // Without an assigned Dropdown, the one on the same GameObject is used and a warning is
        // logged.
        if (m_kDropdown == null)
        {
            m_kDropdown = GetComponent<Dropdown>();
            Debug.LogWarning("Button is not assigned");
        }

        m_bFadeOn = false;
        m_bFadeOff = false;
        m_fTimeElapsed = 0.0f;
    }

    protected virtual void Start()
    {
        UpdateColors();
    }

    protected virtual void OnEnable()
    {
        UpdateColors();
    }

    protected virtual void OnDisable()
    {
        if (m_bWasNull)
        {
            m_oInputManager = null;
            m_bWasNull = false;
        }
    }

    protected virtual void UpdateColors()
    {
        if (m_kDropdown != null)
        {
            // Non-interactable dropdowns get the fixed inactive color; all others get the
            // serialized normal color.
            m_kDropdown.image.color = m_kDropdown.interactable == false ? m_colDropdownInactive : m_colDropdown;
        }     
    }

    public void Down()
    {
        // The sound plays before the highlight request, so it still plays when HighLightOn returns
        // early (hidden cursor with mouse, already fading on, or not interactable).
        OnClick();
        HighLightOn();
    }

    public void HighLightOn()
    {
        if (IsCursorNotVisibleAndMouseInput() == true)
        {
            return;
        }

        // Repeat calls in the same direction, and calls on a non-interactable dropdown, are
        // ignored.
        if (m_bFadeOn || !m_kDropdown.interactable)
        {
            return;
        }

        m_bFadeOn = true;
        m_bFadeOff = false;

        // A fade under way is mirrored: at 0.04 s of 0.1 s, the reverse starts at 0.06 s, the same
        // color.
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

        if (m_bFadeOff || !m_kDropdown.interactable)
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

        // At about 0.0167 s per frame, about six frames reach the 0.1 s clamp with t=1, and the
        // next frame resets the state.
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
            // Clearing both flags stops the Update work until the next highlight call.
            m_bFadeOn = false;
            m_bFadeOff = false;
            m_fTimeElapsed = 0.0f;
        }
    }

    protected virtual void FadeOn()
    {
        if (m_kDropdown != null)
        {
            m_kDropdown.image.color = Color.Lerp(m_colDropdown, m_colDropdownHighlight, m_fNormalizedTime);
        }
    }

    protected virtual void FadeOff()
    {
        if (m_kDropdown != null)
        {
            m_kDropdown.image.color = Color.Lerp(m_colDropdownHighlight, m_colDropdown, m_fNormalizedTime);
        }
    }

    /// <summary>
    /// The same lazy lookup as IsCursorNotVisibleAndMouseInput, without the cursor check.
    /// </summary>
    private bool IsMouseInput()
    {
        if (m_oInputManager == null)
        {
            m_oInputManager = FindObjectOfType<InputManager>();
            m_bWasNull = true;
        }

        return m_oInputManager.GetCurrentInputControllerProcessed() == eInputController.MOUSE;
    }


    private bool IsCursorNotVisibleAndMouseInput()
    {
        if (m_oInputManager == null)
        {
            m_oInputManager = FindObjectOfType<InputManager>();
            m_bWasNull = true;
        }

        return !Cursor.visible && m_oInputManager.GetCurrentInputControllerProcessed() == eInputController.MOUSE;
    }

    /// <summary>
    /// The sound is played at this object's position, using the serialized sound name.
    /// </summary>
    protected virtual void OnClick()
    {
        AudioManager.PlaySound(m_sOnClickSound, transform.position);
    }
}
