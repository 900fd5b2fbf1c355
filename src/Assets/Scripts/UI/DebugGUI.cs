/*
 * Shows a debug overlay. In debug builds it collects every Unity log message into a string. X or
 * exactly four touches toggle the canvas, and a latch makes one press give one toggle. While the
 * text element is active, Update copies the collected log into it. Hide always switches the log
 * text off too, so the panel reopens with the text hidden.
 */
using System;
using LantaRa.InputSystem;
using UnityEngine;
using UnityEngine.UI;

public class DebugGUI : MonoBehaviour
{
    private const string m_ksDebugOff = "Debug Off";
    private const string m_ksDebugOn = "Debug On";

    [SerializeField]
    private GameObject m_oCanvas;
    [SerializeField]
    private Image m_oDebugButton;
    [SerializeField]
    private Text m_oDebugButtonText;
    [SerializeField]
    private Text m_oDebugText;
	[SerializeField]
	private GUI_ButtonNavigation m_oFirstButton;
	/// <summary>
	/// Cached in Awake when a first button is set; Start fills it later if it is still zero.
	/// </summary>
	private Vector3 m_v3FirstButton = Vector3.zero;

    private JoystickNavigation m_oJoystickNavigation;
    private JoystickInputController m_oJoystickInputController;
    private MaskManager m_oMaskManager;

    private bool m_bIsActive;

    private string m_sDebugText;

    private bool m_bPressing = false;

	private void Awake()
	{
		if(m_oFirstButton != null)
		{
			m_v3FirstButton = m_oFirstButton.gameObject.transform.position;
		}

        if (Debug.isDebugBuild)
        {
            // This callback can run off the main thread, so it only appends to a string; Update
            // does the UI write.
            Application.logMessageReceivedThreaded += this.WriteDebugText;

            this.m_oJoystickNavigation = FindObjectOfType<JoystickNavigation>();
            this.m_oJoystickInputController = FindObjectOfType<JoystickInputController>();
            this.m_oMaskManager = FindObjectOfType<MaskManager>();
        }

        // The overlay starts hidden with its text off.
        this.Hide();
	}

	private void Start()
	{
		if(this.m_v3FirstButton == Vector3.zero)
		{
			this.m_v3FirstButton = this.m_oFirstButton.gameObject.transform.position;
		}
	}

    private void Update()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }

        if (this.m_oJoystickInputController != null && m_oJoystickInputController.CurrentActiveJoystick != null && this.m_oJoystickNavigation != null && this.m_oMaskManager != null)
        {
            String sKeyCode = null;

            if (sKeyCode != null)
            {
                if (!this.IsActive && Input.GetKeyDown(sKeyCode))
                {
                    this.Show();
                    this.m_oJoystickNavigation.ActivateCursor(true);
                    this.m_oJoystickNavigation.SetMenuFirstSelectedObject(this.m_oFirstButton, this.m_v3FirstButton, true);
                }
                else if (this.IsActive && Input.GetKeyDown(sKeyCode))
                {
                    this.Hide();

                    if (!this.m_oMaskManager.IsInGodState)
                    {
                        this.m_oJoystickNavigation.DeactivateDebugGUI();
                    }

                    this.m_oJoystickNavigation.ActivateCursor(false);
                }
            }
        }

        //flag pressing per evitare di schiacciarla di continuo mentre la tieni premuta
        if ((Input.GetKeyDown(KeyCode.X) || Input.touchCount == 4) && !this.m_bPressing)
        {
            m_bPressing = true;

            if (this.IsActive)
            {
                this.Hide();
            }
            else
            {
                this.Show();
            }
        }
        else if (Input.GetKeyUp(KeyCode.X) || Input.touchCount != 4)
        {
            if (this.m_bPressing)
            {
                this.m_bPressing = false;
            }
        }

        // The log string keeps growing while hidden; it is only copied out when visible.
        if (this.m_oDebugText.gameObject.activeInHierarchy)
        {
            m_oDebugText.text = m_sDebugText;
        }
    }
    
    /// <summary>
    /// This decides from whether the text object is active in the hierarchy, which is also false
    /// while the canvas is hidden.
    /// </summary>
    public void ShowOrHideDebugText()
    {
        if (this.m_oDebugText.gameObject.activeInHierarchy)
        {
            this.HideDebugText();
        }
        else
        {
            this.ShowDebugText();
        }
    }
    
    private void ShowDebugText()
    {
        // Green with the "on" label marks the visible state; HideDebugText sets red and "off".
        this.m_oDebugButton.color = Color.green;
        this.m_oDebugButtonText.text = m_ksDebugOn;
        this.m_oDebugText.gameObject.SetActive(true);
    }

    private void HideDebugText()
    {
        this.m_oDebugButton.color = Color.red;
        this.m_oDebugButtonText.text = m_ksDebugOff;
        this.m_oDebugText.gameObject.SetActive(false);
    }

    public void WriteDebugText(String logString, String stackTrace, LogType type)
    {
        // Only the message is kept; the stack trace and type are dropped. The field starts null,
        // which concatenates as empty, so the first entry is a newline followed by the message.
        this.m_sDebugText = this.m_sDebugText + "\n" + logString;
    }

    public void Show()
    {
		this.m_oCanvas.SetActive(true);
        this.m_bIsActive = true;
    }

    public void Hide()
    {
        // Hiding also turns the log text off, so Show alone brings back only the panel.
        this.HideDebugText();
        this.m_oCanvas.SetActive(false);
        this.m_bIsActive = false;
    }

    public Boolean IsActive
    {
        get { return this.m_bIsActive; }
    }
}
