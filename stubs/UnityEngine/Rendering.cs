// Stand-in of the Unity engine for the game's scripts: rendering, kept plain. Renderer (materials, and visibility:
// a renderer counts as visible while it is enabled and active, with OnBecameVisible/OnBecameInvisible following
// that), Material, Shader, textures, Mesh, MeshFilter, Light, lightmaps, RenderSettings, QualitySettings,
// Graphics, Sprite, TextAsset, Handheld movies (logged), GUI and Caching. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    #region Enumerations
    /// <summary>
    /// Fog modes of RenderSettings.
    /// </summary>
    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    /// <summary>
    /// Unity's old quality levels (obsolete in Unity too).
    /// </summary>
    [Obsolete("See QualitySettings.names, QualitySettings.SetQualityLevel, and QualitySettings.GetQualityLevel")]
    public enum QualityLevel
    {
        Fastest = 0,
        Fast = 1,
        Simple = 2,
        Good = 3,
        Beautiful = 4,
        Fantastic = 5
    }

    /// <summary>
    /// How a full screen movie reacts to the player.
    /// </summary>
    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }
    #endregion

    /// <summary>
    /// Draws a mesh with materials (nothing is drawn). Visible while enabled and active; OnBecameVisible and
    /// OnBecameInvisible are sent to the scripts of its GameObject when that changes, once per frame.
    /// </summary>
    public class Renderer : Component
    {
        #region Attributes, properties
        private static readonly List<Renderer> s_aoRenderers = new List<Renderer>();
        private static readonly Dictionary<Renderer, bool> s_abVisible = new Dictionary<Renderer, bool>();

        internal bool m_bEnabled = true;
        internal Material[] m_aoSharedMaterials = new Material[0];

        /// <summary>
        /// Whether the renderer draws; visibility follows it.
        /// </summary>
        public bool enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }

        /// <summary>
        /// Visible at the last render step (enabled and active then).
        /// </summary>
        public bool isVisible
        {
            get { return s_abVisible.TryGetValue(this, out bool bVisible) && bVisible; }
        }

        /// <summary>
        /// This renderer's own copy of its first material (made from the shared one the first time, as Unity does).
        /// </summary>
        public Material material
        {
            get { return m_aoSharedMaterials.Length > 0 && m_aoSharedMaterials[0] != null ? OwnMaterial(0) : null; }
            set { sharedMaterial = value; }
        }

        /// <summary>
        /// This renderer's own copies of all its materials (a new array).
        /// </summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_aoSharedMaterials.Length; ++i)
                {
                    if (m_aoSharedMaterials[i] != null)
                    {
                        OwnMaterial(i);
                    }
                }
                return (Material[])m_aoSharedMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        /// <summary>
        /// The first material, shared with whatever else uses it.
        /// </summary>
        public Material sharedMaterial
        {
            get { return m_aoSharedMaterials.Length > 0 ? m_aoSharedMaterials[0] : null; }
            set
            {
                if (m_aoSharedMaterials.Length == 0)
                {
                    m_aoSharedMaterials = new Material[1];
                }
                m_aoSharedMaterials[0] = value;
            }
        }

        /// <summary>
        /// All materials, shared (a new array).
        /// </summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_aoSharedMaterials.Clone(); }
            set { m_aoSharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }
        #endregion

        #region Constructors
        static Renderer()
        {
            Engine.RenderStep += UpdateVisibility;
            Engine.Resetting += () =>
            {
                s_aoRenderers.Clear();
                s_abVisible.Clear();
            };
        }

        internal Renderer()
        {
            s_aoRenderers.Add(this);
        }
        #endregion

        #region Private functions
        private Material OwnMaterial(int iIndex)
        {
            Material oMaterial = m_aoSharedMaterials[iIndex];
            if (!ReferenceEquals(oMaterial.m_oOwner, this))
            {
                oMaterial = new Material(oMaterial);
                oMaterial.name = m_aoSharedMaterials[iIndex].name + " (Instance)";
                oMaterial.m_oOwner = this;
                m_aoSharedMaterials[iIndex] = oMaterial;
            }
            return oMaterial;
        }

        /// <summary>
        /// Render step: visible = enabled and active; a change sends OnBecameVisible/OnBecameInvisible.
        /// </summary>
        private static void UpdateVisibility()
        {
            foreach (Renderer oRenderer in s_aoRenderers.ToArray())
            {
                if (oRenderer.m_bDestroyed || oRenderer.m_oGameObject == null || oRenderer.m_oGameObject.m_bDestroyed)
                {
                    s_aoRenderers.Remove(oRenderer);
                    s_abVisible.Remove(oRenderer);
                    continue;
                }
                bool bVisible = oRenderer.m_bEnabled && oRenderer.m_oGameObject.activeInHierarchy;
                if (oRenderer.isVisible == bVisible)
                {
                    continue;
                }
                s_abVisible[oRenderer] = bVisible;
                foreach (Component oComponent in oRenderer.m_oGameObject.m_aoComponents.ToArray())
                {
                    if (oComponent is MonoBehaviour && !oComponent.m_bDestroyed)
                    {
                        Engine.SendTo(oComponent, bVisible ? "OnBecameVisible" : "OnBecameInvisible", null, false);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Renderer of a MeshFilter's mesh.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Renderer of a skinned mesh.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }

    /// <summary>
    /// A shader, known by name.
    /// </summary>
    public sealed class Shader : Object
    {
        #region Attributes
        private static readonly Dictionary<string, Shader> s_aoShaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_aiPropertyIDs = new Dictionary<string, int>();
        private static readonly HashSet<string> s_asKeywords = new HashSet<string>();
        #endregion

        #region Constructors
        static Shader()
        {
            Engine.Resetting += () => s_asKeywords.Clear();
        }

        private Shader()
        {
        }
        #endregion

        #region Public functions
        /// <summary>
        /// The shader of that name (always found; the same object for the same name).
        /// </summary>
        public static Shader Find(string name)
        {
            if (!s_aoShaders.TryGetValue(name, out Shader oShader))
            {
                oShader = new Shader();
                oShader.name = name;
                s_aoShaders[name] = oShader;
            }
            return oShader;
        }

        /// <summary>
        /// A number standing for a property name, the same for the whole run.
        /// </summary>
        public static int PropertyToID(string name)
        {
            if (!s_aiPropertyIDs.TryGetValue(name, out int iID))
            {
                iID = s_aiPropertyIDs.Count + 1;
                s_aiPropertyIDs[name] = iID;
            }
            return iID;
        }

        /// <summary>
        /// Turns a global shader keyword on (kept).
        /// </summary>
        public static void EnableKeyword(string keyword)
        {
            s_asKeywords.Add(keyword);
        }

        /// <summary>
        /// Turns a global shader keyword off (kept).
        /// </summary>
        public static void DisableKeyword(string keyword)
        {
            s_asKeywords.Remove(keyword);
        }
        #endregion
    }

    /// <summary>
    /// A set of shader variants to compile ahead (kept plain).
    /// </summary>
    public sealed class ShaderVariantCollection : Object
    {
        /// <summary>
        /// True once WarmUp was called.
        /// </summary>
        public bool isWarmedUp { get; private set; }

        /// <summary>
        /// Marks the collection warmed up.
        /// </summary>
        public void WarmUp()
        {
            isWarmedUp = true;
        }
    }

    /// <summary>
    /// Values for a shader: colors, floats, textures with offset and scale, matrices, kept by property.
    /// A new material has _Color (white) and _MainTex (none), as Unity's default shaders do.
    /// </summary>
    public class Material : Object
    {
        #region Attributes, properties
        private static readonly int s_iColorID = Shader.PropertyToID("_Color");
        private static readonly int s_iMainTexID = Shader.PropertyToID("_MainTex");

        private Shader m_oShader;
        private Dictionary<int, float> m_afFloats = new Dictionary<int, float>();
        private Dictionary<int, Color> m_aoColors = new Dictionary<int, Color>();
        private Dictionary<int, Texture> m_aoTextures = new Dictionary<int, Texture>();
        private Dictionary<int, Vector2> m_av2Offsets = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> m_av2Scales = new Dictionary<int, Vector2>();
        private Dictionary<int, Matrix4x4> m_aoMatrices = new Dictionary<int, Matrix4x4>();

        /// <summary>
        /// The renderer that made this material as its own copy (Renderer.material), if any.
        /// </summary>
        internal Renderer m_oOwner;

        /// <summary>
        /// The shader of the material.
        /// </summary>
        public Shader shader
        {
            get { return m_oShader; }
            set { m_oShader = value; }
        }

        /// <summary>
        /// The _Color property.
        /// </summary>
        public Color color
        {
            get { return GetColor(s_iColorID); }
            set { SetColor(s_iColorID, value); }
        }

        /// <summary>
        /// The _MainTex property.
        /// </summary>
        public Texture mainTexture
        {
            get { return GetTexture(s_iMainTexID); }
            set { SetTexture(s_iMainTexID, value); }
        }

        /// <summary>
        /// Offset of _MainTex.
        /// </summary>
        public Vector2 mainTextureOffset
        {
            get { return m_av2Offsets.TryGetValue(s_iMainTexID, out Vector2 v2Value) ? v2Value : Vector2.zero; }
            set { SetTextureOffset(s_iMainTexID, value); }
        }

        /// <summary>
        /// Scale of _MainTex.
        /// </summary>
        public Vector2 mainTextureScale
        {
            get { return m_av2Scales.TryGetValue(s_iMainTexID, out Vector2 v2Value) ? v2Value : Vector2.one; }
            set
            {
                m_av2Scales[s_iMainTexID] = value;
                Declare(s_iMainTexID);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// A material with that shader.
        /// </summary>
        public Material(Shader shader)
        {
            m_oShader = shader;
            m_aoColors[s_iColorID] = Color.white;
            m_aoTextures[s_iMainTexID] = null;
            m_av2Offsets[s_iMainTexID] = Vector2.zero;
            m_av2Scales[s_iMainTexID] = Vector2.one;
        }

        /// <summary>
        /// A copy of a material: its shader and all its values.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            m_oShader = source.m_oShader;
            m_afFloats = new Dictionary<int, float>(source.m_afFloats);
            m_aoColors = new Dictionary<int, Color>(source.m_aoColors);
            m_aoTextures = new Dictionary<int, Texture>(source.m_aoTextures);
            m_av2Offsets = new Dictionary<int, Vector2>(source.m_av2Offsets);
            m_av2Scales = new Dictionary<int, Vector2>(source.m_av2Scales);
            m_aoMatrices = new Dictionary<int, Matrix4x4>(source.m_aoMatrices);
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Whether the material has the property (one of the defaults, or one set on it).
        /// </summary>
        public bool HasProperty(string name)
        {
            return HasProperty(Shader.PropertyToID(name));
        }

        public bool HasProperty(int nameID)
        {
            return m_afFloats.ContainsKey(nameID) || m_aoColors.ContainsKey(nameID) || m_aoTextures.ContainsKey(nameID)
                || m_av2Offsets.ContainsKey(nameID) || m_av2Scales.ContainsKey(nameID) || m_aoMatrices.ContainsKey(nameID);
        }

        /// <summary>
        /// Sets a float property.
        /// </summary>
        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_afFloats[nameID] = value;
        }

        /// <summary>
        /// A float property (0 when not set).
        /// </summary>
        public float GetFloat(string name)
        {
            return GetFloat(Shader.PropertyToID(name));
        }

        public float GetFloat(int nameID)
        {
            return m_afFloats.TryGetValue(nameID, out float fValue) ? fValue : 0.0f;
        }

        /// <summary>
        /// Sets a color property.
        /// </summary>
        public void SetColor(string name, Color value)
        {
            SetColor(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            m_aoColors[nameID] = value;
        }

        /// <summary>
        /// A color property (clear black when not set).
        /// </summary>
        public Color GetColor(string name)
        {
            return GetColor(Shader.PropertyToID(name));
        }

        public Color GetColor(int nameID)
        {
            return m_aoColors.TryGetValue(nameID, out Color oValue) ? oValue : new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Sets a matrix property.
        /// </summary>
        public void SetMatrix(string name, Matrix4x4 value)
        {
            m_aoMatrices[Shader.PropertyToID(name)] = value;
        }

        /// <summary>
        /// Sets a texture property.
        /// </summary>
        public void SetTexture(string name, Texture value)
        {
            SetTexture(Shader.PropertyToID(name), value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            m_aoTextures[nameID] = value;
            Declare(nameID);
        }

        /// <summary>
        /// A texture property (none when not set).
        /// </summary>
        public Texture GetTexture(int nameID)
        {
            return m_aoTextures.TryGetValue(nameID, out Texture oValue) ? oValue : null;
        }

        /// <summary>
        /// Sets the offset of a texture property.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value)
        {
            SetTextureOffset(Shader.PropertyToID(name), value);
        }

        public void SetTextureOffset(int nameID, Vector2 value)
        {
            m_av2Offsets[nameID] = value;
            Declare(nameID);
        }
        #endregion

        #region Private functions
        /// <summary>
        /// A texture property has a texture, an offset and a scale together.
        /// </summary>
        private void Declare(int iNameID)
        {
            if (!m_aoTextures.ContainsKey(iNameID))
            {
                m_aoTextures[iNameID] = null;
            }
            if (!m_av2Offsets.ContainsKey(iNameID))
            {
                m_av2Offsets[iNameID] = Vector2.zero;
            }
            if (!m_av2Scales.ContainsKey(iNameID))
            {
                m_av2Scales[iNameID] = Vector2.one;
            }
        }
        #endregion
    }

    /// <summary>
    /// Base of the textures: a size.
    /// </summary>
    public class Texture : Object
    {
        internal int m_iWidth;
        internal int m_iHeight;

        internal Texture()
        {
        }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public int width
        {
            get { return m_iWidth; }
        }

        /// <summary>
        /// Height in pixels.
        /// </summary>
        public int height
        {
            get { return m_iHeight; }
        }
    }

    /// <summary>
    /// A 2D texture (no pixels kept).
    /// </summary>
    public class Texture2D : Texture
    {
        /// <summary>
        /// A texture of that size.
        /// </summary>
        public Texture2D(int width, int height)
        {
            m_iWidth = width;
            m_iHeight = height;
        }
    }

    /// <summary>
    /// A texture a camera renders into (nothing is rendered).
    /// </summary>
    public class RenderTexture : Texture
    {
        /// <summary>
        /// Depth buffer bits.
        /// </summary>
        internal int m_iDepth;

        /// <summary>
        /// A render texture of that size, with depth buffer bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            m_iWidth = width;
            m_iHeight = height;
            m_iDepth = depth;
        }

        /// <summary>
        /// Hint that the contents need not be kept: nothing to do.
        /// </summary>
        public void DiscardContents()
        {
        }
    }

    /// <summary>
    /// A mesh: vertices and UVs (the arrays are copied in and out, as in Unity).
    /// </summary>
    public sealed class Mesh : Object
    {
        #region Attributes, properties
        private Vector3[] m_av3Vertices = new Vector3[0];
        private Vector2[] m_av2Uv = new Vector2[0];

        /// <summary>
        /// The MeshFilter that made this mesh as its own copy (MeshFilter.mesh), if any.
        /// </summary>
        internal MeshFilter m_oOwner;

        /// <summary>
        /// Set by MarkDynamic.
        /// </summary>
        internal bool m_bDynamic;

        /// <summary>
        /// Vertex positions (a copy).
        /// </summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_av3Vertices.Clone(); }
            set { m_av3Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        /// <summary>
        /// First UV set (a copy).
        /// </summary>
        public Vector2[] uv
        {
            get { return (Vector2[])m_av2Uv.Clone(); }
            set { m_av2Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// An empty mesh.
        /// </summary>
        public Mesh()
        {
        }

        internal Mesh(Mesh oSource)
        {
            name = oSource.name;
            m_av3Vertices = (Vector3[])oSource.m_av3Vertices.Clone();
            m_av2Uv = (Vector2[])oSource.m_av2Uv.Clone();
            m_bDynamic = oSource.m_bDynamic;
        }
        #endregion

        /// <summary>
        /// Hint that the mesh changes often (kept).
        /// </summary>
        public void MarkDynamic()
        {
            m_bDynamic = true;
        }
    }

    /// <summary>
    /// Holds the mesh of a MeshRenderer.
    /// </summary>
    public sealed class MeshFilter : Component
    {
        internal Mesh m_oSharedMesh;

        /// <summary>
        /// The mesh, shared with whatever else uses it.
        /// </summary>
        public Mesh sharedMesh
        {
            get { return m_oSharedMesh; }
            set { m_oSharedMesh = value; }
        }

        /// <summary>
        /// This filter's own copy of the mesh (made from the shared one the first time, as Unity does).
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (m_oSharedMesh == null || !ReferenceEquals(m_oSharedMesh.m_oOwner, this))
                {
                    Mesh oMesh = m_oSharedMesh != null ? new Mesh(m_oSharedMesh) : new Mesh();
                    oMesh.name = (m_oSharedMesh != null ? m_oSharedMesh.name : string.Empty) + " Instance";
                    oMesh.m_oOwner = this;
                    m_oSharedMesh = oMesh;
                }
                return m_oSharedMesh;
            }
            set { m_oSharedMesh = value; }
        }
    }

    /// <summary>
    /// A light (plain).
    /// </summary>
    public sealed class Light : Behaviour
    {
    }

    /// <summary>
    /// The lightmap textures of one lightmap index.
    /// </summary>
    public sealed class LightmapData
    {
        /// <summary>
        /// The lightmap color texture (Unity's old name).
        /// </summary>
        public Texture2D lightmapFar { get; set; }
    }

    /// <summary>
    /// The lightmaps in use (kept).
    /// </summary>
    public static class LightmapSettings
    {
        private static LightmapData[] s_aoLightmaps = new LightmapData[0];

        static LightmapSettings()
        {
            Engine.Resetting += () => s_aoLightmaps = new LightmapData[0];
        }

        /// <summary>
        /// The lightmaps (a copy of the array).
        /// </summary>
        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])s_aoLightmaps.Clone(); }
            set { s_aoLightmaps = value != null ? (LightmapData[])value.Clone() : new LightmapData[0]; }
        }
    }

    /// <summary>
    /// Fog and ambient light of the scene (kept, with Unity's defaults).
    /// </summary>
    public static class RenderSettings
    {
        #region Properties
        /// <summary>
        /// Whether fog is on.
        /// </summary>
        public static bool fog { get; set; }

        /// <summary>
        /// Color of the fog.
        /// </summary>
        public static Color fogColor { get; set; }

        /// <summary>
        /// How the fog thickens with distance.
        /// </summary>
        public static FogMode fogMode { get; set; }

        /// <summary>
        /// Where linear fog starts.
        /// </summary>
        public static float fogStartDistance { get; set; }

        /// <summary>
        /// Where linear fog ends.
        /// </summary>
        public static float fogEndDistance { get; set; }

        /// <summary>
        /// Ambient light color.
        /// </summary>
        public static Color ambientLight { get; set; }

        /// <summary>
        /// Ambient light intensity.
        /// </summary>
        public static float ambientIntensity { get; set; }
        #endregion

        static RenderSettings()
        {
            SetDefaults();
            Engine.Resetting += SetDefaults;
        }

        private static void SetDefaults()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            fogMode = FogMode.ExponentialSquared;
            fogStartDistance = 0.0f;
            fogEndDistance = 300.0f;
            ambientLight = new Color(0.212f, 0.227f, 0.259f, 1.0f);
            ambientIntensity = 1.0f;
        }
    }

    /// <summary>
    /// Graphics quality settings (kept).
    /// </summary>
    public static class QualitySettings
    {
        /// <summary>
        /// Multi-sample anti-aliasing level (0, 2, 4 or 8).
        /// </summary>
        public static int antiAliasing { get; set; }

        static QualitySettings()
        {
            Engine.Resetting += () => antiAliasing = 0;
        }
    }

    /// <summary>
    /// Drawing calls (nothing is drawn).
    /// </summary>
    public static class Graphics
    {
        /// <summary>
        /// Copies a texture into another through a material: nothing to do.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }
    }

    /// <summary>
    /// A part of a texture for 2D and UI drawing.
    /// </summary>
    public sealed class Sprite : Object
    {
        private Texture2D m_oTexture;
        private Rect m_oRect;

        private Sprite()
        {
        }

        /// <summary>
        /// Rectangle of the sprite in its texture, in pixels.
        /// </summary>
        public Rect rect
        {
            get { return m_oRect; }
        }

        /// <summary>
        /// A sprite for a rectangle of a texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_oTexture = texture, m_oRect = rect };
        }
    }

    /// <summary>
    /// A text or binary file of the project.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] m_abBytes;

        /// <summary>
        /// A text asset holding that text.
        /// </summary>
        public TextAsset(string text)
        {
            m_abBytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        /// <summary>
        /// A text asset holding those bytes.
        /// </summary>
        public TextAsset(ReadOnlySpan<byte> bytes)
        {
            m_abBytes = bytes.ToArray();
        }

        /// <summary>
        /// The contents as text (UTF-8).
        /// </summary>
        public string text
        {
            get { return Encoding.UTF8.GetString(m_abBytes); }
        }

        /// <summary>
        /// The contents as bytes (a copy).
        /// </summary>
        public byte[] bytes
        {
            get { return (byte[])m_abBytes.Clone(); }
        }
    }

    /// <summary>
    /// Hand-held devices: full screen movies are logged, not played.
    /// </summary>
    public static class Handheld
    {
        /// <summary>
        /// Logs "Handheld.PlayFullScreenMovie: path" and returns at once.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }
    }

    /// <summary>
    /// Immediate mode GUI (nothing is drawn).
    /// </summary>
    public class GUI
    {
        /// <summary>
        /// Draws a text label: nothing to do.
        /// </summary>
        public static void Label(Rect position, string text)
        {
        }
    }

    /// <summary>
    /// The asset bundle cache: always ready.
    /// </summary>
    public static class Caching
    {
        /// <summary>
        /// Always true.
        /// </summary>
        public static bool ready
        {
            get { return true; }
        }
    }
}
