// Stand-in for UnityEngine (Unity 4 API): GL, GUILayout and Gizmos; nothing is drawn.
namespace UnityEngine
{
    public sealed class GL
    {
        public const int LINES = 1;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Vertex(Vector3 v) { }
        public static void LoadPixelMatrix() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
    }

    public sealed class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Box(string text) { }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Starts as an all-zero matrix in this stub, while Unity starts Gizmos.matrix as the
        /// identity matrix.
        /// </summary>
        public static Matrix4x4 matrix { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
