// Stand-in engine: camera, screen mapping, renderers, meshes, materials and 2-D colliders.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Always orthographic and the setter is ignored, unlike Unity, where a camera can be
        /// switched to perspective.
        /// </summary>
        public bool orthographic { get => true; set { } }
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera on an active object, or null.</summary>
        public static Camera main => Host.s_Components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);

        Vector3 FromViewport(Vector3 v) =>
            transform.position + transform.rotation * new Vector3((2f * v.x - 1f) * orthographicSize * aspect, (2f * v.y - 1f) * orthographicSize, v.z);
        Vector3 ToViewport(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (orthographicSize * aspect) + 1f) / 2f, (local.y / orthographicSize + 1f) / 2f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => FromViewport(v);
        public Vector3 ScreenToWorldPoint(Vector3 s) => FromViewport(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Vector3 WorldToViewportPoint(Vector3 p) => ToViewport(p);
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = ToViewport(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point) => enabled && gameObject.activeInHierarchy && Contains(point);
        internal abstract bool Contains(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
        internal override bool Contains(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x - offset.x) <= size.x / 2f && Mathf.Abs(local.y - offset.y) <= size.y / 2f;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [System.NonSerialized] readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();
        /// <summary>
        /// Gives the shared material itself, unlike Unity, where reading material makes and returns
        /// a copy used by this renderer alone.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(m_Block);
        public void SetPropertyBlock(MaterialPropertyBlock properties) { if (properties == null) m_Block.Clear(); else m_Block.CopyFrom(properties); }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Gives the shared mesh itself, unlike Unity, where reading mesh makes a copy owned by
        /// this filter.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Values.Clear();
            foreach (var kv in other.m_Values) m_Values[kv.Key] = kv.Value;
        }
        public void SetFloat(int nameID, float value) => m_Values[nameID] = value;
        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public float GetFloat(int nameID) => m_Values.TryGetValue(nameID, out var v) && v is float f ? f : 0f;
        public Color GetColor(int nameID) => m_Values.TryGetValue(nameID, out var v) && v is Color c ? c : default;
        public void Clear() => m_Values.Clear();
    }

    public class Material : Object
    {
        [System.NonSerialized] readonly MaterialPropertyBlock m_Props = new MaterialPropertyBlock();
        public Material() { }
        public Material(Material source) { name = source.name; m_Props.CopyFrom(source.m_Props); }

        public Color color { get => m_Props.m_Values.ContainsKey(Shader.PropertyToID("_Color")) ? GetColor("_Color") : Color.white; set => SetColor("_Color", value); }
        /// <summary>True for "_Color" and for every property that was ever set on this material.</summary>
        public bool HasProperty(int nameID) => nameID == Shader.PropertyToID("_Color") || m_Props.m_Values.ContainsKey(nameID);
        public void SetFloat(int nameID, float value) => m_Props.SetFloat(nameID, value);
        public void SetFloat(string name, float value) => m_Props.SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => m_Props.GetFloat(nameID);
        public float GetFloat(string name) => m_Props.GetFloat(Shader.PropertyToID(name));
        public void SetColor(int nameID, Color value) => m_Props.SetColor(nameID, value);
        public void SetColor(string name, Color value) => m_Props.SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => m_Props.GetColor(nameID);
        public Color GetColor(string name) => m_Props.GetColor(Shader.PropertyToID(name));
        public bool SetPass(int pass) => true;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        Shader() { }
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    public static class Graphics
    {
        /// <summary>Collected per frame; a frame whose draws differ from the previous frame's reports them.</summary>
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) => Host.s_Draws.Add(string.Format(CultureInfo.InvariantCulture,
            "draw: {0} at ({1:F1}, {2:F1})", mesh ? mesh.name : "", matrix.m03, matrix.m13));
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
