// Stand-in for UnityEngine (Unity 4 API): Mesh, MeshFilter and the renderers. A mesh keeps the arrays it is given and
// its bounds; a renderer's bounds are its mesh's bounds in world space; nothing is drawn.
namespace UnityEngine
{
    public partial class Component
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    public partial class GameObject
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Bounds bounds;

        public Vector3[] vertices
        {
            get { return m_vertices; }
            set { m_vertices = value ?? new Vector3[0]; RecalculateBounds(); }
        }

        /// <summary>In Unity 4 the second texture coordinate set has both names.</summary>
        public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            triangles = new int[0];
            normals = new Vector3[0];
            uv = uv2 = new Vector2[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = m_vertices[0], max = m_vertices[0];
            foreach (var v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        internal Mesh Copy()
        {
            var copy = (Mesh)MemberwiseClone();
            copy.name = name + " Instance";
            return copy;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [System.NonSerialized] bool m_own;

        /// <summary>As in Unity, the first read gives this filter its own copy of a shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_own)
                {
                    sharedMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
                    m_own = true;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; m_own = true; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial;
        [System.NonSerialized] bool m_own;

        /// <summary>As in Unity, the first read gives this renderer its own copy of a shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_own && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    m_own = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; m_own = true; }
        }

        internal virtual Bounds LocalBounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds();
            }
        }

        /// <summary>The local bounds (of the mesh) in world space, an axis-aligned box.</summary>
        public Bounds bounds { get { return ToWorld(transform, LocalBounds); } }

        /// <summary>The axis-aligned world box around a local box of a transform.</summary>
        internal static Bounds ToWorld(Transform transform, Bounds local)
        {
            var m = transform.localToWorldMatrix;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                var p = m.MultiplyPoint(local.center + Vector3.Scale(local.extents,
                    new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                min = i == 0 ? p : Vector3.Min(min, p);
                max = i == 0 ? p : Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];
        public float startWidth, endWidth;
        public Color startColor = Color.white, endColor = Color.white;

        public void SetVertexCount(int count) { System.Array.Resize(ref m_positions, count); }
        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }
}
