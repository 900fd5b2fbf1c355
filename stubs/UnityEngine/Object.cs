// Stand-in of the Unity engine for the game's scripts: UnityEngine.Object and the serialization attributes.
// Objects keep Unity's "a destroyed object equals null" comparison.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object: a name, an id, and Unity's destroyed-equals-null comparison.
    /// </summary>
    public class Object
    {
        #region Attributes, properties
        private static int s_iNextID = 1;

        private readonly int m_iInstanceID = s_iNextID++;

        private string m_sName = string.Empty;

        /// <summary>
        /// True once the object has been destroyed.
        /// </summary>
        internal bool m_bDestroyed;

        /// <summary>
        /// Name of the object (a component answers its GameObject's name).
        /// </summary>
        public virtual string name
        {
            get { return m_sName; }
            set { m_sName = value ?? string.Empty; }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Name and type, as Unity prints it.
        /// </summary>
        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return this == (other as Object);
        }

        public override int GetHashCode()
        {
            return m_iInstanceID;
        }

        /// <summary>
        /// Destroys the object at the end of the frame, or after fDelay seconds.
        /// </summary>
        public static void Destroy(Object oObject, float fDelay = 0.0f)
        {
            if (oObject == null)
            {
                return;
            }
            Engine.ScheduleDestroy(oObject, fDelay);
        }

        /// <summary>
        /// Destroys the object at once.
        /// </summary>
        public static void DestroyImmediate(Object oObject, bool bAllowDestroyingAssets = false)
        {
            if (oObject == null)
            {
                return;
            }
            Engine.DestroyNow(oObject);
        }

        /// <summary>
        /// Keeps the root of the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object oTarget)
        {
            Engine.DontDestroyOnLoad(oTarget);
        }

        /// <summary>
        /// Copy of an object (of a GameObject's whole hierarchy, or of a component's GameObject).
        /// </summary>
        public static Object Instantiate(Object oOriginal)
        {
            return Engine.Instantiate(oOriginal, null, null, null, false);
        }

        public static Object Instantiate(Object oOriginal, Transform oParent)
        {
            return Engine.Instantiate(oOriginal, null, null, oParent, false);
        }

        public static Object Instantiate(Object oOriginal, Transform oParent, bool bInWorldSpace)
        {
            return Engine.Instantiate(oOriginal, null, null, oParent, bInWorldSpace);
        }

        public static Object Instantiate(Object oOriginal, Vector3 v3Position, Quaternion qRotation)
        {
            return Engine.Instantiate(oOriginal, v3Position, qRotation, null, true);
        }

        public static Object Instantiate(Object oOriginal, Vector3 v3Position, Quaternion qRotation, Transform oParent)
        {
            return Engine.Instantiate(oOriginal, v3Position, qRotation, oParent, true);
        }

        public static T Instantiate<T>(T oOriginal) where T : Object
        {
            return (T)Engine.Instantiate(oOriginal, null, null, null, false);
        }

        public static T Instantiate<T>(T oOriginal, Transform oParent) where T : Object
        {
            return (T)Engine.Instantiate(oOriginal, null, null, oParent, false);
        }

        public static T Instantiate<T>(T oOriginal, Vector3 v3Position, Quaternion qRotation) where T : Object
        {
            return (T)Engine.Instantiate(oOriginal, v3Position, qRotation, null, true);
        }

        public static T Instantiate<T>(T oOriginal, Vector3 v3Position, Quaternion qRotation, Transform oParent) where T : Object
        {
            return (T)Engine.Instantiate(oOriginal, v3Position, qRotation, oParent, true);
        }

        /// <summary>
        /// First active object of the type.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type oType)
        {
            foreach (Object oObject in Engine.FindObjects(oType))
            {
                return oObject;
            }
            return null;
        }

        /// <summary>
        /// Every active object of the type.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindObjects(typeof(T)).ConvertAll(o => (T)o).ToArray();
        }

        public static Object[] FindObjectsOfType(Type oType)
        {
            return Engine.FindObjects(oType).ToArray();
        }
        #endregion

        #region Operators
        /// <summary>
        /// Unity's comparison: a destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object oA, Object oB)
        {
            bool bANull = ReferenceEquals(oA, null) || oA.m_bDestroyed;
            bool bBNull = ReferenceEquals(oB, null) || oB.m_bDestroyed;
            if (bANull || bBNull)
            {
                return bANull && bBNull;
            }
            return ReferenceEquals(oA, oB);
        }

        public static bool operator !=(Object oA, Object oB)
        {
            return !(oA == oB);
        }

        public static implicit operator bool(Object oObject)
        {
            return oObject != null;
        }
        #endregion
    }

    /// <summary>
    /// Marks a private field as serialized: the host can set it and Instantiate copies it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Inspector attributes: no effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string sHeader)
        {
            header = sHeader;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string sTooltip)
        {
            tooltip = sTooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float fMin, float fMax)
        {
            min = fMin;
            max = fMax;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type oType)
        {
            m_Type0 = oType;
        }

        public RequireComponent(Type oType, Type oType1)
        {
            m_Type0 = oType;
            m_Type1 = oType1;
        }

        public RequireComponent(Type oType, Type oType1, Type oType2)
        {
            m_Type0 = oType;
            m_Type1 = oType1;
            m_Type2 = oType2;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

}
