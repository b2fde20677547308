/*
 * Marks a 2D point at this transform's x/y plus Offset and draws it as a gizmo. The gizmo is a
 * sphere with a cross through it at the transform's z. When the object is selected, it also
 * outlines the parent's BoxCollider. Optionally, it draws every other LocalOffset found under the
 * parent.
 */
using UnityEngine;

public class LocalOffset : MonoBehaviour 
{
    /// <summary>
    /// When set, selecting one marker also shows its siblings' markers, so they can be compared.
    /// </summary>
    public bool DisplayAllOffsetsOnParent = false;
    public Vector2      Offset = Vector2.zero;
    public Color        GizmoColor = Color.white;

    /// <summary>
    /// Rotation and scale are ignored. With the transform at (100, 50) and Offset (10, -5), the
    /// result is (110, 45).
    /// </summary>
    public Vector2 WorldPosition
    {
        get
        {
            var currentItemPosition = this.transform.position;
            var currentItemPosition2D = new Vector2(currentItemPosition.x, this.transform.position.y);
            return currentItemPosition2D + this.Offset;
        }
    }           

    static void DrawGizmo(LocalOffset offset)
    {
        var wp = offset.WorldPosition;

        Gizmos.color = offset.GizmoColor;
        
        // A sphere of radius 10 is crossed by lines reaching 15 units each side, so the arms stick
        // out past the sphere.
        Gizmos.DrawWireSphere(new Vector3(wp.x, wp.y, offset.transform.position.z), 10f);
        float off = 15f;
        Gizmos.DrawLine(new Vector3(wp.x - off, wp.y, offset.transform.position.z), new Vector3(wp.x + off, wp.y, offset.transform.position.z));
        Gizmos.DrawLine(new Vector3(wp.x, wp.y - off, offset.transform.position.z), new Vector3(wp.x, wp.y + off, offset.transform.position.z));
    }

    void OnDrawGizmosSelected() 
	{
        DrawGizmo(this);
        
        var parent = this.transform.parent;
        if (parent != null)
        {
            Gizmos.color = Color.green;
            
            // Отрисовка охватывающего параллелепипеда родителя
            if (parent.collider != null)
            {
                BoxCollider c = parent.collider as BoxCollider;
                if (c != null)
                {
                    // The box is drawn around the collider's world centre and rotated like the
                    // parent with unit scale, so c.size is used unscaled.
                    Gizmos.matrix = Matrix4x4.TRS(c.bounds.center, parent.rotation, Vector3.one);
                    Gizmos.DrawWireCube(Vector3.zero, c.size);
                    // The matrix is reset so that the marker gizmos drawn afterwards are not
                    // transformed.
                    Gizmos.matrix = Matrix4x4.identity;
                }
            }
            
            // Отрисовка остальных смещений родительского объекта
            if (DisplayAllOffsetsOnParent)
            {
                // GetComponentsInChildren searches the parent and all its descendants, which
                // includes this component; that is why it is skipped below.
                var allOffsets = parent.gameObject.GetComponentsInChildren<LocalOffset>();
                foreach (var offset in allOffsets)
                {
                    if (offset == this) // Позиция текущего объекта уже отрисована
                        continue;
                    DrawGizmo(offset);
                }
            }
        }
    }
}
