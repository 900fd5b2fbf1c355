// Stand-in of the Unity engine for the game's scripts: Transform, computed for real
// (hierarchy, local and world position, rotation, scale, TransformPoint, LookAt, Rotate, Find).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Space of a rotation or translation.
    /// </summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }

    /// <summary>
    /// Position, rotation and scale of a GameObject, and its place in the hierarchy.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        #region Attributes, properties
        internal Transform m_oParent;

        internal readonly List<Transform> m_aoChildren = new List<Transform>();

        private Vector3 m_v3LocalPosition = Vector3.zero;

        private Quaternion m_qLocalRotation = Quaternion.identity;

        private Vector3 m_v3LocalScale = Vector3.one;

        public Vector3 localPosition
        {
            get { return m_v3LocalPosition; }
            set { m_v3LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_qLocalRotation; }
            set { m_qLocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_v3LocalScale; }
            set { m_v3LocalScale = value; }
        }

        /// <summary>
        /// World position.
        /// </summary>
        public Vector3 position
        {
            get { return m_oParent == null ? m_v3LocalPosition : m_oParent.TransformPoint(m_v3LocalPosition); }
            set { m_v3LocalPosition = m_oParent == null ? value : m_oParent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// World rotation.
        /// </summary>
        public Quaternion rotation
        {
            get { return m_oParent == null ? m_qLocalRotation : m_oParent.rotation * m_qLocalRotation; }
            set { m_qLocalRotation = m_oParent == null ? value : Quaternion.Inverse(m_oParent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return m_qLocalRotation.eulerAngles; }
            set { m_qLocalRotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// World scale (without skew).
        /// </summary>
        public Vector3 lossyScale
        {
            // The world scale here is the product of the local scales, axis by axis, with rotation
            // ignored. Unity reads lossyScale from the world matrix instead, so the two differ
            // under a rotated parent with non-uniform scale. For example, take a parent scaled (2,
            // 1, 1) and a child turned 90 degrees about z with scale (1, 1, 1). Unity gives about
            // (1, 2, 1); this stub gives (2, 1, 1).
            get { return m_oParent == null ? m_v3LocalScale : Vector3.Scale(m_oParent.lossyScale, m_v3LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        /// <summary>
        /// Parent transform; setting it keeps the world position, rotation and scale.
        /// </summary>
        public Transform parent
        {
            get { return m_oParent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return m_oParent == null ? this : m_oParent.root; }
        }

        public int childCount
        {
            get { return m_aoChildren.Count; }
        }

        /// <summary>
        /// Local to world matrix.
        /// </summary>
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 mLocal = Matrix4x4.TRS(m_v3LocalPosition, m_qLocalRotation, m_v3LocalScale);
                return m_oParent == null ? mLocal : m_oParent.localToWorldMatrix * mLocal;
            }
        }

        #endregion

        #region Hierarchy
        public void SetParent(Transform oParent)
        {
            SetParent(oParent, true);
        }

        /// <summary>
        /// Changes the parent, keeping the world pose when bWorldPositionStays.
        /// </summary>
        public void SetParent(Transform oParent, bool bWorldPositionStays)
        {
            if (oParent == m_oParent)
            {
                return;
            }
            bool bWasActive = gameObject.activeInHierarchy;
            Vector3 v3Position = position;
            Quaternion qRotation = rotation;
            Vector3 v3Scale = lossyScale;
            if (m_oParent != null)
            {
                m_oParent.m_aoChildren.Remove(this);
            }
            m_oParent = oParent;
            if (oParent != null)
            {
                oParent.m_aoChildren.Add(this);
            }
            else
            {
                gameObject.m_oScene = Engine.CurrentScene;
            }
            if (bWorldPositionStays)
            {
                position = v3Position;
                rotation = qRotation;
                Vector3 v3ParentScale = oParent == null ? Vector3.one : oParent.lossyScale;
                m_v3LocalScale = new Vector3(Divide(v3Scale.x, v3ParentScale.x), Divide(v3Scale.y, v3ParentScale.y), Divide(v3Scale.z, v3ParentScale.z));
            }
            Engine.ActivityChanged(gameObject, bWasActive);
        }

        public Transform GetChild(int iIndex)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here; Unity
            // throws a UnityException for a child out of bounds.
            return m_aoChildren[iIndex];
        }

        public bool IsChildOf(Transform oParent)
        {
            for (Transform oCurrent = this; oCurrent != null; oCurrent = oCurrent.m_oParent)
            {
                if (oCurrent == oParent)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Child by name, or by path "a/b".
        /// </summary>
        public Transform Find(string sName)
        {
            Transform oCurrent = this;
            foreach (string sPart in sName.Split('/'))
            {
                Transform oFound = null;
                foreach (Transform oChild in oCurrent.m_aoChildren)
                {
                    if (oChild.name == sPart)
                    {
                        oFound = oChild;
                        break;
                    }
                }
                if (oFound == null)
                {
                    return null;
                }
                oCurrent = oFound;
            }
            return oCurrent;
        }

        public IEnumerator GetEnumerator()
        {
            // The loop runs over a copy of the children taken when it starts, so children added or
            // removed during the loop don't change it. Unity's enumerator instead reads the live
            // children by index on each step.
            return m_aoChildren.ToArray().GetEnumerator();
        }
        #endregion

        #region Space conversions
        /// <summary>
        /// Local point to world.
        /// </summary>
        public Vector3 TransformPoint(Vector3 v3Point)
        {
            Vector3 v3Result = m_v3LocalPosition + m_qLocalRotation * Vector3.Scale(m_v3LocalScale, v3Point);
            return m_oParent == null ? v3Result : m_oParent.TransformPoint(v3Result);
        }

        public Vector3 TransformPoint(float fX, float fY, float fZ)
        {
            return TransformPoint(new Vector3(fX, fY, fZ));
        }

        /// <summary>
        /// World point to local.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 v3Point)
        {
            Vector3 v3Local = m_oParent == null ? v3Point : m_oParent.InverseTransformPoint(v3Point);
            v3Local = Quaternion.Inverse(m_qLocalRotation) * (v3Local - m_v3LocalPosition);
            return new Vector3(Divide(v3Local.x, m_v3LocalScale.x), Divide(v3Local.y, m_v3LocalScale.y), Divide(v3Local.z, m_v3LocalScale.z));
        }
        #endregion

        #region Movement
        /// <summary>
        /// Rotates by Euler angles, in local space by default.
        /// </summary>
        public void Rotate(Vector3 v3EulerAngles, Space eRelativeTo = Space.Self)
        {
            Quaternion qDelta = Quaternion.Euler(v3EulerAngles);
            if (eRelativeTo == Space.Self)
            {
                m_qLocalRotation = m_qLocalRotation * qDelta;
            }
            else
            {
                rotation = qDelta * rotation;
            }
        }

        public void Rotate(float fX, float fY, float fZ, Space eRelativeTo = Space.Self)
        {
            Rotate(new Vector3(fX, fY, fZ), eRelativeTo);
        }

        public void Rotate(Vector3 v3Axis, float fAngle, Space eRelativeTo = Space.Self)
        {
            if (eRelativeTo == Space.Self)
            {
                m_qLocalRotation = m_qLocalRotation * Quaternion.AngleAxis(fAngle, v3Axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(fAngle, v3Axis) * rotation;
            }
        }

        /// <summary>
        /// Turns the forward axis towards a point.
        /// </summary>
        public void LookAt(Vector3 v3WorldPosition, Vector3 v3WorldUp)
        {
            Vector3 v3Direction = v3WorldPosition - position;
            if (v3Direction.sqrMagnitude > 0.0f)
            {
                rotation = Quaternion.LookRotation(v3Direction, v3WorldUp);
            }
        }

        public void LookAt(Vector3 v3WorldPosition)
        {
            LookAt(v3WorldPosition, Vector3.up);
        }

        public void LookAt(Transform oTarget)
        {
            LookAt(oTarget.position, Vector3.up);
        }

        public void LookAt(Transform oTarget, Vector3 v3WorldUp)
        {
            LookAt(oTarget.position, v3WorldUp);
        }
        #endregion

        private static float Divide(float fValue, float fBy)
        {
            return fBy == 0.0f ? 0.0f : fValue / fBy;
        }
    }
}
