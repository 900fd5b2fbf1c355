// The host's scene data helpers: make objects and fill the references a scene file would hold.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Makes scene objects the way a scene file describes them.
    /// </summary>
    public static class SceneKit
    {
        private static readonly Dictionary<Type, Component> s_dShared = new Dictionary<Type, Component>();

        /// <summary>
        /// A new object with components, under a parent or at the root.
        /// </summary>
        public static GameObject Obj(string sName, Transform oParent, params Type[] aoComponents)
        {
            GameObject oObject = new GameObject(sName, aoComponents);
            if (oParent != null)
            {
                oObject.transform.SetParent(oParent, false);
            }
            return oObject;
        }

        /// <summary>
        /// Forgets the shared instances (a new scene starts).
        /// </summary>
        public static void NewScene()
        {
            s_dShared.Clear();
        }

        /// <summary>
        /// Makes the component the one that fields of its type (and base types) receive when wired.
        /// </summary>
        public static T Share<T>(T oComponent) where T : Component
        {
            for (Type oType = oComponent.GetType(); oType != null && oType != typeof(MonoBehaviour) && oType != typeof(Component); oType = oType.BaseType)
            {
                s_dShared[oType] = oComponent;
            }
            return oComponent;
        }

        /// <summary>
        /// Sets serialized fields by name: pairs of field and value.
        /// </summary>
        public static T Set<T>(T oTarget, params object[] aoFieldsAndValues)
        {
            for (int i = 0; i < aoFieldsAndValues.Length; i += 2)
            {
                Host.Set(oTarget, (string)aoFieldsAndValues[i], aoFieldsAndValues[i + 1]);
            }
            return oTarget;
        }

        /// <summary>
        /// Transitions from a state: pairs of trigger and target state.
        /// </summary>
        public static void On(AnimatorGraph oGraph, string sFrom, params string[] asTriggersAndTargets)
        {
            for (int i = 0; i < asTriggersAndTargets.Length; i += 2)
            {
                oGraph.AddTransition(sFrom, asTriggersAndTargets[i + 1], AnimatorGraph.Trigger(asTriggersAndTargets[i]));
            }
        }

        /// <summary>
        /// Fills the serialized object references that hold nothing: a shared instance of the type, else a new child
        /// object (with the component, itself wired down to iDepth levels).
        /// </summary>
        public static T Wire<T>(T oComponent, int iDepth = 1) where T : Component
        {
            for (Type oType = oComponent.GetType(); oType != null && oType.Assembly != typeof(GameObject).Assembly; oType = oType.BaseType)
            {
                foreach (FieldInfo oField in oType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!oField.IsPublic && !oField.IsDefined(typeof(SerializeField), true)) || !typeof(UnityEngine.Object).IsAssignableFrom(oField.FieldType)
                        || (oField.GetValue(oComponent) as UnityEngine.Object) != null)
                    {
                        continue;
                    }
                    object oValue = Make(oField.FieldType, oField.Name, oComponent.transform, iDepth);
                    if (oValue != null)
                    {
                        oField.SetValue(oComponent, oValue);
                    }
                }
            }
            return oComponent;
        }

        private static object Make(Type oType, string sField, Transform oParent, int iDepth)
        {
            string sName = sField.StartsWith("m_") ? sField.Substring(2).TrimStart('o', 'a', 'k') : sField;
            if (oType == typeof(GameObject))
            {
                return Obj(sName, oParent);
            }
            if (oType == typeof(Transform))
            {
                return Obj(sName, oParent).transform;
            }
            if (typeof(Component).IsAssignableFrom(oType))
            {
                if (s_dShared.TryGetValue(oType, out Component oShared))
                {
                    return oShared;
                }
                Type oConcrete = oType.IsAbstract ? (oType == typeof(UnityEngine.UI.Graphic) ? typeof(UnityEngine.UI.Image) : null) : oType;
                if (oConcrete == null)
                {
                    return null;
                }
                Component oComponent = Obj(sName, oParent).AddComponent(oConcrete);
                if (oComponent is UnityEngine.UI.Graphic oGraphic)
                {
                    // A picture or text the scene would place; here it has no place, so the pointer passes it.
                    oGraphic.raycastTarget = false;
                }
                if (iDepth > 0)
                {
                    Wire(oComponent, iDepth - 1);
                }
                return oComponent;
            }
            if (oType == typeof(Material))
            {
                return new Material(Shader.Find("Standard"));
            }
            if (oType == typeof(AnimationClip))
            {
                return Host.Clip(sName, 1.0f, WrapMode.Once);
            }
            return null;
        }
    }
}
