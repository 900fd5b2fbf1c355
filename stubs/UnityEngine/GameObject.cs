// Stand-in of the Unity engine for the game's scripts: GameObject, Component, Behaviour and MonoBehaviour,
// with Unity's life cycle (Awake, OnEnable, Start, OnDisable, OnDestroy), coroutines, Invoke and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Options of SendMessage.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    /// <summary>
    /// An object of a scene: a Transform, components, an active flag, a tag and a layer.
    /// </summary>
    public sealed class GameObject : Object
    {
        #region Attributes, properties
        internal readonly List<Component> m_aoComponents = new List<Component>();

        internal Transform m_oTransform;

        internal bool m_bActiveSelf = true;

        internal Scene m_oScene;

        /// <summary>
        /// The Transform of the object.
        /// </summary>
        public Transform transform
        {
            get { return m_oTransform; }
        }

        /// <summary>
        /// Itself, as Unity answers.
        /// </summary>
        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Own active flag.
        /// </summary>
        public bool activeSelf
        {
            get { return m_bActiveSelf; }
        }

        /// <summary>
        /// Active with all its parents.
        /// </summary>
        public bool activeInHierarchy
        {
            get
            {
                if (m_bDestroyed || !m_bActiveSelf)
                {
                    return false;
                }
                Transform oParent = m_oTransform.m_oParent;
                return oParent == null || oParent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Tag of the object ("Untagged" by default).
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Layer of the object (0..31).
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Scene the object belongs to.
        /// </summary>
        public Scene scene
        {
            get { return m_oTransform.root.gameObject.m_oScene; }
        }
        #endregion

        #region Constructors
        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string sName) : this(sName, new Type[0])
        {
        }

        public GameObject(string sName, params Type[] aoComponents)
        {
            name = sName;
            Type oTransformType = typeof(Transform);
            foreach (Type oType in aoComponents)
            {
                if (typeof(Transform).IsAssignableFrom(oType))
                {
                    oTransformType = oType;
                }
            }
            m_oTransform = (Transform)Engine.CreateComponent(this, oTransformType);
            Engine.RegisterGameObject(this);
            foreach (Type oType in aoComponents)
            {
                if (!typeof(Transform).IsAssignableFrom(oType))
                {
                    AddComponent(oType);
                }
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Activates or deactivates the object; components get OnEnable/OnDisable (and Awake the first time).
        /// </summary>
        public void SetActive(bool bValue)
        {
            if (m_bActiveSelf == bValue || m_bDestroyed)
            {
                return;
            }
            Engine.SetActive(this, bValue);
        }

        /// <summary>
        /// Adds a component; on an active object it gets Awake and OnEnable at once.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type oType)
        {
            return Engine.AddComponent(this, oType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type oType)
        {
            foreach (Component oComponent in m_aoComponents)
            {
                if (oType.IsInstanceOfType(oComponent) && !oComponent.m_bDestroyed)
                {
                    return oComponent;
                }
            }
            return null;
        }

        public Component GetComponent(string sType)
        {
            foreach (Component oComponent in m_aoComponents)
            {
                if (oComponent.GetType().Name == sType && !oComponent.m_bDestroyed)
                {
                    return oComponent;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> aoResult = new List<T>();
            foreach (Component oComponent in m_aoComponents)
            {
                if (oComponent is T oFound && !oComponent.m_bDestroyed)
                {
                    aoResult.Add(oFound);
                }
            }
            return aoResult.ToArray();
        }

        public void GetComponents<T>(List<T> aoResult)
        {
            aoResult.Clear();
            aoResult.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>(bool bIncludeInactive = false)
        {
            T[] aoFound = GetComponentsInChildren<T>(bIncludeInactive);
            return aoFound.Length > 0 ? aoFound[0] : default(T);
        }

        public Component GetComponentInChildren(Type oType, bool bIncludeInactive = false)
        {
            foreach (Component oComponent in Engine.ComponentsInChildren(this, oType, bIncludeInactive))
            {
                return oComponent;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool bIncludeInactive = false)
        {
            return Engine.ComponentsInChildren(this, typeof(T), bIncludeInactive).ConvertAll(o => (T)(object)o).ToArray();
        }

        public void GetComponentsInChildren<T>(bool bIncludeInactive, List<T> aoResult)
        {
            aoResult.Clear();
            aoResult.AddRange(GetComponentsInChildren<T>(bIncludeInactive));
        }

        public T GetComponentInParent<T>()
        {
            T[] aoFound = GetComponentsInParent<T>();
            return aoFound.Length > 0 ? aoFound[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool bIncludeInactive = false)
        {
            List<T> aoResult = new List<T>();
            for (Transform oCurrent = m_oTransform; oCurrent != null; oCurrent = oCurrent.m_oParent)
            {
                if (bIncludeInactive || oCurrent.gameObject.activeInHierarchy)
                {
                    aoResult.AddRange(oCurrent.gameObject.GetComponents<T>());
                }
            }
            return aoResult.ToArray();
        }

        /// <summary>
        /// Calls the named method on every component of the object.
        /// </summary>
        public void SendMessage(string sMethodName, object oValue = null, SendMessageOptions eOptions = SendMessageOptions.RequireReceiver)
        {
            Engine.SendMessage(this, sMethodName, oValue, eOptions);
        }

        public void SendMessage(string sMethodName, SendMessageOptions eOptions)
        {
            Engine.SendMessage(this, sMethodName, null, eOptions);
        }

        /// <summary>
        /// Active object by name, or by path "a/b".
        /// </summary>
        public static GameObject Find(string sName)
        {
            return Engine.FindGameObject(sName);
        }

        public static GameObject[] FindGameObjectsWithTag(string sTag)
        {
            return Engine.AllGameObjects().FindAll(o => o.activeInHierarchy && o.tag == sTag).ToArray();
        }
        #endregion
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        #region Attributes, properties
        internal GameObject m_oGameObject;

        /// <summary>
        /// Awake has been sent (or the component needs none).
        /// </summary>
        internal bool m_bAwoken;

        /// <summary>
        /// OnEnable has been sent and OnDisable not since.
        /// </summary>
        internal bool m_bEnabledSent;

        public GameObject gameObject
        {
            get { return m_oGameObject; }
        }

        public Transform transform
        {
            get { return m_oGameObject.m_oTransform; }
        }

        public override string name
        {
            get { return m_oGameObject != null ? m_oGameObject.name : base.name; }
            set
            {
                if (m_oGameObject != null)
                {
                    m_oGameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return m_oGameObject.tag; }
            set { m_oGameObject.tag = value; }
        }
        #endregion

        #region Public functions
        public T GetComponent<T>()
        {
            return m_oGameObject.GetComponent<T>();
        }

        public Component GetComponent(Type oType)
        {
            return m_oGameObject.GetComponent(oType);
        }

        public Component GetComponent(string sType)
        {
            return m_oGameObject.GetComponent(sType);
        }

        public T[] GetComponents<T>()
        {
            return m_oGameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> aoResult)
        {
            m_oGameObject.GetComponents(aoResult);
        }

        public T GetComponentInChildren<T>(bool bIncludeInactive = false)
        {
            return m_oGameObject.GetComponentInChildren<T>(bIncludeInactive);
        }

        public Component GetComponentInChildren(Type oType, bool bIncludeInactive = false)
        {
            return m_oGameObject.GetComponentInChildren(oType, bIncludeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool bIncludeInactive = false)
        {
            return m_oGameObject.GetComponentsInChildren<T>(bIncludeInactive);
        }

        public void GetComponentsInChildren<T>(bool bIncludeInactive, List<T> aoResult)
        {
            m_oGameObject.GetComponentsInChildren(bIncludeInactive, aoResult);
        }

        public T GetComponentInParent<T>()
        {
            return m_oGameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool bIncludeInactive = false)
        {
            return m_oGameObject.GetComponentsInParent<T>(bIncludeInactive);
        }

        public void SendMessage(string sMethodName, object oValue = null, SendMessageOptions eOptions = SendMessageOptions.RequireReceiver)
        {
            m_oGameObject.SendMessage(sMethodName, oValue, eOptions);
        }

        public void SendMessage(string sMethodName, SendMessageOptions eOptions)
        {
            m_oGameObject.SendMessage(sMethodName, eOptions);
        }
        #endregion

        #region Engine hooks
        /// <summary>
        /// Called by the engine for built-in components when Awake would be sent.
        /// </summary>
        internal virtual void EngineAwake()
        {
        }

        /// <summary>
        /// Called by the engine for built-in components when they become enabled and active.
        /// </summary>
        internal virtual void EngineEnable()
        {
        }

        /// <summary>
        /// Called by the engine for built-in components when they stop being enabled and active.
        /// </summary>
        internal virtual void EngineDisable()
        {
        }

        /// <summary>
        /// Called by the engine for built-in components when they are destroyed.
        /// </summary>
        internal virtual void EngineDestroy()
        {
        }
        #endregion
    }

    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool m_bEnabled = true;

        /// <summary>
        /// Enabled flag; changing it on an active object sends OnEnable/OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled == value)
                {
                    return;
                }
                m_bEnabled = value;
                Engine.RefreshEnabled(this);
            }
        }

        /// <summary>
        /// Enabled and on an active object.
        /// </summary>
        public bool isActiveAndEnabled
        {
            get { return m_bEnabled && m_oGameObject != null && m_oGameObject.activeInHierarchy; }
        }
    }

    /// <summary>
    /// Base of the game's scripts: messages, coroutines and Invoke.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        #region Attributes, properties
        internal bool m_bStarted;

        internal readonly List<Coroutine> m_aoCoroutines = new List<Coroutine>();

        internal readonly List<Engine.PendingInvoke> m_aoInvokes = new List<Engine.PendingInvoke>();

        #endregion

        #region Coroutines
        /// <summary>
        /// Starts a coroutine; it runs at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator oRoutine)
        {
            return Engine.StartCoroutine(this, oRoutine);
        }

        /// <summary>
        /// Starts the named coroutine method of this object.
        /// </summary>
        public Coroutine StartCoroutine(string sMethodName, object oValue = null)
        {
            object oResult = Engine.CallMethod(this, sMethodName, oValue, true);
            return oResult is IEnumerator oRoutine ? Engine.StartCoroutine(this, oRoutine, sMethodName) : null;
        }

        public void StopCoroutine(Coroutine oRoutine)
        {
            Engine.StopCoroutine(this, oRoutine);
        }

        public void StopCoroutine(IEnumerator oRoutine)
        {
            Engine.StopCoroutine(this, oRoutine);
        }

        public void StopCoroutine(string sMethodName)
        {
            Engine.StopCoroutine(this, sMethodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopAllCoroutines(this);
        }
        #endregion

        #region Invoke
        /// <summary>
        /// Calls the named method after fTime seconds.
        /// </summary>
        public void Invoke(string sMethodName, float fTime)
        {
            Engine.Invoke(this, sMethodName, fTime, -1.0f);
        }
        #endregion

        /// <summary>
        /// Logs a message, as Unity's MonoBehaviour.print.
        /// </summary>
        public static void print(object oMessage)
        {
            Debug.Log(oMessage);
        }
    }
}
