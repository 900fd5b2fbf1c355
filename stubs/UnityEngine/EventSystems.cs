// Stand-in of the Unity engine for the game's scripts: UnityEngine.EventSystems (UIBehaviour, EventSystem, the event
// data, ExecuteEvents and the pointer handlers). The event system keeps the selected object and answers which UI
// element is under a screen point (the part of Unity's GraphicRaycaster, for every canvas: the RectTransform
// rectangles of the active graphics, the canvas covering the screen, topmost first); ExecuteEvents sends an event to
// the handlers of a GameObject as Unity does. The scene's input module sends the pointer events.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the UI's components, with the life-cycle messages as virtual methods.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        #region Functions
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }
        #endregion
    }

    /// <summary>
    /// The UI's event system: the current one and its selected object.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        #region Attributes, properties
        private static readonly List<EventSystem> s_aoSystems = new List<EventSystem>();

        private GameObject m_oCurrentSelected;

        /// <summary>
        /// The first enabled event system on an active object, or null.
        /// </summary>
        public static EventSystem current
        {
            get { return s_aoSystems.Count > 0 ? s_aoSystems[0] : null; }
        }

        /// <summary>
        /// The selected object, or null.
        /// </summary>
        public GameObject currentSelectedGameObject
        {
            get { return m_oCurrentSelected; }
        }
        #endregion

        #region Constructors
        static EventSystem()
        {
            Engine.Resetting += () => s_aoSystems.Clear();
        }
        #endregion

        #region Functions
        protected override void OnEnable()
        {
            base.OnEnable();
            s_aoSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_aoSystems.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Selects an object (null clears the selection).
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            m_oCurrentSelected = selected;
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            m_oCurrentSelected = selected;
        }

        /// <summary>
        /// The UI elements under the pointer's position, topmost first: the active and enabled raycast targets whose
        /// RectTransform rectangle holds the point, on canvases that cover the screen (drawn in hierarchy order).
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            int iDepth = 0;
            foreach (Canvas oCanvas in FindObjectsOfType<Canvas>())
            {
                Transform oParent = oCanvas.transform.parent;
                if (oCanvas.enabled && (oParent == null || oParent.GetComponentInParent<Canvas>() == null))
                {
                    Vector2 v2Point = eventData.position - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
                    Raycast(oCanvas.transform, oCanvas.transform.TransformPoint(v2Point), ref iDepth, raycastResults);
                }
            }
            raycastResults.Sort((oA, oB) => oB.depth.CompareTo(oA.depth));
        }
        #endregion

        #region Private functions
        private static void Raycast(Transform oNode, Vector3 v3Point, ref int iDepth, List<RaycastResult> aoResults)
        {
            iDepth++;
            foreach (Component oComponent in oNode.gameObject.m_aoComponents)
            {
                if (oComponent is UI.Graphic oGraphic && oGraphic.isActiveAndEnabled && oGraphic.raycastTarget
                    && oGraphic.rectTransform.rect.Contains(oGraphic.transform.InverseTransformPoint(v3Point)))
                {
                    aoResults.Add(new RaycastResult { gameObject = oGraphic.gameObject, depth = iDepth });
                }
            }
            foreach (Transform oChild in oNode.m_aoChildren)
            {
                if (oChild.gameObject.activeSelf)
                {
                    Raycast(oChild, v3Point, ref iDepth, aoResults);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// A UI element found under a screen point.
    /// </summary>
    public struct RaycastResult
    {
        /// <summary>
        /// Drawing order of the element (higher is drawn over lower).
        /// </summary>
        public int depth;

        /// <summary>
        /// The object of the element.
        /// </summary>
        public GameObject gameObject { get; set; }
    }

    /// <summary>
    /// Data of an event, tied to an event system.
    /// </summary>
    public class BaseEventData
    {
        internal readonly EventSystem m_oEventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_oEventSystem = eventSystem;
        }
    }

    /// <summary>
    /// Data of a pointer (mouse or touch) event.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        #region Structs and enumerations
        /// <summary>
        /// Mouse button of the event.
        /// </summary>
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }
        #endregion

        #region Attributes, properties
        /// <summary>
        /// Screen position of the pointer.
        /// </summary>
        public Vector2 position { get; set; }

        /// <summary>
        /// Movement since the last update.
        /// </summary>
        public Vector2 delta { get; set; }

        /// <summary>
        /// Screen position where the press happened.
        /// </summary>
        public Vector2 pressPosition { get; set; }

        /// <summary>
        /// Identifier of the pointer (finger id, or -1, -2, -3 for the mouse buttons).
        /// </summary>
        public int pointerId { get; set; }

        /// <summary>
        /// Mouse button of the event (Left by default).
        /// </summary>
        public InputButton button { get; set; }

        /// <summary>
        /// Number of clicks in a row.
        /// </summary>
        public int clickCount { get; set; }

        /// <summary>
        /// The object that received the press (its down or click handler), or null.
        /// </summary>
        public GameObject pointerPress { get; set; }

        /// <summary>
        /// The UI element the press landed on, or null.
        /// </summary>
        public GameObject rawPointerPress { get; set; }
        #endregion

        #region Constructors
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
        #endregion
    }

    /// <summary>
    /// Marks the interfaces that receive events from the event system.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>
    /// Receives pointer presses.
    /// </summary>
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>
    /// Receives pointer releases.
    /// </summary>
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>
    /// Receives pointer clicks.
    /// </summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>
    /// Sends events to the handlers of a GameObject.
    /// </summary>
    public static class ExecuteEvents
    {
        #region Structs and enumerations
        /// <summary>
        /// Calls the event's method on one handler.
        /// </summary>
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        #endregion

        #region Attributes, properties
        private static readonly EventFunction<IPointerClickHandler> s_oPointerClickHandler = ExecutePointerClick;
        private static readonly EventFunction<IPointerDownHandler> s_oPointerDownHandler = (oHandler, oData) => oHandler.OnPointerDown(ValidatePointer(oData));
        private static readonly EventFunction<IPointerUpHandler> s_oPointerUpHandler = (oHandler, oData) => oHandler.OnPointerUp(ValidatePointer(oData));

        /// <summary>
        /// Sends OnPointerClick.
        /// </summary>
        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return s_oPointerClickHandler; }
        }

        /// <summary>
        /// Sends OnPointerDown.
        /// </summary>
        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return s_oPointerDownHandler; }
        }

        /// <summary>
        /// Sends OnPointerUp.
        /// </summary>
        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return s_oPointerUpHandler; }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Calls the function on every component of the target that implements T and is enabled, on an active
        /// object; an exception in a handler is logged. True when there was a handler.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            List<T> aoHandlers = new List<T>();
            foreach (Component oComponent in target.m_aoComponents.ToArray())
            {
                if (oComponent.m_bDestroyed || !(oComponent is T oHandler))
                {
                    continue;
                }
                if (oComponent is Behaviour oBehaviour && !oBehaviour.isActiveAndEnabled)
                {
                    continue;
                }
                aoHandlers.Add(oHandler);
            }
            foreach (T oHandler in aoHandlers)
            {
                try
                {
                    functor(oHandler, eventData);
                }
                catch (Exception oException)
                {
                    Debug.LogException(oException);
                }
            }
            return aoHandlers.Count > 0;
        }

        /// <summary>
        /// Sends the event to the first object from the root up (the object itself, then its parents) that handles
        /// it; answers that object, or null.
        /// </summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject oHandler = GetEventHandler<T>(root);
            Execute(oHandler, eventData, callbackFunction);
            return oHandler;
        }

        /// <summary>
        /// The first object from the root up (the object itself, then its parents) with an enabled handler of T, or null.
        /// </summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform oCurrent = root != null ? root.transform : null; oCurrent != null; oCurrent = oCurrent.parent)
            {
                foreach (Component oComponent in oCurrent.gameObject.m_aoComponents)
                {
                    if (oComponent is T && !oComponent.m_bDestroyed && (!(oComponent is Behaviour oBehaviour) || oBehaviour.isActiveAndEnabled))
                    {
                        return oCurrent.gameObject;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Private functions
        private static void ExecutePointerClick(IPointerClickHandler oHandler, BaseEventData oEventData)
        {
            oHandler.OnPointerClick(ValidatePointer(oEventData));
        }

        private static PointerEventData ValidatePointer(BaseEventData oEventData)
        {
            PointerEventData oPointerData = oEventData as PointerEventData;
            if (oPointerData == null)
            {
                throw new ArgumentException("Invalid type: " + (oEventData == null ? "null" : oEventData.GetType().Name) + " passed to event expecting PointerEventData");
            }
            return oPointerData;
        }
        #endregion
    }
}
