// Stand-in for UnityEngine (Unity 4 API): colliders and rigidbody. A collider is a box in its object's local space;
// world bounds follow the transform. No simulation: Physics raycasts and trigger checks read these boxes.
namespace UnityEngine
{
    public partial class Component
    {
        public Collider collider { get { return GetComponent<Collider>(); } }
    }

    public partial class GameObject
    {
        public Collider collider { get { return GetComponent<Collider>(); } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The collider's box in local space (center, size).</summary>
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        public Bounds bounds { get { return Renderer.ToWorld(transform, LocalBox); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The capsule's axis: 0 = x, 1 = y, 2 = z.</summary>
        public int direction = 1;

        internal override Bounds LocalBox
        {
            get
            {
                float d = 2 * radius, h = Mathf.Max(height, d);
                return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBox
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = sharedMesh ?? (filter != null ? filter.sharedMesh : null);
                return mesh != null ? mesh.bounds : base.LocalBox;
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }
}
