// Stand-in of the Unity engine for the game's scripts: Camera, with its projections computed for real
// (perspective and orthographic, screen size from Screen, screen origin at the bottom left, z of a projected
// point = its distance along the camera's forward), and Canvas. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Depth textures a camera makes (kept).
    /// </summary>
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    /// <summary>
    /// A camera: the projection between the world, the viewport (0..1) and the screen (pixels).
    /// </summary>
    public sealed class Camera : Behaviour
    {
        #region Attributes, properties
        private static readonly List<Camera> s_aoCameras = new List<Camera>();

        private float m_fAspect = -1.0f;
        private Rect m_oRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

        /// <summary>
        /// The first enabled camera tagged "MainCamera" on an active object.
        /// </summary>
        public static Camera main
        {
            get
            {
                s_aoCameras.RemoveAll(o => o.m_bDestroyed);
                foreach (Camera oCamera in s_aoCameras)
                {
                    if (oCamera.m_bEnabled && oCamera.m_oGameObject.activeInHierarchy && oCamera.m_oGameObject.tag == "MainCamera")
                    {
                        return oCamera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Vertical field of view in degrees (perspective).
        /// </summary>
        public float fieldOfView { get; set; } = 60.0f;

        /// <summary>
        /// Orthographic instead of perspective.
        /// </summary>
        public bool orthographic { get; set; }

        /// <summary>
        /// Half the vertical size of the view in world units (orthographic).
        /// </summary>
        public float orthographicSize { get; set; } = 5.0f;

        /// <summary>
        /// Distance of the near plane (rays start there).
        /// </summary>
        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>
        /// Width over height: from the pixel rectangle unless set.
        /// </summary>
        public float aspect
        {
            get
            {
                if (m_fAspect > 0.0f)
                {
                    return m_fAspect;
                }
                Rect oPixels = pixelRect;
                return oPixels.height > 0.0f ? oPixels.width / oPixels.height : 1.0f;
            }
            set { m_fAspect = value; }
        }

        /// <summary>
        /// Part of the screen (or target texture) the camera draws to, 0..1.
        /// </summary>
        public Rect rect
        {
            get { return m_oRect; }
            set { m_oRect = value; }
        }

        /// <summary>
        /// Part of the screen (or target texture) the camera draws to, in pixels.
        /// </summary>
        public Rect pixelRect
        {
            get
            {
                float fWidth = TargetWidth;
                float fHeight = TargetHeight;
                float fXMin = Mathf.Clamp01(m_oRect.x);
                float fYMin = Mathf.Clamp01(m_oRect.y);
                float fXMax = Mathf.Clamp01(m_oRect.x + m_oRect.width);
                float fYMax = Mathf.Clamp01(m_oRect.y + m_oRect.height);
                return new Rect(fXMin * fWidth, fYMin * fHeight, Math.Max(0.0f, fXMax - fXMin) * fWidth, Math.Max(0.0f, fYMax - fYMin) * fHeight);
            }
            set
            {
                float fWidth = TargetWidth;
                float fHeight = TargetHeight;
                m_oRect = new Rect(value.x / fWidth, value.y / fHeight, value.width / fWidth, value.height / fHeight);
            }
        }

        /// <summary>
        /// Texture drawn into instead of the screen (its size replaces the screen's).
        /// </summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Depth textures to make (kept).
        /// </summary>
        public DepthTextureMode depthTextureMode { get; set; }

        private float TargetWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private float TargetHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }
        #endregion

        #region Constructors
        static Camera()
        {
            Engine.Resetting += () => s_aoCameras.Clear();
        }

        internal Camera()
        {
            s_aoCameras.Add(this);
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Renders the camera: nothing is drawn.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>
        /// World point to viewport (0..1 from the bottom left); z = distance along the camera's forward.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v3Local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float fDepth = orthographic ? 1.0f : v3Local.z;
            if (Math.Abs(fDepth) < 1e-7f)
            {
                return Vector3.zero;
            }
            Vector2 v2Half = HalfSize(fDepth);
            return new Vector3(0.5f + 0.5f * v3Local.x / v2Half.x, 0.5f + 0.5f * v3Local.y / v2Half.y, v3Local.z);
        }

        /// <summary>
        /// Viewport point (z = distance along the camera's forward) to world.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 v2Half = HalfSize(orthographic ? 1.0f : position.z);
            Vector3 v3Local = new Vector3((position.x * 2.0f - 1.0f) * v2Half.x, (position.y * 2.0f - 1.0f) * v2Half.y, position.z);
            return transform.position + transform.rotation * v3Local;
        }

        /// <summary>
        /// World point to screen pixels (origin at the bottom left); z = distance along the camera's forward.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        /// <summary>
        /// Screen point (z = distance along the camera's forward) to world.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        /// <summary>
        /// Screen pixels to viewport (0..1); z kept.
        /// </summary>
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect oPixels = pixelRect;
            return new Vector3((position.x - oPixels.x) / oPixels.width, (position.y - oPixels.y) / oPixels.height, position.z);
        }

        /// <summary>
        /// Viewport (0..1) to screen pixels; z kept.
        /// </summary>
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect oPixels = pixelRect;
            return new Vector3(oPixels.x + position.x * oPixels.width, oPixels.y + position.y * oPixels.height, position.z);
        }

        /// <summary>
        /// Ray from the near plane through a screen point (z ignored).
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        /// <summary>
        /// Ray from the near plane through a viewport point (z ignored).
        /// </summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 v3Origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 v3Direction = orthographic ? transform.rotation * Vector3.forward : v3Origin - transform.position;
            return new Ray(v3Origin, v3Direction);
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Half width and half height of the view at a distance (orthographic: at any distance).
        /// </summary>
        private Vector2 HalfSize(float fDepth)
        {
            float fHalfHeight = orthographic ? orthographicSize : fDepth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(fHalfHeight * aspect, fHalfHeight);
        }
        #endregion
    }

    /// <summary>
    /// Root of a UI: drawn over the whole screen.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Camera of a screen-space-camera or world-space canvas (kept).
        /// </summary>
        public Camera worldCamera { get; set; }

        /// <summary>
        /// The screen rectangle in pixels.
        /// </summary>
        public Rect pixelRect
        {
            get { return new Rect(0.0f, 0.0f, Screen.width, Screen.height); }
        }

        /// <summary>
        /// Brings all canvases up to date: nothing to do.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }
}
