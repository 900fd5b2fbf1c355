using UnityEngine;

/// <summary>
/// Base of the items of the HUD and the map that the pad selects (puzzle reset, map exit, map spawn points). Shown and
/// activated, an item is in the JoystickNavigation, which selects it and clicks it with the submit button.
/// </summary>
public class IngameUISelectable : BaseComponent
{
    #region Serialize Fields

    [SerializeField]
    private GameObject m_oSelectionMarker = null;

    #endregion // Serialize Fields

    #region MonoBehaviour Functions

    protected override void Awake()
    {
        base.Awake();

        if (m_oSelectionMarker != null)
        {
            m_oSelectionMarker.SetActive(false);
        }
    }

    #endregion // MonoBehaviour Functions

    #region Public Functions

    /// <summary>
    /// Selects or deselects it (called by the JoystickNavigation): shows or hides its selection marker.
    /// </summary>
    public virtual void SetSelected(bool bSelected)
    {
        if (m_oSelectionMarker != null)
        {
            m_oSelectionMarker.SetActive(bSelected);
        }
    }

    /// <summary>
    /// Puts it in the navigation of the pad.
    /// </summary>
    public virtual void ShowAndActivate()
    {
        if (JoystickNavigation != null)
        {
            JoystickNavigation.AddSelectableGameObject(this);
        }
    }

    /// <summary>
    /// Takes it out of the navigation of the pad (deselected if it was the selected one).
    /// </summary>
    public virtual void Hide()
    {
        if (JoystickNavigation != null)
        {
            JoystickNavigation.RemoveSelectableGameObject(this);
        }
        SetSelected(false);
    }

    #endregion // Public Functions
}
