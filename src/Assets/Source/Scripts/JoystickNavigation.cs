using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using LantaRa.InputSystem;

/// <summary>
/// Moves the selection with the pad or the keys: between the buttons of a menu (GUI_ButtonNavigation, dropdowns
/// included) and, when no menu is navigated, between the selectables of the game (God mode objects, map spawn
/// points), where the pointer also selects what it is over.
/// </summary>
public class JoystickNavigation : MonoBehaviour
{
    #region Constants

    private const int mk_iNoDirection = 0;
    private const int mk_iDirectionUp = 1;
    private const int mk_iDirectionDown = 2;
    private const int mk_iDirectionLeft = 3;
    private const int mk_iDirectionRight = 4;

    private const int mk_iLeftMouseButton = 0;
    private const float mk_fPointerRayDistance = 300.0f;

    #endregion // Constants

    #region Serialize Fields

    /// <summary>
    /// The arrays are parallel: inverted value i applies to axis i. Missing entries count as 1 (see
    /// GetInvertedValue).
    /// </summary>
    [SerializeField, Header("Axes (the same count in both)")]
    private string[] m_asVertical = new string[] { "Vertical", "joystick 1 analog 1", "joystick 1 analog 6" };
    [SerializeField]
    private float[] m_afVerticalInvertedValue = new float[] { 1.0f, 1.0f, 1.0f };
    [SerializeField]
    private string[] m_asHorizontal = new string[] { "Horizontal", "joystick 1 analog 0", "joystick 1 analog 5" };
    [SerializeField]
    private float[] m_afHorizontalInvertedValue = new float[] { 1.0f, 1.0f, 1.0f };
    /// <summary>
    /// Compared against the strongest of all axes and keys. Keys give ±1, so they pass any
    /// threshold up to 1.
    /// </summary>
    [SerializeField]
    private float m_fAxisThreshold = 0.5f;

    [SerializeField, Header("Keys")]
    private KeyCode[] m_aeUpKeys = new KeyCode[] { KeyCode.UpArrow };
    [SerializeField]
    private KeyCode[] m_aeDownKeys = new KeyCode[] { KeyCode.DownArrow };
    [SerializeField]
    private KeyCode[] m_aeLeftKeys = new KeyCode[] { KeyCode.LeftArrow };
    [SerializeField]
    private KeyCode[] m_aeRightKeys = new KeyCode[] { KeyCode.RightArrow };
    [SerializeField]
    private KeyCode[] m_aeSubmitKeys = new KeyCode[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 };

    /// <summary>
    /// In unscaled seconds, so repeat still works while timeScale is 0. Held for 1 s with the
    /// defaults, the selection moves at 0, 0.4, 0.55, 0.7, 0.85 and 1.0.
    /// </summary>
    [SerializeField, Header("Repeat while a direction is held")]
    private float m_fRepeatDelay = 0.4f;
    [SerializeField]
    private float m_fRepeatRate = 0.15f;

    [SerializeField, Header("Menu")]
    private GUI_ButtonNavigation m_oFirstSelectedButton = null;
    /// <summary>
    /// The menus, the pause and the advice: while one is shown, a direction with no button selected selects its
    /// topmost button.
    /// </summary>
    [SerializeField]
    private GameObject[] m_aoMenus = null;
    [SerializeField]
    private Transform m_oCursor = null;

    [SerializeField, Header("Debug")]
    private bool m_bDebug = false;

    #endregion // Serialize Fields

    #region Private Fields

    private PlatformPointerInputModule m_oPlatformPointerInputModule = null;

    // Menu navigation.
    private GUI_ButtonNavigation m_oCurrentButton = null;
    /// <summary>
    /// While false, the first move or submit only reveals the selection; UpdateMenu consumes that
    /// input.
    /// </summary>
    private bool m_bCursorActive = false;

    // Selectables navigation (IGOSelectable or IngameUISelectable).
    private List<BaseComponent> m_aoSelectables = new List<BaseComponent>();
    private BaseComponent m_oSelected = null;
    /// <summary>
    /// Only ever set for an IGOSelectable, between StartPressed and StopPressed. ReleaseSelected
    /// must run before the selection changes, otherwise StopPressed is never called.
    /// </summary>
    private bool m_bSelectedPressed = false;
    private bool m_bSelectedByPointer = false;
    /// <summary>
    /// Compared each frame to detect mouse movement, and refreshed at the end of Update.
    /// </summary>
    private Vector3 m_v3LastMousePosition;

    // Direction repeat.
    private int m_iLastDirection = mk_iNoDirection;
    private float m_fNextRepeatTime = 0.0f;

    #endregion // Private Fields

    #region Properties

    /// <summary>
    /// Names of the vertical axes read for navigation (up is positive once multiplied by VerticalInvertedValue).
    /// </summary>
    public string[] Vertical
    {
        get { return m_asVertical; }
    }

    /// <summary>
    /// 1 or -1 for each axis of Vertical.
    /// </summary>
    public float[] VerticalInvertedValue
    {
        get { return m_afVerticalInvertedValue; }
    }

    /// <summary>
    /// Names of the horizontal axes read for navigation, one for each axis of Vertical (right is positive once
    /// multiplied by HorizontalInvertedValue).
    /// </summary>
    public string[] Horizontal
    {
        get { return m_asHorizontal; }
    }

    /// <summary>
    /// 1 or -1 for each axis of Horizontal.
    /// </summary>
    public float[] HorizontalInvertedValue
    {
        get { return m_afHorizontalInvertedValue; }
    }

    #endregion // Properties

    #region MonoBehaviour Functions

    private void Start()
    {
        // Set here so the first frame does not count as mouse movement.
        m_v3LastMousePosition = Input.mousePosition;

        if (m_oCurrentButton == null && m_oFirstSelectedButton != null)
        {
            SetMenuFirstSelectedObject(m_oFirstSelectedButton, m_oFirstSelectedButton.transform.position, true);
        }
        else
        {
            UpdateCursor();
        }
    }

    private void Update()
    {
        int iDirection = ReadDirection();
        bool bMove = ComputeMove(iDirection);
        bool bSubmitDown = IsAnyKeyDown(m_aeSubmitKeys);
        bool bSubmitUp = IsAnyKeyUp(m_aeSubmitKeys);

        // Checked before anything else, so nothing navigates from a button that is no longer
        // usable.
        if (m_oCurrentButton != null && !IsUsable(m_oCurrentButton))
        {
            // Its menu went out.
            ClearMenu();
        }

        // Priority: a selected button wins over selectables. With nothing selectable, a move looks
        // for a menu button instead.
        if (m_oCurrentButton == null && bMove && FindFirstSelectable() == null)
        {
            SelectTopmostButton();
        }
        else if (m_oCurrentButton != null)
        {
            UpdateMenu(iDirection, bMove, bSubmitDown);
        }
        else if (m_aoSelectables.Count > 0)
        {
            UpdateSelectables(iDirection, bMove, bSubmitDown, bSubmitUp);
        }

        // Refreshed after UpdatePointer has compared against it.
        m_v3LastMousePosition = Input.mousePosition;
    }

    #endregion // MonoBehaviour Functions

    #region Public Functions

    /// <summary>
    /// Keeps the pointer module of the input system; its event system gets the selected button.
    /// </summary>
    public void SetPlatformPointerInputModule(PlatformPointerInputModule oPlatformPointerInputModule)
    {
        m_oPlatformPointerInputModule = oPlatformPointerInputModule;
    }

    /// <summary>
    /// Makes a button (or dropdown, or dropdown item) the selected one of the menu that is shown.
    /// </summary>
    /// <param name="oButton">The button to select.</param>
    /// <param name="v3Position">Where the cursor goes: the button's place once its menu is in (menus slide in).</param>
    /// <param name="bActivateCursor">True shows the selection at once; false keeps it hidden until the pad or keys are used.</param>
    public void SetMenuFirstSelectedObject(GUI_ButtonNavigation oButton, Vector3 v3Position, bool bActivateCursor)
    {
        if (m_bDebug)
        {
            Debug.Log("JoystickNavigation - first selected " + (oButton != null ? oButton.name : "none"));
        }

        ReleaseSelected();
        DeselectSelectable();

        m_oCurrentButton = oButton;
        if (m_oCursor != null)
        {
            m_oCursor.position = v3Position;
        }

        if (bActivateCursor)
        {
            m_bCursorActive = true;
        }
        UpdateCursor();
    }

    /// <summary>
    /// Shows or hides the selection of the menu (the cursor and the selected button).
    /// </summary>
    public void ActivateCursor(bool bActivate)
    {
        m_bCursorActive = bActivate;
        UpdateCursor();
    }

    /// <summary>
    /// Leaves the navigation of the debug menu: no menu button is selected any more.
    /// </summary>
    public void DeactivateDebugGUI()
    {
        ClearMenu();
    }

    /// <summary>
    /// Adds a God mode selectable to the navigation, after those already there.
    /// </summary>
    public void AddSelectableGameObject(IGOSelectable oSelectable)
    {
        AddSelectable(oSelectable, false);
    }

    /// <summary>
    /// Adds a selectable of the HUD or the map to the navigation, after those already there.
    /// </summary>
    public void AddSelectableGameObject(IngameUISelectable oSelectable)
    {
        AddSelectable(oSelectable, false);
    }

    /// <summary>
    /// Adds a God mode selectable as the first of the navigation: it is the one selected when the pad starts navigating.
    /// </summary>
    public void AddSelectableGameObjectAsFirst(IGOSelectable oSelectable)
    {
        AddSelectable(oSelectable, true);
    }

    /// <summary>
    /// Removes a God mode selectable from the navigation; it is released and deselected if it was the selected one.
    /// </summary>
    public void RemoveSelectableGameObject(IGOSelectable oSelectable)
    {
        RemoveSelectable(oSelectable);
    }

    /// <summary>
    /// Removes a selectable of the HUD or the map from the navigation; it is deselected if it was the selected one.
    /// </summary>
    public void RemoveSelectableGameObject(IngameUISelectable oSelectable)
    {
        RemoveSelectable(oSelectable);
    }

    #endregion // Public Functions

    #region Input

    /// <summary>
    /// Direction asked by the keys or the axes this frame (1 up, 2 down, 3 left, 4 right, as GUI_ButtonNavigation
    /// reads them), or none.
    /// </summary>
    private int ReadDirection()
    {
        float fVertical = 0.0f;
        float fHorizontal = 0.0f;

        for (int iAxisIndex = 0; iAxisIndex < m_asVertical.Length; iAxisIndex++)
        {
            // The strongest axis wins and keeps its sign. For example, 0.3 and -0.8 give -0.8.
            float fValue = Input.GetAxis(m_asVertical[iAxisIndex]) * GetInvertedValue(m_afVerticalInvertedValue, iAxisIndex);
            if (Mathf.Abs(fValue) > Mathf.Abs(fVertical))
            {
                fVertical = fValue;
            }
        }
        for (int iAxisIndex = 0; iAxisIndex < m_asHorizontal.Length; iAxisIndex++)
        {
            float fValue = Input.GetAxis(m_asHorizontal[iAxisIndex]) * GetInvertedValue(m_afHorizontalInvertedValue, iAxisIndex);
            if (Mathf.Abs(fValue) > Mathf.Abs(fHorizontal))
            {
                fHorizontal = fValue;
            }
        }

        // Keys override the axes. Up wins over down, and left over right, when both are held.
        if (IsAnyKeyHeld(m_aeUpKeys))
        {
            fVertical = 1.0f;
        }
        else if (IsAnyKeyHeld(m_aeDownKeys))
        {
            fVertical = -1.0f;
        }
        if (IsAnyKeyHeld(m_aeLeftKeys))
        {
            fHorizontal = -1.0f;
        }
        else if (IsAnyKeyHeld(m_aeRightKeys))
        {
            fHorizontal = 1.0f;
        }

        if (Mathf.Max(Mathf.Abs(fVertical), Mathf.Abs(fHorizontal)) < m_fAxisThreshold)
        {
            return mk_iNoDirection;
        }
        // Ties go to vertical. Up and right held together, (1, 1), give up.
        if (Mathf.Abs(fVertical) >= Mathf.Abs(fHorizontal))
        {
            return (fVertical > 0.0f) ? mk_iDirectionUp : mk_iDirectionDown;
        }
        return (fHorizontal < 0.0f) ? mk_iDirectionLeft : mk_iDirectionRight;
    }

    /// <summary>
    /// True when the selection moves this frame: when a direction is taken, then again while it is held.
    /// </summary>
    private bool ComputeMove(int iDirection)
    {
        bool bMove = false;
        float fNow = Time.unscaledTime;

        if (iDirection != m_iLastDirection)
        {
            // A new direction moves at once and restarts the delay. A release resets it to none,
            // so the next press moves immediately.
            bMove = (iDirection != mk_iNoDirection);
            m_fNextRepeatTime = fNow + m_fRepeatDelay;
        }
        else if (iDirection != mk_iNoDirection && fNow >= m_fNextRepeatTime)
        {
            bMove = true;
            m_fNextRepeatTime = fNow + m_fRepeatRate;
        }

        m_iLastDirection = iDirection;
        return bMove;
    }

    private static float GetInvertedValue(float[] afInvertedValue, int iIndex)
    {
        // A null or shorter array treats the axis as not inverted.
        return (afInvertedValue != null && iIndex < afInvertedValue.Length) ? afInvertedValue[iIndex] : 1.0f;
    }

    private static bool IsAnyKeyHeld(KeyCode[] aeKeys)
    {
        for (int i = 0; i < aeKeys.Length; i++)
        {
            if (Input.GetKey(aeKeys[i]))
            {
                return true;
            }
        }
        return false;
    }

    private static bool IsAnyKeyDown(KeyCode[] aeKeys)
    {
        for (int i = 0; i < aeKeys.Length; i++)
        {
            if (Input.GetKeyDown(aeKeys[i]))
            {
                return true;
            }
        }
        return false;
    }

    private static bool IsAnyKeyUp(KeyCode[] aeKeys)
    {
        for (int i = 0; i < aeKeys.Length; i++)
        {
            if (Input.GetKeyUp(aeKeys[i]))
            {
                return true;
            }
        }
        return false;
    }

    #endregion // Input

    #region Menu

    private void UpdateMenu(int iDirection, bool bMove, bool bSubmitDown)
    {
        if (!m_bCursorActive)
        {
            // The first use of the pad or the keys shows where the selection is.
            if (bMove || bSubmitDown)
            {
                ActivateCursor(true);
            }
            return;
        }

        if (bMove)
        {
            // At an edge this may return null or the same button. In that case nothing changes.
            GUI_ButtonNavigation oNextButton = m_oCurrentButton.GetNextButton(iDirection);
            if (oNextButton != null && oNextButton != m_oCurrentButton)
            {
                SelectButton(oNextButton);
            }
        }
        else if (bSubmitDown)
        {
            if (m_bDebug)
            {
                Debug.Log("JoystickNavigation - submit " + m_oCurrentButton.name);
            }
            // Submit runs only on frames with no move, because of the else above.
            Click(m_oCurrentButton.gameObject);
        }
    }

    private void SelectButton(GUI_ButtonNavigation oButton)
    {
        if (m_bDebug)
        {
            Debug.Log("JoystickNavigation - select " + oButton.name);
        }

        m_oCurrentButton = oButton;
        if (m_oCursor != null)
        {
            m_oCursor.position = oButton.transform.position;
        }
        UpdateCursor();
    }

    /// <summary>
    /// No button is selected (none was given, or it went out with its menu): while a menu, the pause or an advice is
    /// shown, a direction selects its topmost usable button.
    /// </summary>
    private void SelectTopmostButton()
    {
        GUI_ButtonNavigation oButton = FindTopmostButton();
        if (oButton != null)
        {
            m_bCursorActive = true;
            SelectButton(oButton);
        }
    }

    private GUI_ButtonNavigation FindTopmostButton()
    {
        GUI_ButtonNavigation oBest = null;
        GUI_ButtonNavigation[] aoButtons = FindObjectsOfType<GUI_ButtonNavigation>();
        for (int i = 0; i < aoButtons.Length; i++)
        {
            if (!IsUsable(aoButtons[i]) || !System.Array.Exists(m_aoMenus, oMenu => oMenu != null && oMenu.activeInHierarchy && aoButtons[i].transform.IsChildOf(oMenu.transform)))
            {
                continue;
            }

            Vector3 v3Position = aoButtons[i].transform.position;
            // Highest y first. Exactly equal heights go to the leftmost x.
            if (oBest == null || v3Position.y > oBest.transform.position.y
                || (v3Position.y == oBest.transform.position.y && v3Position.x < oBest.transform.position.x))
            {
                oBest = aoButtons[i];
            }
        }
        return oBest;
    }

    private void ClearMenu()
    {
        if (m_oCurrentButton != null)
        {
            EventSystem oEventSystem = GetEventSystem();
            // The event-system selection is cleared only if it is still this button, so a
            // selection made elsewhere is kept.
            if (oEventSystem != null && oEventSystem.currentSelectedGameObject == m_oCurrentButton.gameObject)
            {
                oEventSystem.SetSelectedGameObject(null);
            }
        }
        m_oCurrentButton = null;
        UpdateCursor();
    }

    /// <summary>
    /// Shows the selected button (in the event system, and the cursor on it) while the cursor is active.
    /// </summary>
    private void UpdateCursor()
    {
        bool bShow = m_bCursorActive && m_oCurrentButton != null;

        // The comparison avoids calling SetActive every frame.
        if (m_oCursor != null && m_oCursor.gameObject.activeSelf != bShow)
        {
            m_oCursor.gameObject.SetActive(bShow);
        }

        if (m_oCurrentButton == null)
        {
            return;
        }

        EventSystem oEventSystem = GetEventSystem();
        if (oEventSystem != null)
        {
            if (bShow)
            {
                oEventSystem.SetSelectedGameObject(m_oCurrentButton.gameObject);
            }
            else if (oEventSystem.currentSelectedGameObject == m_oCurrentButton.gameObject)
            {
                oEventSystem.SetSelectedGameObject(null);
            }
        }
    }

    private static bool IsUsable(GUI_ButtonNavigation oButton)
    {
        return oButton != null && oButton.gameObject.activeInHierarchy && oButton.IsInteractable();
    }

    #endregion // Menu

    #region Selectables

    private void AddSelectable(BaseComponent oSelectable, bool bAsFirst)
    {
        if (oSelectable == null)
        {
            return;
        }

        if (bAsFirst)
        {
            // Remove then Insert moves one that is already listed to the front without duplicating
            // it.
            m_aoSelectables.Remove(oSelectable);
            m_aoSelectables.Insert(0, oSelectable);
        }
        else if (!m_aoSelectables.Contains(oSelectable))
        {
            m_aoSelectables.Add(oSelectable);
        }
    }

    private void RemoveSelectable(BaseComponent oSelectable)
    {
        if (oSelectable == null)
        {
            return;
        }

        m_aoSelectables.Remove(oSelectable);
        if (m_oSelected == oSelectable)
        {
            // ReleaseSelected must come first: DeselectSelectable clears m_bSelectedPressed
            // without calling StopPressed.
            ReleaseSelected();
            DeselectSelectable();
        }
    }

    private void UpdateSelectables(int iDirection, bool bMove, bool bSubmitDown, bool bSubmitUp)
    {
        // Those destroyed with their scene.
        m_aoSelectables.RemoveAll(oSelectable => oSelectable == null);

        // The pad or the keys.
        if (bMove)
        {
            // With nothing selected, a move selects the first selectable. Otherwise it takes the
            // nearest one in that direction. If there is none, the selection stays.
            BaseComponent oNext = (m_oSelected == null) ? FindFirstSelectable() : FindSelectableInDirection(iDirection);
            if (oNext != null)
            {
                ReleaseSelected();
                SelectSelectable(oNext, false);
            }
        }

        if (bSubmitDown)
        {
            if (m_oSelected == null)
            {
                BaseComponent oFirst = FindFirstSelectable();
                if (oFirst != null)
                {
                    SelectSelectable(oFirst, false);
                }
            }
            else
            {
                PressSelected();
            }
        }
        else if (bSubmitUp && !(m_bSelectedByPointer && (Input.GetMouseButton(mk_iLeftMouseButton) || Input.touchCount > 0)))
        {
            ReleaseSelected();
        }

        // The pointer.
        UpdatePointer();
    }

    /// <summary>
    /// The mouse selects the God mode selectable it is over (when it moves or clicks) and a finger the one it
    /// touches; a press presses the selected one until the button or finger is lifted.
    /// </summary>
    private void UpdatePointer()
    {
        bool bTouch = Input.touchCount > 0;
        // Touch takes precedence, and only the first touch is read. The mouse counts only when it
        // moves or its button is used, so a still mouse leaves a pad selection alone.
        bool bMouse = !bTouch && (Input.mousePosition != m_v3LastMousePosition || Input.GetMouseButton(mk_iLeftMouseButton)
                                  || Input.GetMouseButtonDown(mk_iLeftMouseButton) || Input.GetMouseButtonUp(mk_iLeftMouseButton));
        if (!bTouch && !bMouse)
        {
            return;
        }

        Vector3 v3Pointer;
        bool bPressed;
        bool bReleased;
        if (bTouch)
        {
            Touch oTouch = Input.GetTouch(0);
            v3Pointer = oTouch.position;
            bPressed = (oTouch.phase == TouchPhase.Began);
            bReleased = (oTouch.phase == TouchPhase.Ended || oTouch.phase == TouchPhase.Canceled);
        }
        else
        {
            v3Pointer = Input.mousePosition;
            bPressed = Input.GetMouseButtonDown(mk_iLeftMouseButton);
            bReleased = Input.GetMouseButtonUp(mk_iLeftMouseButton);
        }

        if (m_bSelectedPressed && m_bSelectedByPointer)
        {
            // Pressed: the selection stays until the pointer is released.
            if (!bReleased)
            {
                return;
            }

            // After the release, the mouse goes on to select what it is over. A lifted finger
            // deselects instead.
            ReleaseSelected();
            if (bTouch)
            {
                DeselectSelectable();
                return;
            }
        }

        IGOSelectable oUnderPointer = FindSelectableUnderPointer(v3Pointer);
        if (oUnderPointer == null && !(m_oSelected is IGOSelectable))
        {
            // The pointer selects God mode selectables only; a selectable of the HUD or the map keeps its selection.
            return;
        }

        if (oUnderPointer != m_oSelected)
        {
            ReleaseSelected();
            if (oUnderPointer != null)
            {
                SelectSelectable(oUnderPointer, true);
            }
            else
            {
                DeselectSelectable();
            }
        }

        if (m_oSelected != null)
        {
            // Here the selection is the one under the pointer.
            m_bSelectedByPointer = true;
            if (bPressed)
            {
                PressSelected();
            }
            else if (bReleased && bTouch)
            {
                DeselectSelectable();
            }
        }
    }

    private void SelectSelectable(BaseComponent oSelectable, bool bByPointer)
    {
        // Selecting the same one again only updates who owns it; SetSelected is not called again.
        if (m_oSelected == oSelectable)
        {
            m_bSelectedByPointer = bByPointer;
            return;
        }

        // The previous selection gets SetSelected(false) before the new one is set.
        DeselectSelectable();

        if (m_bDebug)
        {
            Debug.Log("JoystickNavigation - select " + oSelectable.name);
        }

        m_oSelected = oSelectable;
        m_bSelectedByPointer = bByPointer;

        IGOSelectable oGOSelectable = oSelectable as IGOSelectable;
        if (oGOSelectable != null)
        {
            // Objects of the world are not given to the event system; only HUD and map selectables
            // are.
            oGOSelectable.SetSelected(true);
            return;
        }

        IngameUISelectable oUISelectable = oSelectable as IngameUISelectable;
        if (oUISelectable != null)
        {
            oUISelectable.SetSelected(true);
            EventSystem oEventSystem = GetEventSystem();
            if (oEventSystem != null)
            {
                oEventSystem.SetSelectedGameObject(oUISelectable.gameObject);
            }
        }
    }

    private void DeselectSelectable()
    {
        BaseComponent oSelectable = m_oSelected;
        if (oSelectable == null)
        {
            return;
        }

        m_oSelected = null;
        m_bSelectedPressed = false;
        m_bSelectedByPointer = false;

        IGOSelectable oGOSelectable = oSelectable as IGOSelectable;
        if (oGOSelectable != null)
        {
            oGOSelectable.SetSelected(false);
            return;
        }

        IngameUISelectable oUISelectable = oSelectable as IngameUISelectable;
        if (oUISelectable != null)
        {
            oUISelectable.SetSelected(false);
            EventSystem oEventSystem = GetEventSystem();
            if (oEventSystem != null && oEventSystem.currentSelectedGameObject == oUISelectable.gameObject)
            {
                oEventSystem.SetSelectedGameObject(null);
            }
        }
    }

    /// <summary>
    /// A God mode selectable is pressed until released; a selectable of the HUD or the map is clicked.
    /// </summary>
    private void PressSelected()
    {
        IGOSelectable oGOSelectable = m_oSelected as IGOSelectable;
        if (oGOSelectable != null)
        {
            // Repeated presses call StartPressed once until the next release.
            if (!m_bSelectedPressed)
            {
                m_bSelectedPressed = true;
                oGOSelectable.StartPressed();
            }
            return;
        }

        if (m_oSelected != null)
        {
            Click(m_oSelected.gameObject);
        }
    }

    private void ReleaseSelected()
    {
        if (!m_bSelectedPressed)
        {
            return;
        }

        m_bSelectedPressed = false;
        IGOSelectable oGOSelectable = m_oSelected as IGOSelectable;
        if (oGOSelectable != null)
        {
            oGOSelectable.StopPressed();
        }
    }

    private BaseComponent FindFirstSelectable()
    {
        for (int i = 0; i < m_aoSelectables.Count; i++)
        {
            if (CanBeSelected(m_aoSelectables[i]))
            {
                return m_aoSelectables[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The selectable on screen in the direction from the selected one: the nearest, favouring those straight ahead.
    /// </summary>
    private BaseComponent FindSelectableInDirection(int iDirection)
    {
        Vector3 v3Direction = Vector3.zero;
        switch (iDirection)
        {
            case mk_iDirectionUp: v3Direction = Vector3.up; break;
            case mk_iDirectionDown: v3Direction = Vector3.down; break;
            case mk_iDirectionLeft: v3Direction = Vector3.left; break;
            case mk_iDirectionRight: v3Direction = Vector3.right; break;
            default: return null;
        }

        Vector3 v3From = GetScreenPosition(m_oSelected);
        // z is dropped because WorldToScreenPoint puts depth there, and depth would otherwise
        // weigh in the distance.
        v3From.z = 0.0f;

        BaseComponent oBest = null;
        float fBestScore = 0.0f;
        for (int i = 0; i < m_aoSelectables.Count; i++)
        {
            BaseComponent oCandidate = m_aoSelectables[i];
            if (oCandidate == m_oSelected || !CanBeSelected(oCandidate))
            {
                continue;
            }

            Vector3 v3To = GetScreenPosition(oCandidate);
            v3To.z = 0.0f;
            Vector3 v3Offset = v3To - v3From;
            float fDot = Vector3.Dot(v3Direction, v3Offset);
            // Only candidates ahead (positive dot) count; those level with or behind are skipped.
            if (fDot <= 0.0f)
            {
                continue;
            }

            // Score is dot / distance². 100 px straight ahead gives 0.01. 100 ahead and 100 aside
            // gives 0.005. 50 ahead gives 0.02. So nearer wins, and off-axis loses.
            float fScore = fDot / v3Offset.sqrMagnitude;
            if (fScore > fBestScore)
            {
                fBestScore = fScore;
                oBest = oCandidate;
            }
        }
        return oBest;
    }

    private IGOSelectable FindSelectableUnderPointer(Vector3 v3Pointer)
    {
        Camera oCamera = Camera.main;
        if (oCamera == null)
        {
            return null;
        }

        Ray oRay = oCamera.ScreenPointToRay(v3Pointer);
        RaycastHit[] aoHits = Physics.RaycastAll(oRay.origin, oRay.direction, mk_fPointerRayDistance);

        IGOSelectable oBest = null;
        float fBestDistance = float.MaxValue;
        for (int i = 0; i < aoHits.Length; i++)
        {
            // RaycastAll does not sort its hits, so the nearest is tracked here and farther hits
            // are skipped.
            if (aoHits[i].distance >= fBestDistance)
            {
                continue;
            }

            IGOSelectable oSelectable = aoHits[i].collider.GetComponentInParent<IGOSelectable>();
            // Only registered selectables count, so a collider of an object not in the navigation
            // is passed over.
            if (oSelectable != null && m_aoSelectables.Contains(oSelectable) && oSelectable.CanBeSelected())
            {
                oBest = oSelectable;
                fBestDistance = aoHits[i].distance;
            }
        }
        return oBest;
    }

    private static bool CanBeSelected(BaseComponent oSelectable)
    {
        if (oSelectable == null || !oSelectable.gameObject.activeInHierarchy)
        {
            return false;
        }

        IGOSelectable oGOSelectable = oSelectable as IGOSelectable;
        return (oGOSelectable == null) || oGOSelectable.CanBeSelected();
    }

    /// <summary>
    /// Screen position of a selectable: projected by the main camera for an object of the world, as it is for the HUD.
    /// </summary>
    private static Vector3 GetScreenPosition(BaseComponent oSelectable)
    {
        Vector3 v3Position = oSelectable.transform.position;
        if (oSelectable is IGOSelectable && Camera.main != null)
        {
            v3Position = Camera.main.WorldToScreenPoint(v3Position);
        }
        return v3Position;
    }

    #endregion // Selectables

    #region Event System

    private EventSystem GetEventSystem()
    {
        // The platform module's event system, when there is one, is used before
        // EventSystem.current.
        if (m_oPlatformPointerInputModule != null && m_oPlatformPointerInputModule.PlatformEventSystem != null)
        {
            return m_oPlatformPointerInputModule.PlatformEventSystem;
        }
        return EventSystem.current;
    }

    /// <summary>
    /// Activates a button (or any UI control) as a click does.
    /// </summary>
    private void Click(GameObject oTarget)
    {
        PointerEventData oPointerEventData = new PointerEventData(GetEventSystem());
        oPointerEventData.button = PointerEventData.InputButton.Left;
        oPointerEventData.clickCount = 1;
        // Only the click handler runs, with no pointer down or up, so only controls that act on
        // click respond.
        ExecuteEvents.Execute(oTarget, oPointerEventData, ExecuteEvents.pointerClickHandler);
    }

    #endregion // Event System
}
