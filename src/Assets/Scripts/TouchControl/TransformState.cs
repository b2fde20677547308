/*
 * Splits a TRS matrix into position, rotation and scale, keeping the matrix as well.
 */
using UnityEngine;

/// <summary>
/// Position, rotation and scale of a TRS matrix
/// </summary>
public class TransformState
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
    public Matrix4x4 matrix;

    public TransformState(Matrix4x4 m)
    {
        matrix = m;
        position = m.GetColumn(3);
        Vector3 right = m.GetColumn(0);
        Vector3 up = m.GetColumn(1);
        Vector3 forward = m.GetColumn(2);
        // Column lengths are never negative, so a mirrored axis comes out with positive scale.
        scale = new Vector3(right.magnitude, up.magnitude, forward.magnitude);
        // The rotation follows the forward and up columns; the right column is not used.
        rotation = Quaternion.LookRotation(forward, up);
    }
}
