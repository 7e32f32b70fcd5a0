// Stand-in for the Unity engine: rendering as plain holders of values. Nothing is drawn; a camera
// only projects between the world and the screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unlike Unity, which returns null when no shader has the given name, this stub always
        /// returns a new Shader with that name, so a lookup never fails.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; foreach (var kv in source.values) values[kv.Key] = kv.Value; name = source.name; }
        public Material() { }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string p, Color c) { values[p] = c; }
        public Color GetColor(string p) { object v; return values.TryGetValue(p, out v) ? (Color)v : Color.white; }
        public void SetFloat(string p, float f) { values[p] = f; }
        public float GetFloat(string p) { object v; return values.TryGetValue(p, out v) ? (float)v : 0f; }
        public void SetTexture(string p, Texture t) { values[p] = t; }
        public Texture GetTexture(string p) { object v; return values.TryGetValue(p, out v) ? (Texture)v : null; }
        public void SetVector(string p, Vector4 v) { values[p] = v; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) { pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)] = c; }
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public Color[] GetPixels(int miplevel = 0) { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] c, int miplevel = 0) { Array.Copy(c, pixels, Math.Min(c.Length, pixels.Length)); }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active;
        public bool Create() { return true; }
    }

    /// <summary>A movie that plays for its duration in time; no picture.</summary>
    public class MovieTexture : Texture
    {
        public float duration;
        public bool loop;
        float startTime = -1f;
        public bool isPlaying { get { return startTime >= 0f && (loop || Time.time - startTime < duration); } }
        public void Play() { startTime = Time.time; }
        public void Stop() { startTime = -1f; }
        /// <summary>
        /// Unlike Unity, where Pause keeps the playback position, this stub clears the start time
        /// just as Stop does, so the next Play starts again from time zero.
        /// </summary>
        public void Pause() { startTime = -1f; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0], uv2 = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;
        /// <summary>
        /// Unity's Clear empties all vertex data, but this stub resets only vertices, normals, uv
        /// and triangles; colors, uv2 and bounds keep their old values.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// This stub combines only positions, uv and triangle indices. It drops normals, colors and
        /// uv2, which Unity carries over, and it merges everything into one index list whatever
        /// mergeSubMeshes says.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true)
        {
            List<Vector3> vs = new List<Vector3>(); List<int> ts = new List<int>(); List<Vector2> uvs = new List<Vector2>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = vs.Count;
                vs.AddRange(ci.mesh.vertices.Select(v => ci.transform.MultiplyPoint(v)));
                uvs.AddRange(ci.mesh.uv.Length == ci.mesh.vertices.Length ? ci.mesh.uv : new Vector2[ci.mesh.vertices.Length]);
                ts.AddRange(ci.mesh.triangles.Select(t => t + offset));
            }
            vertices = vs.ToArray(); triangles = ts.ToArray(); uv = uvs.ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh, sharedMesh;
        internal override void CopyFrom(Component original) { }
    }

    public class Renderer : Component
    {
        Material m_material;
        Material[] m_materials;
        public bool enabled = true, castShadows = true, receiveShadows = true;
        public Material sharedMaterial { get { return m_material; } set { m_material = value; } }
        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (m_material == null) m_material = new Material();
                else if (!ownMaterial) m_material = new Material(m_material);
                ownMaterial = true;
                return m_material;
            }
            set { m_material = value; ownMaterial = true; }
        }
        bool ownMaterial;
        public Material[] materials { get { return m_materials ?? new[] { material }; } set { m_materials = value; } }
        public virtual Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh m = mf != null ? (mf.sharedMesh ?? mf.mesh) : null;
                Bounds local = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
                Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) * 2 - 1, (i >> 1 & 1) * 2 - 1, (i >> 2 & 1) * 2 - 1))));
                return b;
            }
        }
        internal override void CopyFrom(Component original) { ownMaterial = false; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    /// <summary>Projects between world, viewport and screen with a perspective; renders nothing.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth, orthographicSize = 5f;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public DepthTextureMode depthTextureMode;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get { return Host.objects.Where(g => g && g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras
        {
            get { return Host.objects.ToList().Where(g => g && g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray(); }
        }
        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
        /// <summary>
        /// Unity lets a script set aspect to override the ratio; this stub ignores the value, and
        /// the getter always returns pixelWidth / pixelHeight.
        /// </summary>
        public float aspect { get { return pixelWidth / (float)pixelHeight; } set { } }
        public void Render() { }

        /// <summary>
        /// Unlike Unity, this stub always projects with a perspective, even though orthographicSize
        /// is stored. It also ignores rect.x and rect.y and the clip planes.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            Vector3 s = transform.lossyScale;
            local = Vector3.Scale(local, s);
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Mathf.Abs(local.z) < 1E-06f) local.z = 1E-06f;
            return new Vector3(0.5f + local.x / (local.z * h * aspect) * 0.5f, 0.5f + local.y / (local.z * h) * 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((v.x - 0.5f) * 2f * v.z * h * aspect, (v.y - 0.5f) * 2f * v.z * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 through = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            return new Ray(transform.position, through - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
    }

    public static class GeometryUtility
    {
        /// <summary>The six planes of the camera's view, facing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera cam)
        {
            Vector3 p = cam.transform.position, f = cam.transform.forward;
            Vector3 c00 = cam.ViewportToWorldPoint(new Vector3(0, 0, 1)) - p, c10 = cam.ViewportToWorldPoint(new Vector3(1, 0, 1)) - p;
            Vector3 c01 = cam.ViewportToWorldPoint(new Vector3(0, 1, 1)) - p, c11 = cam.ViewportToWorldPoint(new Vector3(1, 1, 1)) - p;
            return new[] {
                new Plane(Vector3.Cross(c01, c00), p), new Plane(Vector3.Cross(c10, c11), p),
                new Plane(Vector3.Cross(c00, c10), p), new Plane(Vector3.Cross(c11, c01), p),
                new Plane(f, p + f * cam.nearClipPlane), new Plane(-f, p + f * cam.farClipPlane) };
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds b)
        {
            foreach (Plane pl in planes)
            {
                Vector3 pos = b.center;
                for (int i = 0; i < 3; i++) pos[i] += pl.normal[i] >= 0f ? b.extents[i] : -b.extents[i];
                if (pl.GetDistanceToPoint(pos) < 0f) return false;
            }
            return true;
        }
    }

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f;
        public int cullingMask = -1;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    public class GUIElement : Behaviour
    {
    }
    public class GUITexture : GUIElement
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture;
        public Rect pixelInset;
    }
    public class GUIText : GUIElement
    {
        public string text = "";
        public Color color = Color.white;
        public Material material = new Material();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public Vector2 pixelOffset;
        public TextAnchor anchor;
        public TextAlignment alignment;
        internal override void CopyFrom(Component original) { material = new Material(((GUIText)original).material); }
    }
    public class Font : Object { public Material material; }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
        public Color color = Color.white;
        public Font font;
        public FontStyle fontStyle;
        public TextAnchor anchor;
        public TextAlignment alignment;
    }

    public static class Graphics
    {
        /// <summary>
        /// Unity copies the source into dest, applying the material if one is given; in this stub
        /// both overloads do nothing, so dest keeps whatever it held before.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void DrawTexture(Rect r, Texture t) { }
    }

    /// <summary>Editor drawing aids: they draw nothing.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawSphere(Vector3 c, float r) { }
        public static void DrawWireSphere(Vector3 c, float r) { }
        public static void DrawCube(Vector3 c, Vector3 s) { }
        public static void DrawIcon(Vector3 c, string name) { }
        public static void DrawIcon(Vector3 c, string name, bool allowScaling) { }
    }
}
