// Stand-in of the Unity engine for the game's scripts: UnityEngine.EventSystems (UIBehaviour, EventSystem, the event
// data, ExecuteEvents and the click handler). Plain: no input module raycasts the UI; the event system keeps the
// selected object, and ExecuteEvents sends an event to the handlers of a GameObject as Unity does.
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
        #endregion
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

        /// <summary>
        /// Sends OnPointerClick.
        /// </summary>
        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return s_oPointerClickHandler; }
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
        #endregion

        #region Private functions
        private static void ExecutePointerClick(IPointerClickHandler oHandler, BaseEventData oEventData)
        {
            PointerEventData oPointerData = oEventData as PointerEventData;
            if (oPointerData == null)
            {
                throw new ArgumentException("Invalid type: " + (oEventData == null ? "null" : oEventData.GetType().Name) + " passed to event expecting PointerEventData");
            }
            oHandler.OnPointerClick(oPointerData);
        }
        #endregion
    }
}
