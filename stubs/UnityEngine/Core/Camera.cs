// Stand-in for UnityEngine (Unity 4 API): Camera, its screen/viewport/world maths (it looks along its +Z); Render draws nothing.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public partial class Component
    {
        public Camera camera { get { return GetComponent<Camera>(); } }
    }

    public partial class GameObject
    {
        public Camera camera { get { return GetComponent<Camera>(); } }
    }

    public partial class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }

        // Unity 3/4 names.
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType(typeof(Camera)))
                    if (cam.enabled && cam.tag == "MainCamera") return cam;
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }

        // The viewport rect in pixels of the screen (or of the target texture).
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        /// <summary>
        /// Read-only here, always pixel width over pixel height; Unity's aspect can also be set.
        /// </summary>
        public float aspect { get { return pixelWidth / pixelHeight; } }

        /// <summary>
        /// Draws nothing and fills no target texture, where Unity renders the camera's view at
        /// once.
        /// </summary>
        public void Render() { }

        public void CopyFrom(Camera other)
        {
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; rect = other.rect; depth = other.depth;
            cullingMask = other.cullingMask; backgroundColor = other.backgroundColor; clearFlags = other.clearFlags; targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        // Half the view's size at `distance` in front of the camera.
        Vector2 HalfSize(float distance)
        {
            float h = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 half = HalfSize(v.z);
            Vector3 local = new Vector3((v.x * 2f - 1f) * half.x, (v.y * 2f - 1f) * half.y, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfSize(local.z);
            return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect;
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        // From the near plane, along the view (orthographic) or away from the camera's position (perspective).
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }
}
