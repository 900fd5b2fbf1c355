using System;
using UnityEngine;

/// <summary>
/// Base of the things of the world the player selects in God mode (sun, moon, sun targets, rifts...). While God mode
/// is on and it is visible, a selectable shows its selection marker and is in the JoystickNavigation, which selects it
/// (with the pad, the keys or the pointer) and presses it.
/// The selection marker (m_oSelectionRenderer) is a renderer of a child object: the base look shows that the
/// object can be selected, the selected look (another part of its texture, or a bigger marker) that it is selected.
/// </summary>
public abstract class IGOSelectable : BaseComponent
{
    #region Constants

    private const float mk_fSelectedScale = 1.25f;

    #endregion // Constants

    #region Serialize Fields

    [SerializeField]
    protected Renderer m_oSelectionRenderer = null;

    [SerializeField]
    protected Sun m_oSun = null;

    [SerializeField]
    protected bool m_bDebug = false;

    #endregion // Serialize Fields

    #region Protected Fields

    /// <summary>
    /// God mode is on for this selectable (or it was shown and activated).
    /// </summary>
    protected bool m_bActive = false;

    /// <summary>
    /// Selected by the JoystickNavigation.
    /// </summary>
    protected bool m_bSelected = false;

    /// <summary>
    /// Visible, so it can be selected while active.
    /// </summary>
    protected bool m_bVisible = false;

    /// <summary>
    /// The selected look moves the marker's texture to mk_fSelectedTextureOffsetX; otherwise the marker grows.
    /// </summary>
    protected bool m_bUseSelectionTextureOffset = true;

    /// <summary>
    /// Horizontal texture offset of the selected look.
    /// </summary>
    protected float mk_fSelectedTextureOffsetX = 0.5f;

    #endregion // Protected Fields

    #region Private Fields

    private Vector3 m_v3SelectionScale = Vector3.one;

    #endregion // Private Fields

    #region Events

    /// <summary>
    /// Raised when the selectable is pressed while it is selected.
    /// </summary>
    public event Action OnSelectedAndPressed;

    #endregion // Events

    #region MonoBehaviour Functions

    protected override void Awake()
    {
        base.Awake();

        if (m_oSelectionRenderer != null)
        {
            m_v3SelectionScale = m_oSelectionRenderer.transform.localScale;
            // Nothing is shown out of God mode.
            m_oSelectionRenderer.enabled = false;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (m_oSun != null)
        {
            m_oSun.OnStopSunCanRotate += NormalListActivated;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (m_oSun != null)
        {
            m_oSun.OnStopSunCanRotate -= NormalListActivated;
        }

        if (JoystickNavigation != null)
        {
            JoystickNavigation.RemoveSelectableGameObject(this);
        }
    }

    /// <summary>
    /// Visible: it joins the navigation if God mode is on.
    /// </summary>
    protected virtual void OnBecameVisible()
    {
        m_bVisible = true;
        if (m_bActive)
        {
            ShowInNavigation();
        }
    }

    /// <summary>
    /// Not visible any more: it leaves the navigation.
    /// </summary>
    protected virtual void OnBecameInvisible()
    {
        m_bVisible = false;
        if (m_bActive)
        {
            HideFromNavigation();
        }
    }

    #endregion // MonoBehaviour Functions

    #region Public Functions

    /// <summary>
    /// Whether the navigation may select it now.
    /// </summary>
    public virtual bool CanBeSelected()
    {
        return true;
    }

    /// <summary>
    /// Selects or deselects it (called by the JoystickNavigation): shows or hides the selected look.
    /// </summary>
    public virtual void SetSelected(bool bSelected)
    {
        if (m_bDebug)
        {
            Debug.Log(name + " selected " + bSelected);
        }

        m_bSelected = bSelected;
        if (m_bSelected)
        {
            ShowSelected();
        }
        else
        {
            HideSelected();
        }
    }

    /// <summary>
    /// The selected selectable is pressed (pad button, click or touch).
    /// </summary>
    public virtual void StartPressed()
    {
        if (m_bDebug)
        {
            Debug.Log(name + " pressed");
        }

        if (m_bSelected && OnSelectedAndPressed != null)
        {
            OnSelectedAndPressed();
        }
    }

    /// <summary>
    /// The press of the selected selectable is released.
    /// </summary>
    public virtual void StopPressed()
    {
        if (m_bDebug)
        {
            Debug.Log(name + " released");
        }
    }

    #endregion // Public Functions

    #region Protected Functions

    protected override void GodModeStarted()
    {
        base.GodModeStarted();

        m_bActive = true;
        if (m_bVisible)
        {
            ShowInNavigation();
        }
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();

        m_bActive = false;
        HideFromNavigation();
    }

    /// <summary>
    /// The sun's aiming is over and the usual selectables are navigated again: the selection is shown again.
    /// </summary>
    protected virtual void NormalListActivated()
    {
        if (m_bActive && m_bVisible)
        {
            ShowBaseSelection();
            if (m_bSelected)
            {
                ShowSelected();
            }
        }
    }

    /// <summary>
    /// Activates or deactivates it with its object.
    /// </summary>
    protected void SetActive(bool bActive)
    {
        m_bActive = bActive;
        gameObject.SetActive(bActive);
    }

    /// <summary>
    /// Shows the marker with its base look: the object can be selected.
    /// </summary>
    protected void ShowBaseSelection()
    {
        if (m_oSelectionRenderer != null)
        {
            m_oSelectionRenderer.enabled = true;
        }
    }

    /// <summary>
    /// Hides the marker.
    /// </summary>
    protected virtual void HideBaseSelection()
    {
        if (m_oSelectionRenderer != null)
        {
            m_oSelectionRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Gives the marker its selected look.
    /// </summary>
    protected virtual void ShowSelected()
    {
        SetSelectedLook(true);
    }

    /// <summary>
    /// Gives the marker its base look back.
    /// </summary>
    protected void HideSelected()
    {
        SetSelectedLook(false);
    }

    #endregion // Protected Functions

    #region Private Functions

    private void ShowInNavigation()
    {
        ShowBaseSelection();
        if (JoystickNavigation != null)
        {
            JoystickNavigation.AddSelectableGameObject(this);
        }
        if (m_bSelected)
        {
            ShowSelected();
        }
    }

    private void HideFromNavigation()
    {
        // The navigation deselects (and releases) it if it was the selected one.
        if (JoystickNavigation != null)
        {
            JoystickNavigation.RemoveSelectableGameObject(this);
        }
        m_bSelected = false;
        HideSelected();
        HideBaseSelection();
    }

    private void SetSelectedLook(bool bSelected)
    {
        if (m_oSelectionRenderer == null)
        {
            return;
        }

        if (m_bUseSelectionTextureOffset)
        {
            Material oMaterial = m_oSelectionRenderer.material;
            if (oMaterial != null)
            {
                Vector2 v2Offset = oMaterial.mainTextureOffset;
                v2Offset.x = bSelected ? mk_fSelectedTextureOffsetX : 0.0f;
                oMaterial.mainTextureOffset = v2Offset;
            }
        }
        else
        {
            m_oSelectionRenderer.transform.localScale = bSelected ? m_v3SelectionScale * mk_fSelectedScale : m_v3SelectionScale;
        }
    }

    #endregion // Private Functions
}
