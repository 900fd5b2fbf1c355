// Stand-in of the Unity engine for the game's scripts: the physics components. Colliders (box, sphere, capsule,
// mesh by its bounds) answer their world shape for real (bounds, ray hits); a Rigidbody is moved each physics step
// (Physics.Step) by its velocity, gravity and angular velocity; the joints only keep their values (no joint solving).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Options of Rigidbody.AddForce and AddTorque.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    /// <summary>
    /// Axes a Rigidbody may not move or turn on (Unity's bits: position X 2, Y 4, Z 8; rotation X 16, Y 32, Z 64).
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationZ = 64
    }

    /// <summary>
    /// Base of the colliders: a world shape that rays hit and that sends trigger and collision messages.
    /// </summary>
    public class Collider : Component
    {
        #region Attributes, properties
        internal bool m_bEnabled = true;

        internal bool m_bIsTrigger;

        static Collider()
        {
            Physics.Hook();
        }

        /// <summary>
        /// Enabled flag; a disabled collider is not hit and sends no messages.
        /// </summary>
        public bool enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }

        /// <summary>
        /// Whether the collider is a trigger (OnTrigger messages instead of OnCollision).
        /// </summary>
        public bool isTrigger
        {
            get { return m_bIsTrigger; }
            set { m_bIsTrigger = value; }
        }

        /// <summary>
        /// World axis-aligned box around the shape; empty when the collider is disabled or its object inactive.
        /// </summary>
        public Bounds bounds
        {
            get { return IsLive ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
        }

        /// <summary>
        /// The Rigidbody on this object or the nearest parent that has one.
        /// </summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform oCurrent = m_oGameObject.m_oTransform; oCurrent != null; oCurrent = oCurrent.m_oParent)
                {
                    Rigidbody oBody = (Rigidbody)oCurrent.gameObject.GetComponent(typeof(Rigidbody));
                    if (oBody != null)
                    {
                        return oBody;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Enabled, not destroyed and on an active object.
        /// </summary>
        internal bool IsLive
        {
            get { return m_bEnabled && !m_bDestroyed && m_oGameObject != null && m_oGameObject.activeInHierarchy; }
        }
        #endregion

        #region Shape
        /// <summary>
        /// World axis-aligned box around the shape, whatever the enabled state.
        /// </summary>
        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>
        /// First point where a ray (unit direction) enters the shape; false when it misses or starts inside.
        /// </summary>
        internal virtual bool RaycastShape(Vector3 v3Origin, Vector3 v3Direction, out float fDistance, out Vector3 v3Normal)
        {
            fDistance = 0.0f;
            v3Normal = Vector3.zero;
            return false;
        }

        internal static Vector3 Abs(Vector3 v3Value)
        {
            return new Vector3(Math.Abs(v3Value.x), Math.Abs(v3Value.y), Math.Abs(v3Value.z));
        }

        internal static float MaxAbs(Vector3 v3Value)
        {
            return Math.Max(Math.Abs(v3Value.x), Math.Max(Math.Abs(v3Value.y), Math.Abs(v3Value.z)));
        }

        /// <summary>
        /// World bounds of an oriented box.
        /// </summary>
        internal static Bounds BoxBounds(Vector3 v3Center, Quaternion qRotation, Vector3 v3HalfSize)
        {
            Vector3 v3X = Abs(qRotation * Vector3.right) * v3HalfSize.x;
            Vector3 v3Y = Abs(qRotation * Vector3.up) * v3HalfSize.y;
            Vector3 v3Z = Abs(qRotation * Vector3.forward) * v3HalfSize.z;
            return new Bounds(v3Center, (v3X + v3Y + v3Z) * 2.0f);
        }

        /// <summary>
        /// Ray against an oriented box (slab test in the box's axes).
        /// </summary>
        internal static bool RaycastBox(Vector3 v3Center, Quaternion qRotation, Vector3 v3HalfSize, Vector3 v3Origin, Vector3 v3Direction, out float fDistance, out Vector3 v3Normal)
        {
            fDistance = 0.0f;
            v3Normal = Vector3.zero;
            Vector3[] av3Axes = { qRotation * Vector3.right, qRotation * Vector3.up, qRotation * Vector3.forward };
            float[] afHalf = { v3HalfSize.x, v3HalfSize.y, v3HalfSize.z };
            Vector3 v3Offset = v3Origin - v3Center;
            float fNear = float.NegativeInfinity;
            float fFar = float.PositiveInfinity;
            int iNearAxis = -1;
            float fNearSign = 0.0f;
            bool bInside = true;
            for (int i = 0; i < 3; ++i)
            {
                float fOrigin = Vector3.Dot(v3Offset, av3Axes[i]);
                float fDir = Vector3.Dot(v3Direction, av3Axes[i]);
                if (Math.Abs(fOrigin) > afHalf[i])
                {
                    bInside = false;
                }
                if (Math.Abs(fDir) < 1e-9f)
                {
                    if (Math.Abs(fOrigin) > afHalf[i])
                    {
                        return false;
                    }
                    continue;
                }
                float fT1 = (-afHalf[i] - fOrigin) / fDir;
                float fT2 = (afHalf[i] - fOrigin) / fDir;
                if (fT1 > fT2)
                {
                    float fSwap = fT1;
                    fT1 = fT2;
                    fT2 = fSwap;
                }
                if (fT1 > fNear)
                {
                    fNear = fT1;
                    iNearAxis = i;
                    fNearSign = fDir > 0.0f ? -1.0f : 1.0f;
                }
                fFar = Math.Min(fFar, fT2);
                if (fNear > fFar || fFar < 0.0f)
                {
                    return false;
                }
            }
            if (bInside || iNearAxis < 0 || fNear < 0.0f)
            {
                return false;
            }
            fDistance = fNear;
            v3Normal = av3Axes[iNearAxis] * fNearSign;
            return true;
        }

        /// <summary>
        /// Entry distance of a ray into a sphere, or -1.
        /// </summary>
        internal static float RaycastSphere(Vector3 v3Center, float fRadius, Vector3 v3Origin, Vector3 v3Direction)
        {
            Vector3 v3Offset = v3Origin - v3Center;
            float fB = Vector3.Dot(v3Offset, v3Direction);
            float fC = Vector3.Dot(v3Offset, v3Offset) - fRadius * fRadius;
            float fH = fB * fB - fC;
            if (fC <= 0.0f || fH < 0.0f)
            {
                return -1.0f;
            }
            return -fB - (float)Math.Sqrt(fH);
        }

        /// <summary>
        /// Point of the segment nearest to a point.
        /// </summary>
        internal static Vector3 ClosestOnSegment(Vector3 v3A, Vector3 v3B, Vector3 v3Point)
        {
            Vector3 v3Segment = v3B - v3A;
            float fLength = Vector3.Dot(v3Segment, v3Segment);
            if (fLength <= 0.0f)
            {
                return v3A;
            }
            float fT = Mathf.Clamp01(Vector3.Dot(v3Point - v3A, v3Segment) / fLength);
            return v3A + v3Segment * fT;
        }
        #endregion
    }

    /// <summary>
    /// A box collider: size and center in the object's space.
    /// </summary>
    public class BoxCollider : Collider
    {
        internal Vector3 m_v3Size = Vector3.one;

        internal Vector3 m_v3Center = Vector3.zero;

        /// <summary>
        /// Size of the box in the object's space.
        /// </summary>
        public Vector3 size
        {
            get { return m_v3Size; }
            set { m_v3Size = value; }
        }

        /// <summary>
        /// Center of the box in the object's space.
        /// </summary>
        public Vector3 center
        {
            get { return m_v3Center; }
            set { m_v3Center = value; }
        }

        internal override Bounds WorldBounds()
        {
            return BoxBounds(transform.TransformPoint(m_v3Center), transform.rotation, Abs(Vector3.Scale(m_v3Size, transform.lossyScale)) * 0.5f);
        }

        internal override bool RaycastShape(Vector3 v3Origin, Vector3 v3Direction, out float fDistance, out Vector3 v3Normal)
        {
            return RaycastBox(transform.TransformPoint(m_v3Center), transform.rotation, Abs(Vector3.Scale(m_v3Size, transform.lossyScale)) * 0.5f, v3Origin, v3Direction, out fDistance, out v3Normal);
        }
    }

    /// <summary>
    /// A sphere collider: radius and center in the object's space (the radius scales with the largest axis).
    /// </summary>
    public class SphereCollider : Collider
    {
        internal float m_fRadius = 0.5f;

        internal Vector3 m_v3Center = Vector3.zero;

        /// <summary>
        /// Radius in the object's space.
        /// </summary>
        public float radius
        {
            get { return m_fRadius; }
            set { m_fRadius = value; }
        }

        /// <summary>
        /// Center in the object's space.
        /// </summary>
        public Vector3 center
        {
            get { return m_v3Center; }
            set { m_v3Center = value; }
        }

        private float WorldRadius
        {
            get { return Math.Abs(m_fRadius) * MaxAbs(transform.lossyScale); }
        }

        internal override Bounds WorldBounds()
        {
            return new Bounds(transform.TransformPoint(m_v3Center), Vector3.one * (2.0f * WorldRadius));
        }

        internal override bool RaycastShape(Vector3 v3Origin, Vector3 v3Direction, out float fDistance, out Vector3 v3Normal)
        {
            Vector3 v3Center = transform.TransformPoint(m_v3Center);
            fDistance = RaycastSphere(v3Center, WorldRadius, v3Origin, v3Direction);
            v3Normal = Vector3.zero;
            if (fDistance < 0.0f)
            {
                return false;
            }
            v3Normal = (v3Origin + v3Direction * fDistance - v3Center).normalized;
            return true;
        }
    }

    /// <summary>
    /// A capsule collider: radius, height, axis (0 X, 1 Y, 2 Z) and center in the object's space.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        internal float m_fRadius = 0.5f;

        internal float m_fHeight = 2.0f;

        internal int m_iDirection = 1;

        internal Vector3 m_v3Center = Vector3.zero;

        /// <summary>
        /// Radius in the object's space.
        /// </summary>
        public float radius
        {
            get { return m_fRadius; }
            set { m_fRadius = value; }
        }

        /// <summary>
        /// Full height along the axis, end caps included, in the object's space.
        /// </summary>
        public float height
        {
            get { return m_fHeight; }
            set { m_fHeight = value; }
        }

        /// <summary>
        /// Axis of the capsule: 0 X, 1 Y, 2 Z.
        /// </summary>
        public int direction
        {
            get { return m_iDirection; }
            set { m_iDirection = value; }
        }

        /// <summary>
        /// Center in the object's space.
        /// </summary>
        public Vector3 center
        {
            get { return m_v3Center; }
            set { m_v3Center = value; }
        }

        /// <summary>
        /// World segment between the centers of the two end spheres, and the world radius.
        /// </summary>
        private void WorldShape(out Vector3 v3A, out Vector3 v3B, out float fRadius)
        {
            Vector3 v3Scale = Abs(transform.lossyScale);
            Vector3 v3Axis;
            float fAxisScale;
            if (m_iDirection == 0)
            {
                v3Axis = Vector3.right;
                fAxisScale = v3Scale.x;
                fRadius = Math.Max(v3Scale.y, v3Scale.z);
            }
            else if (m_iDirection == 2)
            {
                v3Axis = Vector3.forward;
                fAxisScale = v3Scale.z;
                fRadius = Math.Max(v3Scale.x, v3Scale.y);
            }
            else
            {
                v3Axis = Vector3.up;
                fAxisScale = v3Scale.y;
                fRadius = Math.Max(v3Scale.x, v3Scale.z);
            }
            fRadius *= Math.Abs(m_fRadius);
            float fHalf = Math.Max(Math.Abs(m_fHeight) * fAxisScale * 0.5f - fRadius, 0.0f);
            Vector3 v3Center = transform.TransformPoint(m_v3Center);
            Vector3 v3WorldAxis = transform.rotation * v3Axis;
            v3A = v3Center - v3WorldAxis * fHalf;
            v3B = v3Center + v3WorldAxis * fHalf;
        }

        internal override Bounds WorldBounds()
        {
            WorldShape(out Vector3 v3A, out Vector3 v3B, out float fRadius);
            Bounds oBounds = new Bounds(v3A, Vector3.one * (2.0f * fRadius));
            oBounds.Encapsulate(new Bounds(v3B, Vector3.one * (2.0f * fRadius)));
            return oBounds;
        }

        internal override bool RaycastShape(Vector3 v3Origin, Vector3 v3Direction, out float fDistance, out Vector3 v3Normal)
        {
            WorldShape(out Vector3 v3A, out Vector3 v3B, out float fRadius);
            fDistance = 0.0f;
            v3Normal = Vector3.zero;
            if ((v3Origin - ClosestOnSegment(v3A, v3B, v3Origin)).sqrMagnitude <= fRadius * fRadius)
            {
                return false;
            }
            // The capsule is the union of its side cylinder and its two end spheres: the first entry is the nearest one.
            float fBest = float.PositiveInfinity;
            Vector3 v3Segment = v3B - v3A;
            Vector3 v3Offset = v3Origin - v3A;
            float fSegSeg = Vector3.Dot(v3Segment, v3Segment);
            float fSegDir = Vector3.Dot(v3Segment, v3Direction);
            float fSegOff = Vector3.Dot(v3Segment, v3Offset);
            float fQa = fSegSeg - fSegDir * fSegDir;
            if (fSegSeg > 0.0f && fQa > 1e-9f)
            {
                float fQb = fSegSeg * Vector3.Dot(v3Direction, v3Offset) - fSegOff * fSegDir;
                float fQc = fSegSeg * Vector3.Dot(v3Offset, v3Offset) - fSegOff * fSegOff - fRadius * fRadius * fSegSeg;
                float fH = fQb * fQb - fQa * fQc;
                if (fH >= 0.0f)
                {
                    float fT = (-fQb - (float)Math.Sqrt(fH)) / fQa;
                    float fAlong = fSegOff + fT * fSegDir;
                    if (fT >= 0.0f && fAlong >= 0.0f && fAlong <= fSegSeg)
                    {
                        fBest = fT;
                    }
                }
            }
            foreach (Vector3 v3End in new Vector3[] { v3A, v3B })
            {
                float fT = RaycastSphere(v3End, fRadius, v3Origin, v3Direction);
                if (fT >= 0.0f && fT < fBest)
                {
                    fBest = fT;
                }
            }
            if (float.IsPositiveInfinity(fBest))
            {
                return false;
            }
            fDistance = fBest;
            Vector3 v3Point = v3Origin + v3Direction * fBest;
            v3Normal = (v3Point - ClosestOnSegment(v3A, v3B, v3Point)).normalized;
            return true;
        }
    }

    /// <summary>
    /// A mesh collider, taken as the box of its mesh's bounds (set by the host; a unit cube by default).
    /// </summary>
    public class MeshCollider : Collider
    {
        internal Bounds m_oMeshBounds = new Bounds(Vector3.zero, Vector3.one);

        internal override Bounds WorldBounds()
        {
            return BoxBounds(transform.TransformPoint(m_oMeshBounds.center), transform.rotation, Abs(Vector3.Scale(m_oMeshBounds.size, transform.lossyScale)) * 0.5f);
        }

        internal override bool RaycastShape(Vector3 v3Origin, Vector3 v3Direction, out float fDistance, out Vector3 v3Normal)
        {
            return RaycastBox(transform.TransformPoint(m_oMeshBounds.center), transform.rotation, Abs(Vector3.Scale(m_oMeshBounds.size, transform.lossyScale)) * 0.5f, v3Origin, v3Direction, out fDistance, out v3Normal);
        }
    }

    /// <summary>
    /// A rigid body: each physics step moves a non-kinematic one (Physics.Step). Forces change the velocity by what one step would give.
    /// </summary>
    public class Rigidbody : Component
    {
        #region Attributes, properties
        /// <summary>
        /// Unity's default sleep threshold (mass-normalized kinetic energy).
        /// </summary>
        private const float mk_fSleepThreshold = 0.005f;

        internal Vector3 m_v3Velocity = Vector3.zero;

        internal Vector3 m_v3AngularVelocity = Vector3.zero;

        internal bool m_bIsKinematic;

        internal bool m_bUseGravity = true;

        internal float m_fMass = 1.0f;

        internal float m_fDrag;

        internal float m_fAngularDrag = 0.05f;

        internal RigidbodyConstraints m_eConstraints = RigidbodyConstraints.None;

        internal bool m_bSleeping;

        internal bool m_bWoken;

        /// <summary>
        /// Velocity of the last step before a contact stopped it (what the collision messages report).
        /// </summary>
        internal Vector3 m_v3ContactVelocity = Vector3.zero;

        static Rigidbody()
        {
            Physics.Hook();
        }

        /// <summary>
        /// Kinematic bodies ignore forces and make no collision messages between themselves.
        /// </summary>
        public bool isKinematic
        {
            get { return m_bIsKinematic; }
            set { m_bIsKinematic = value; }
        }

        /// <summary>
        /// Kept velocity; setting it wakes the body.
        /// </summary>
        public Vector3 velocity
        {
            get { return m_v3Velocity; }
            set
            {
                m_v3Velocity = value;
                WakeUp();
            }
        }

        /// <summary>
        /// Kept angular velocity (radians per second); setting it wakes the body.
        /// </summary>
        public Vector3 angularVelocity
        {
            get { return m_v3AngularVelocity; }
            set
            {
                m_v3AngularVelocity = value;
                WakeUp();
            }
        }

        /// <summary>
        /// Whether each step adds Physics.gravity to the velocity.
        /// </summary>
        public bool useGravity
        {
            get { return m_bUseGravity; }
            set { m_bUseGravity = value; }
        }

        /// <summary>
        /// Mass (1 by default); divides the forces.
        /// </summary>
        public float mass
        {
            get { return m_fMass; }
            set { m_fMass = value; }
        }

        /// <summary>
        /// Linear drag: each step takes drag * dt of the velocity away.
        /// </summary>
        public float drag
        {
            get { return m_fDrag; }
            set { m_fDrag = value; }
        }

        /// <summary>
        /// Angular drag (Unity's default 0.05): each step takes angularDrag * dt of the angular velocity away.
        /// </summary>
        public float angularDrag
        {
            get { return m_fAngularDrag; }
            set { m_fAngularDrag = value; }
        }

        /// <summary>
        /// Axes the steps do not move or turn the body on.
        /// </summary>
        public RigidbodyConstraints constraints
        {
            get { return m_eConstraints; }
            set { m_eConstraints = value; }
        }

        /// <summary>
        /// World position of the body (its Transform's).
        /// </summary>
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>
        /// World rotation of the body (its Transform's).
        /// </summary>
        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }
        #endregion

        #region Sleeping
        /// <summary>
        /// Asleep once a physics step found it at rest (kinetic energy under Unity's threshold) without being woken.
        /// </summary>
        public bool IsSleeping()
        {
            return m_bSleeping;
        }

        /// <summary>
        /// Wakes the body: it stays awake at least through the next physics step.
        /// </summary>
        public void WakeUp()
        {
            m_bSleeping = false;
            m_bWoken = true;
        }

        /// <summary>
        /// Once per physics step: falls asleep when at rest and not woken since the last step.
        /// </summary>
        internal void StepSleep()
        {
            float fEnergy = 0.5f * (m_v3Velocity.sqrMagnitude + m_v3AngularVelocity.sqrMagnitude);
            m_bSleeping = !m_bWoken && fEnergy < mk_fSleepThreshold;
            m_bWoken = false;
        }
        #endregion

        #region Forces
        /// <summary>
        /// Changes the velocity as one step of the force would (an impulse at once); ignored when kinematic.
        /// </summary>
        public void AddForce(Vector3 v3Force, ForceMode eMode = ForceMode.Force)
        {
            if (!m_bIsKinematic)
            {
                velocity = m_v3Velocity + VelocityChange(v3Force, eMode);
            }
        }

        /// <summary>
        /// AddForce with the force in the body's space.
        /// </summary>
        public void AddRelativeForce(Vector3 v3Force, ForceMode eMode = ForceMode.Force)
        {
            AddForce(transform.rotation * v3Force, eMode);
        }

        /// <summary>
        /// Changes the angular velocity as one step of the torque would (inertia taken as the mass); ignored when kinematic.
        /// </summary>
        public void AddTorque(Vector3 v3Torque, ForceMode eMode = ForceMode.Force)
        {
            if (!m_bIsKinematic)
            {
                angularVelocity = m_v3AngularVelocity + VelocityChange(v3Torque, eMode);
            }
        }

        /// <summary>
        /// AddTorque with the torque in the body's space.
        /// </summary>
        public void AddRelativeTorque(Vector3 v3Torque, ForceMode eMode = ForceMode.Force)
        {
            AddTorque(transform.rotation * v3Torque, eMode);
        }

        /// <summary>
        /// AddRelativeTorque by components.
        /// </summary>
        public void AddRelativeTorque(float fX, float fY, float fZ, ForceMode eMode = ForceMode.Force)
        {
            AddRelativeTorque(new Vector3(fX, fY, fZ), eMode);
        }

        private Vector3 VelocityChange(Vector3 v3Amount, ForceMode eMode)
        {
            float fMass = m_fMass > 0.0f ? m_fMass : 1.0f;
            switch (eMode)
            {
                case ForceMode.Impulse:
                    return v3Amount / fMass;
                case ForceMode.VelocityChange:
                    return v3Amount;
                case ForceMode.Acceleration:
                    return v3Amount * Time.fixedDeltaTime;
                default:
                    return v3Amount * (Time.fixedDeltaTime / fMass);
            }
        }
        #endregion
    }

    /// <summary>
    /// Base of the joints: kept values; the physics step holds the body in place and breaks the joint on a hard hit.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        internal Rigidbody m_oConnectedBody;

        internal Vector3 m_v3Anchor = Vector3.zero;

        internal Vector3 m_v3ConnectedAnchor = Vector3.zero;

        internal float m_fBreakForce = float.PositiveInfinity;

        /// <summary>
        /// Body the joint is attached to (kept).
        /// </summary>
        public Rigidbody connectedBody
        {
            get { return m_oConnectedBody; }
            set { m_oConnectedBody = value; }
        }

        /// <summary>
        /// Anchor in the object's space (kept).
        /// </summary>
        public Vector3 anchor
        {
            get { return m_v3Anchor; }
            set { m_v3Anchor = value; }
        }

        /// <summary>
        /// Anchor on the connected body (kept).
        /// </summary>
        public Vector3 connectedAnchor
        {
            get { return m_v3ConnectedAnchor; }
            set { m_v3ConnectedAnchor = value; }
        }

        /// <summary>
        /// Force that breaks the joint (infinite by default).
        /// </summary>
        public float breakForce
        {
            get { return m_fBreakForce; }
            set { m_fBreakForce = value; }
        }
    }

    /// <summary>
    /// A hinge joint (kept values only).
    /// </summary>
    public class HingeJoint : Joint
    {
    }

    /// <summary>
    /// A fixed joint (kept values only).
    /// </summary>
    public class FixedJoint : Joint
    {
    }
}
