// Stand-in of the Unity engine for the game's scripts: the UI (RectTransform, and UnityEngine.UI's Graphic, Image,
// Text, Selectable, Button, Toggle, Scrollbar, Dropdown, Navigation). Plain: nothing is drawn; the components keep
// their state and answer from it. A RectTransform's anchoredPosition and rect are computed from its local position,
// anchors, pivot and sizeDelta; a Button invokes onClick when it is clicked, a Toggle switches, and a Dropdown shows
// its list (a copy of its template with an item per option) whose clicked item chooses the option and hides it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Position, size, anchors and pivot of a rectangle for UI.
    /// </summary>
    public class RectTransform : Transform
    {
        #region Attributes, properties
        // Unity's defaults for a new RectTransform; set by the host through Host.Set when it lays out UI.
        internal Vector2 m_v2AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_v2AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_v2Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_v2SizeDelta = new Vector2(100.0f, 100.0f);

        /// <summary>
        /// Position of the pivot relative to the anchor reference point in the parent's rectangle.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 v2Reference = AnchorReference();
                Vector3 v3Local = localPosition;
                return new Vector2(v3Local.x - v2Reference.x, v3Local.y - v2Reference.y);
            }
            set
            {
                Vector2 v2Reference = AnchorReference();
                localPosition = new Vector3(v2Reference.x + value.x, v2Reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>
        /// anchoredPosition with the local z.
        /// </summary>
        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 v2Anchored = anchoredPosition;
                return new Vector3(v2Anchored.x, v2Anchored.y, localPosition.z);
            }
            set
            {
                Vector2 v2Reference = AnchorReference();
                localPosition = new Vector3(v2Reference.x + value.x, v2Reference.y + value.y, value.z);
            }
        }

        /// <summary>
        /// Size of the rectangle minus the part the anchors give it.
        /// </summary>
        public Vector2 sizeDelta
        {
            get { return m_v2SizeDelta; }
            set { m_v2SizeDelta = value; }
        }

        /// <summary>
        /// The rectangle in local space: its size from the parent's size, the anchors and sizeDelta, placed by the pivot.
        /// </summary>
        public Rect rect
        {
            get
            {
                Vector2 v2Size = Size();
                return new Rect(-m_v2Pivot.x * v2Size.x, -m_v2Pivot.y * v2Size.y, v2Size.x, v2Size.y);
            }
        }
        #endregion

        #region Private functions
        private Vector2 Size()
        {
            Vector2 v2ParentSize = ParentSize();
            return new Vector2(v2ParentSize.x * (m_v2AnchorMax.x - m_v2AnchorMin.x) + m_v2SizeDelta.x,
                               v2ParentSize.y * (m_v2AnchorMax.y - m_v2AnchorMin.y) + m_v2SizeDelta.y);
        }

        private Vector2 ParentSize()
        {
            RectTransform oParent = m_oParent as RectTransform;
            if (oParent == null)
            {
                return Vector2.zero;
            }
            Rect oRect = oParent.rect;
            return new Vector2(oRect.width, oRect.height);
        }

        /// <summary>
        /// The point of the parent's rectangle that anchoredPosition is measured from, in the parent's local space.
        /// </summary>
        private Vector2 AnchorReference()
        {
            RectTransform oParent = m_oParent as RectTransform;
            if (oParent == null)
            {
                return Vector2.zero;
            }
            Rect oRect = oParent.rect;
            float fAnchorX = m_v2AnchorMin.x + (m_v2AnchorMax.x - m_v2AnchorMin.x) * m_v2Pivot.x;
            float fAnchorY = m_v2AnchorMin.y + (m_v2AnchorMax.y - m_v2AnchorMin.y) * m_v2Pivot.y;
            return new Vector2(oRect.x + oRect.width * fAnchorX, oRect.y + oRect.height * fAnchorY);
        }
        #endregion
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the UI's drawn elements: a color on a RectTransform. Nothing is drawn.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        #region Attributes, properties
        internal Color m_oColor = Color.white;
        internal bool m_bRaycastTarget = true;

        /// <summary>
        /// Whether the element is found under the pointer (true by default).
        /// </summary>
        public virtual bool raycastTarget
        {
            get { return m_bRaycastTarget; }
            set { m_bRaycastTarget = value; }
        }

        /// <summary>
        /// Color of the element (white by default).
        /// </summary>
        public virtual Color color
        {
            get { return m_oColor; }
            set { m_oColor = value; }
        }

        /// <summary>
        /// The RectTransform of the element.
        /// </summary>
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Asks for a rebuild of layout and mesh; nothing is drawn, so nothing to do.
        /// </summary>
        public virtual void SetAllDirty()
        {
        }
        #endregion
    }

    /// <summary>
    /// A sprite shown on the UI, possibly filled in part.
    /// </summary>
    public class Image : Graphic
    {
        #region Attributes, properties
        internal Sprite m_oSprite;
        internal float m_fFillAmount = 1.0f;

        /// <summary>
        /// The sprite shown.
        /// </summary>
        public Sprite sprite
        {
            get { return m_oSprite; }
            set { m_oSprite = value; }
        }

        /// <summary>
        /// Filled part, kept between 0 and 1.
        /// </summary>
        public float fillAmount
        {
            get { return m_fFillAmount; }
            set { m_fFillAmount = Mathf.Clamp01(value); }
        }
        #endregion
    }

    /// <summary>
    /// A text shown on the UI.
    /// </summary>
    public class Text : Graphic
    {
        #region Attributes, properties
        internal string m_sText = string.Empty;

        /// <summary>
        /// The text shown.
        /// </summary>
        public virtual string text
        {
            get { return m_sText; }
            set { m_sText = value ?? string.Empty; }
        }
        #endregion
    }

    /// <summary>
    /// Navigation of a Selectable to its neighbours.
    /// </summary>
    [Serializable]
    public struct Navigation
    {
        #region Structs and enumerations
        /// <summary>
        /// How the neighbours are found.
        /// </summary>
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }
        #endregion

        #region Attributes, properties
        [SerializeField]
        private Mode m_eMode;

        [SerializeField]
        private Selectable m_oSelectOnUp;

        [SerializeField]
        private Selectable m_oSelectOnDown;

        public Mode mode
        {
            get { return m_eMode; }
            set { m_eMode = value; }
        }

        public Selectable selectOnUp
        {
            get { return m_oSelectOnUp; }
            set { m_oSelectOnUp = value; }
        }

        public Selectable selectOnDown
        {
            get { return m_oSelectOnDown; }
            set { m_oSelectOnDown = value; }
        }
        #endregion
    }

    /// <summary>
    /// Base of the UI's controls: interactable flag, navigation and the graphic that shows the state.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        #region Attributes, properties
        internal bool m_bInteractable = true;
        internal Navigation m_oNavigation = new Navigation { mode = Navigation.Mode.Automatic };
        internal Graphic m_oTargetGraphic;

        /// <summary>
        /// Whether the control accepts input.
        /// </summary>
        public bool interactable
        {
            get { return m_bInteractable; }
            set { m_bInteractable = value; }
        }

        /// <summary>
        /// Neighbours for navigation.
        /// </summary>
        public Navigation navigation
        {
            get { return m_oNavigation; }
            set { m_oNavigation = value; }
        }

        /// <summary>
        /// The target graphic, as an Image.
        /// </summary>
        public Image image
        {
            get { return m_oTargetGraphic as Image; }
            set { m_oTargetGraphic = value; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Takes a Graphic of the same object as target when none was set.
        /// </summary>
        protected override void Awake()
        {
            if (m_oTargetGraphic == null)
            {
                m_oTargetGraphic = GetComponent<Graphic>();
            }
        }

        /// <summary>
        /// Whether the control accepts input.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_bInteractable;
        }
        #endregion
    }

    /// <summary>
    /// A button: a click invokes onClick.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        #region Structs and enumerations
        /// <summary>
        /// Event of a click.
        /// </summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
        #endregion

        #region Attributes, properties
        // Readonly: a copy made by Instantiate gets its own event, without the original's runtime listeners.
        private readonly ButtonClickedEvent m_oOnClick = new ButtonClickedEvent();

        /// <summary>
        /// Invoked when the button is clicked.
        /// </summary>
        public ButtonClickedEvent onClick
        {
            get { return m_oOnClick; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// A left click on an active, enabled and interactable button invokes onClick.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !IsInteractable())
            {
                return;
            }
            m_oOnClick.Invoke();
        }
        #endregion
    }

    /// <summary>
    /// An on/off control: a click switches it.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        #region Structs and enumerations
        /// <summary>
        /// Event of a switch, with the new state.
        /// </summary>
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }
        #endregion

        #region Attributes, properties
        internal bool m_bIsOn;
        // Not readonly: a copy made by Instantiate keeps the listeners the scene gave the original (a dropdown's item).
        private ToggleEvent m_oOnValueChanged = new ToggleEvent();

        /// <summary>
        /// Whether the toggle is on; a change invokes onValueChanged.
        /// </summary>
        public bool isOn
        {
            get { return m_bIsOn; }
            set
            {
                if (m_bIsOn != value)
                {
                    m_bIsOn = value;
                    m_oOnValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Invoked when the toggle switches.
        /// </summary>
        public ToggleEvent onValueChanged
        {
            get { return m_oOnValueChanged; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// A left click on an active, enabled and interactable toggle switches it.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }
        #endregion
    }

    /// <summary>
    /// A scroll bar (its type only is used).
    /// </summary>
    public class Scrollbar : Selectable
    {
    }

    /// <summary>
    /// A list of options of which one is chosen.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Dropdown : Selectable, IPointerClickHandler
    {
        #region Structs and enumerations
        /// <summary>
        /// One option of the list.
        /// </summary>
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_sText;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_sText = text;
            }

            /// <summary>
            /// Text of the option.
            /// </summary>
            public string text
            {
                get { return m_sText; }
                set { m_sText = value; }
            }
        }
        #endregion

        #region Attributes, properties
        internal List<OptionData> m_aoOptions = new List<OptionData>();
        internal int m_iValue;
        internal RectTransform m_oTemplate;
        private GameObject m_oList;

        /// <summary>
        /// The list shown when the dropdown opens (an inactive child holding an item: a Toggle).
        /// </summary>
        public RectTransform template
        {
            get { return m_oTemplate; }
            set { m_oTemplate = value; }
        }

        /// <summary>
        /// The options of the list.
        /// </summary>
        public List<OptionData> options
        {
            get { return m_aoOptions; }
            set { m_aoOptions = value; }
        }

        /// <summary>
        /// Index of the chosen option; as in Unity it is kept within the options and is not changed while there are none.
        /// </summary>
        public int value
        {
            get { return m_iValue; }
            set
            {
                if (m_aoOptions == null || m_aoOptions.Count == 0)
                {
                    return;
                }
                m_iValue = Mathf.Clamp(value, 0, m_aoOptions.Count - 1);
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// A left click shows the list.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Show();
            }
        }

        /// <summary>
        /// Shows the list on an active, interactable dropdown: a copy of the template beside it, with a copy of the
        /// template's item for each option, one under the other, linked up and down; the chosen one is on.
        /// </summary>
        public void Show()
        {
            if (!isActiveAndEnabled || !IsInteractable() || m_oTemplate == null || m_oList != null)
            {
                return;
            }
            m_oList = (GameObject)Instantiate(m_oTemplate.gameObject, m_oTemplate.parent);
            m_oList.name = "Dropdown List";
            Toggle oTemplateItem = m_oList.GetComponentInChildren<Toggle>(true);
            oTemplateItem.gameObject.SetActive(false);
            Toggle oPrevious = null;
            for (int i = 0; i < m_aoOptions.Count; i++)
            {
                Toggle oItem = (Toggle)Instantiate(oTemplateItem, oTemplateItem.transform.parent);
                oItem.name = "Item " + i + ": " + m_aoOptions[i].text;
                oItem.transform.localPosition = oTemplateItem.transform.localPosition + Vector3.down * i * ((RectTransform)oItem.transform).rect.height;
                oItem.m_bIsOn = (i == m_iValue);
                int iIndex = i;
                oItem.onValueChanged.AddListener(bOn => OnSelectItem(iIndex));
                if (oPrevious != null)
                {
                    oPrevious.m_oNavigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = oPrevious.m_oNavigation.selectOnUp, selectOnDown = oItem };
                    oItem.m_oNavigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = oPrevious };
                }
                oItem.gameObject.SetActive(true);
                oPrevious = oItem;
            }
            m_oList.SetActive(true);
        }

        /// <summary>
        /// Hides the list.
        /// </summary>
        public void Hide()
        {
            if (m_oList != null)
            {
                Destroy(m_oList);
                m_oList = null;
            }
        }

        private void OnSelectItem(int iIndex)
        {
            value = iIndex;
            Hide();
        }
        #endregion
    }
}
