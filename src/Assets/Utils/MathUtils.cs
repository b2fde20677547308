using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Component-wise product
    /// </summary>
    public static Vector3 Mul(Vector3 a, Vector3 b)
    {
        return Vector3.Scale(a, b);
    }

    public static bool RectanglesIsOverlap(Rect a, Rect b)
    {
        return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
    }

    public static Vector2 V2FromV3(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// Signed angle in degrees that turns 'to' into 'from' (counterclockwise is positive)
    /// </summary>
    public static float AngleBetweenXYVectors(Vector2 from, Vector2 to)
    {
        return Mathf.Atan2(to.x * from.y - to.y * from.x, Vector2.Dot(to, from)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// The XY rectangle of the bounds
    /// </summary>
    public static Rect RectFromBounds(Bounds bounds)
    {
        return new Rect(bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y);
    }

    /// <summary>
    /// The XY rectangle that holds the transformed corners of the rectangle
    /// </summary>
    public static Rect TransformRect(Rect rect, Matrix4x4 matrix)
    {
        var p0 = matrix.MultiplyPoint(new Vector3(rect.xMin, rect.yMin, 0f));
        var p1 = matrix.MultiplyPoint(new Vector3(rect.xMax, rect.yMin, 0f));
        var p2 = matrix.MultiplyPoint(new Vector3(rect.xMin, rect.yMax, 0f));
        var p3 = matrix.MultiplyPoint(new Vector3(rect.xMax, rect.yMax, 0f));
        var min = Vector3.Min(Vector3.Min(p0, p1), Vector3.Min(p2, p3));
        var max = Vector3.Max(Vector3.Max(p0, p1), Vector3.Max(p2, p3));
        return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
    }
}
