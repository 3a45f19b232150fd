// Stands in for Unity's rendering types: Camera, Ray, Texture(2D), RenderTexture, Sprite, Shader, Material,
// MaterialPropertyBlock, Renderer(s), Mesh(Filter), Light, Gradient, UIVertex, BoneWeight, CullingGroupEvent,
// StaticBatchingUtility, QualitySettings: plain holders that keep their values and draw nothing. Camera's point
// conversions do the maths of an orthographic/perspective camera over Screen's size; Gradient evaluates its keys.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var o in EngineLoop.FindObjects(typeof(Camera), false)) if (((Camera)o).gameObject.CompareTag("MainCamera")) return (Camera)o;
                // A placeholder map has no tagged camera: its own camera stands for the main one.
                foreach (var o in EngineLoop.FindObjects(typeof(Camera), false)) if (((Camera)o).gameObject.IsPlaceholder) return (Camera)o;
                return null;
            }
        }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        /// <summary>
        /// The setter ignores its value in this stub; Unity's pixelRect setter changes the camera's
        /// rect.
        /// </summary>
        public Rect pixelRect { get => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); set { } }
        /// <summary>
        /// The setter ignores its value here, so aspect always follows the pixel size; Unity keeps
        /// a set aspect for the projection until ResetAspect is called.
        /// </summary>
        public float aspect { get => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; set { } }

        public Matrix4x4 worldToCameraMatrix
        {
            get { var m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; var f = Matrix4x4.identity; f.m22 = -1; return f * m; }
        }
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic) { var h = orthographicSize; var w = h * aspect; return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane); }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            // Ignores the value in this stub; in Unity a set matrix replaces the one built from
            // the camera's settings.
            set { }
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = worldToCameraMatrix.MultiplyPoint3x4(p);
            var c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1);
            var w = c.w == 0 ? 1 : c.w;
            return new Vector3(c.x / w * 0.5f + 0.5f, c.y / w * 0.5f + 0.5f, -v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var inv = (projectionMatrix * worldToCameraMatrix).inverse;
            float x = p.x * 2 - 1, y = p.y * 2 - 1;
            var near = inv.MultiplyPoint(new Vector3(x, y, -1)); var far = inv.MultiplyPoint(new Vector3(x, y, 1));
            var dir = far - near; var fwd = transform.forward; var den = Vector3.Dot(dir, fwd);
            if (Math.Abs(den) < 1e-8f) return near;
            var t = (p.z - Vector3.Dot(near - transform.position, fwd)) / den;
            return near + dir * t;
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth + pixelRect.x, v.y * pixelHeight + pixelRect.y, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3((p.x - pixelRect.x) / Math.Max(1, pixelWidth), (p.y - pixelRect.y) / Math.Max(1, pixelHeight), p.z);
        public Ray ScreenPointToRay(Vector3 p)
        {
            var a = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)); var b = ScreenToWorldPoint(new Vector3(p.x, p.y, farClipPlane));
            return new Ray(a, b - a);
        }
        /// <summary>
        /// Draws nothing here; Unity renders the camera's view at once.
        /// </summary>
        public void Render() { }
    }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
        public static RenderTexture active { get; set; }
        /// <summary>
        /// Makes a new texture on each call and ignores the format; Unity hands out textures from a
        /// pool that ReleaseTemporary returns them to, while here that call does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, ETC_RGB4 = 34, ASTC_4x4 = 48, ASTC_6x6 = 50, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, R8 = 16 }

    /// <summary>A texture holder: size and format kept, nothing drawn.</summary>
    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }
        public void Apply() { }
        /// <summary>
        /// Does nothing in this stub; Unity copies pixels from the active render target into this
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // PNG: width/height from the IHDR chunk; the pixels are not decoded (nothing is drawn)
            if (data != null && data.Length > 24 && data[0] == 0x89 && data[1] == 0x50)
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                return true;
            }
            // Any other non-empty data gives true and keeps the old size; Unity decodes PNG or JPG
            // data and returns false for data it cannot read.
            return data != null && data.Length > 0;
        }
    }

    public enum SpriteMeshType { FullRect, Tight }
    /// <summary>A sprite holder: its name, texture, rect, pivot and border.</summary>
    public sealed class Sprite : Object
    {
        internal Sprite() { }
        internal Sprite(string name) { m_Name = name ?? ""; }
        /// <summary>Stand-in: a blank sprite with its name (and a blank texture).</summary>
        internal static Sprite Blank(string name) => new Sprite(name) { texture = new Texture2D(2, 2) { m_Name = name ?? "" } };
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; } = new Rect(0, 0, 100, 100);
        public Vector2 pivot { get; internal set; } = new Vector2(50, 50);
        public Vector4 border { get; internal set; }
        public float pixelsPerUnit { get; internal set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
            => new Sprite(texture != null ? texture.name : "") { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border };
    }

    /// <summary>A shader holder with the global shader values kept.</summary>
    public sealed class Shader : Object
    {
        static readonly System.Collections.Generic.Dictionary<string, int> s_Ids = new System.Collections.Generic.Dictionary<string, int>();
        internal static readonly System.Collections.Generic.Dictionary<int, object> s_Globals = new System.Collections.Generic.Dictionary<int, object>();
        internal Shader(string name) { m_Name = name ?? ""; }
        /// <summary>
        /// Always gives a new shader, never null; Unity returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader(name);
        public static int PropertyToID(string name) { lock (s_Ids) { if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1; return id; } }
        public static void SetGlobalFloat(int id, float value) => s_Globals[id] = value;
        public static void SetGlobalVector(int id, Vector4 value) => s_Globals[id] = value;
        public static void SetGlobalColor(int id, Color value) => s_Globals[id] = value;
    }

    /// <summary>Property values set on a material or a block (kept, not drawn).</summary>
    public class PropertyStore
    {
        internal readonly System.Collections.Generic.Dictionary<int, object> m_Values = new System.Collections.Generic.Dictionary<int, object>();
        internal T Get<T>(int id, T def) => m_Values.TryGetValue(id, out var v) && v is T t ? t : def;
    }

    public class Material : Object
    {
        readonly PropertyStore m_Store = new PropertyStore();
        readonly System.Collections.Generic.HashSet<string> m_Keywords = new System.Collections.Generic.HashSet<string>();
        public Material(Shader shader) { this.shader = shader; m_Name = shader != null ? shader.name : ""; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void EnableKeyword(string k) => m_Keywords.Add(k);
        public void DisableKeyword(string k) => m_Keywords.Remove(k);
        /// <summary>
        /// Always true in this stub; Unity checks whether the material's shader has the property.
        /// </summary>
        public bool HasProperty(string name) => true;
        public bool HasProperty(int id) => true;
        public void SetFloat(string name, float v) => m_Store.m_Values[Shader.PropertyToID(name)] = v;
        public void SetFloat(int id, float v) => m_Store.m_Values[id] = v;
        public float GetFloat(int id) => m_Store.Get(id, 0f);
        public void SetColor(string name, Color v) => m_Store.m_Values[Shader.PropertyToID(name)] = v;
        public Color GetColor(string name) => m_Store.Get(Shader.PropertyToID(name), Color.white);
        public void SetTexture(string name, Texture v) => m_Store.m_Values[Shader.PropertyToID(name)] = v;
        public Texture GetTexture(string name) => m_Store.Get<Texture>(Shader.PropertyToID(name), null);
        public void CopyPropertiesFromMaterial(Material m) { if (m != null) foreach (var kv in m.m_Store.m_Values) m_Store.m_Values[kv.Key] = kv.Value; }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly PropertyStore m_Store = new PropertyStore();
        public void SetColor(string name, Color v) => m_Store.m_Values[Shader.PropertyToID(name)] = v;
        public void SetVector(string name, Vector4 v) => m_Store.m_Values[Shader.PropertyToID(name)] = v;
    }


    /// <summary>A renderer holder: materials, visibility, sorting and property blocks are kept.</summary>
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        MaterialPropertyBlock m_Block;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The getter returns the stored material itself and makes a blank one only when none is
        /// set; Unity's getter first replaces the shared material with a copy that this renderer
        /// owns.
        /// </summary>
        public Material material
        {
            get { if (m_Materials.Length == 0 || m_Materials[0] == null) m_Materials = new[] { new Material((Shader)null) { name = name } }; return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => material = value; }
        public Material[] materials { get => (Material[])m_Materials.Clone(); set => m_Materials = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value ?? new Material[0]; }
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public void SetPropertyBlock(MaterialPropertyBlock block) { m_Block = block; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }
    public sealed class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;
    }

    public struct BoneWeight { }

    /// <summary>A mesh holder.</summary>
    public sealed class Mesh : Object { }
    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float shadowStrength { get; set; } = 1f;
    }

    public enum GradientMode { Blend, Fixed }
    [Serializable] public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable] public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }
    /// <summary>Gradient with real evaluation over its colour and alpha keys.</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public GradientMode mode { get; set; }
        public Color Evaluate(float t)
        {
            Color c = EvalC(t); c.a = EvalA(t); return c;
        }
        Color EvalC(float t)
        {
            var k = colorKeys; if (k == null || k.Length == 0) return Color.white;
            if (t <= k[0].time) return k[0].color;
            for (int i = 0; i < k.Length - 1; i++)
                if (t <= k[i + 1].time) return mode == GradientMode.Fixed ? k[i + 1].color : Color.Lerp(k[i].color, k[i + 1].color, Mathf.InverseLerp(k[i].time, k[i + 1].time, t));
            return k[k.Length - 1].color;
        }
        float EvalA(float t)
        {
            var k = alphaKeys; if (k == null || k.Length == 0) return 1f;
            if (t <= k[0].time) return k[0].alpha;
            for (int i = 0; i < k.Length - 1; i++)
                if (t <= k[i + 1].time) return mode == GradientMode.Fixed ? k[i + 1].alpha : Mathf.Lerp(k[i].alpha, k[i + 1].alpha, Mathf.InverseLerp(k[i].time, k[i + 1].time, t));
            return k[k.Length - 1].alpha;
        }
    }

    public struct UIVertex { }

    public struct CullingGroupEvent
    {
        public bool isVisible { get; internal set; }
        public bool wasVisible { get; internal set; }
        public bool hasBecomeVisible => isVisible && !wasVisible;
    }

    /// <summary>Batching holder: nothing is drawn, so combining does nothing.</summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }

    /// <summary>Quality level holder.</summary>
    public static class QualitySettings
    {
        static int s_Level;
        /// <summary>
        /// Only stores the index in this stub; Unity switches to that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index) => s_Level = index;
    }
}
