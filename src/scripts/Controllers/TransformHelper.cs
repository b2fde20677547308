/*
 * Accumulates screen-space moves, turns and uniform scales in one matrix. Each step is multiplied
 * on the left, so it applies after all the earlier ones. Turns and scales pivot on a screen point:
 * the point is shifted to the origin, the step is applied, and the point is shifted back.
 */
using UnityEngine;

/// <summary>
/// Accumulates screen space moves, turns and uniform scales in a matrix
/// </summary>
public class TransformHelper
{
    private Matrix4x4 m_matrix = Matrix4x4.identity;

    public Matrix4x4 Matrix
    {
        get { return m_matrix; }
        set { m_matrix = value; }
    }

    public void ScreenSpaceOffset(Vector2 offset)
    {
        m_matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one) * m_matrix;
    }

    public void RotateAroundScreenPoint(Vector2 center, float angle)
    {
        AroundScreenPoint(center, Quaternion.Euler(0f, 0f, angle), Vector3.one);
    }

    public void UniformScaleAtScreenPoint(Vector2 center, float factor)
    {
        AroundScreenPoint(center, Quaternion.identity, new Vector3(factor, factor, factor));
    }

    private void AroundScreenPoint(Vector2 center, Quaternion rotation, Vector3 scale)
    {
        var toCenter = Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one);
        var fromCenter = Matrix4x4.TRS(center, Quaternion.identity, Vector3.one);
        // Read this product from right to left. With center (10,0) and factor 2, the point (10,0)
        // stays where it is, and (11,0) goes to (1,0), then (2,0), then (12,0).
        m_matrix = fromCenter * Matrix4x4.TRS(Vector3.zero, rotation, scale) * toCenter * m_matrix;
    }
}
