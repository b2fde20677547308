/*
 * Defines a PlaneWidth by PlaneLength rectangle, centered on this transform and spanning its local
 * X and Z, on the plane whose normal is its up vector. TouchPlane casts a screen point onto it and
 * reports the hit as a world point and as normalized coordinates, where 0 to 1 covers the
 * rectangle. Other methods convert world points to and from these coordinates, read the normalized
 * Z as virtual depth, and project transforms onto the plane. OnDrawGizmos draws the rectangle as a
 * grid.
 */
using System;
using UnityEngine;

public class VirtualPlane : MonoBehaviour
{
    [Serializable]
    public class EditorSettings
    {
        public bool Draw = true;
        public Color Color = Color.white;
        public float CellSize = 25f;
    }

    /// <summary>
    /// VirtualDepth is -1 unless the hit is inside the rectangle. NormalizedPosition is (-1, -1)
    /// for a hit outside it and stays zero when the plane is missed.
    /// </summary>
    public class TouchPlaneResult
    {
        public bool IsTouched;
        public bool InRegion;
        public Vector3 WorldPosition;
        public Vector2 NormalizedPosition;

        public Ray TouchRay;
        public float VirtualDepth;
    }

    public EditorSettings EditorSetup = new EditorSettings();

	public float PlaneWidth = 1000f;
    public float PlaneLength = 1000f;

    public Plane TouchingPlane
    {
        get
        {
            return new Plane(transform.up, transform.position);
        }
    }

    public TouchPlaneResult TouchPlane(Vector2 screenPos)
    {
        var camera = Camera.main;
        // The ray starts at the near clip plane under the screen point and runs along the camera's
        // forward axis, not through the eye, so picking behaves like an orthographic projection.
        var cameraPosition = (Vector3) screenPos;

        cameraPosition.z = camera.nearClipPlane;

        var worldCameraPoint = camera.ScreenToWorldPoint(cameraPosition);
        var direction = camera.transform.forward;

        var ray = new Ray(worldCameraPoint, direction);

        var result = new TouchPlaneResult()
        {
            TouchRay = ray,
            VirtualDepth = -1f
        };

        float enter = 0f;
        result.IsTouched = TouchingPlane.Raycast(ray, out enter);

        if (result.IsTouched)
        {
            result.WorldPosition = worldCameraPoint + direction*enter;
            var posInPlaneSpace = transform.worldToLocalMatrix.MultiplyPoint(result.WorldPosition);

            // Local Y is ignored. For example, with PlaneLength 1000, a local z of 250 gives
            // VirtualDepth (250 + 500) / 1000 = 0.75.
            result.InRegion = Mathf.Abs(posInPlaneSpace.x) <= PlaneWidth/2f && Mathf.Abs(posInPlaneSpace.z) <= PlaneLength/2f;
            if(result.InRegion)
            {
                result.VirtualDepth = (posInPlaneSpace.z + PlaneLength / 2f) / PlaneLength;
                result.NormalizedPosition = new Vector2((posInPlaneSpace.x + PlaneWidth / 2f) / PlaneWidth, result.VirtualDepth);
            }
            else
            {                
                result.VirtualDepth = -1f;
                result.NormalizedPosition = new Vector2(-1f, -1f);
            }
        }

        return result;
    }

    public Vector3 NormalizedToWorldPoint(Vector2 point)
    {          
        // (point * 2 - 1) * 0.5 equals point - 0.5, so 0..1 maps onto the centered plane extents.
        // This inverts WorldToNormalizedPoint for points lying on the plane.
        var normalized = (point*2f - Vector2.one)*.5f; 
        var planePos = new Vector3(normalized.x*PlaneWidth, 0f, normalized.y*PlaneLength);
        return transform.localToWorldMatrix.MultiplyPoint(planePos);
    }

    public Vector2 WorldToNormalizedPoint(Vector3 worldPoint)
    {
        // Values are not clamped, so points outside the rectangle give coordinates below 0 or
        // above 1.
        var planePos = transform.worldToLocalMatrix.MultiplyPoint(worldPoint);
        var planeY = planePos.z;
        var planeX = planePos.x;
        var halfH = PlaneLength / 2f;
        var halfW = PlaneWidth / 2f;
        return new Vector2((planeX + halfW) / PlaneWidth, (planeY + halfH) / PlaneLength);
    }

    /// <summary>
    /// Matches the Y of WorldToNormalizedPoint: with length 1000, local z -500 gives 0 and local z
    /// 500 gives 1.
    /// </summary>
    public float GetVirtualDepth(Vector3 planeWorldPoint)
    {
        var planePos = transform.worldToLocalMatrix.MultiplyPoint(planeWorldPoint);        
        var planeY = planePos.z;        
        var halfH = PlaneLength / 2f;        
        return (planeY + halfH) / PlaneLength;        
    }

    public bool ProjectTransformXY(Transform t, out Vector3 pointOnPlane)
    {
        return ProjectTransform(t, t.forward, out pointOnPlane);
    }

    public bool ProjectTransformXZ(Transform t, out Vector3 pointOnPlane)
    {
        return ProjectTransform(t, t.up, out pointOnPlane);
    }

    /// <summary>
    /// Casts both ways along vec and takes the nearer hit, so the plane is found whether it lies in
    /// front of or behind the transform. Returns false with a zero point when neither ray hits, as
    /// when vec is parallel to the plane.
    /// </summary>
    public bool ProjectTransform(Transform t, Vector3 vec, out Vector3 pointOnPlane)
    {
        pointOnPlane = Vector3.zero;

        var p = TouchingPlane;
        var origin = t.position;
        var dir = vec;
        var backDir = -vec;

        float forwardEnter = 0, backwardEnter = 0;
        var forwardHit = p.Raycast(new Ray(origin, dir), out forwardEnter);
        var backwardHit = p.Raycast(new Ray(origin, backDir), out backwardEnter);
        
        if (!forwardHit && !backwardHit) 
            return false;
        
        float enter = 0;

        Vector3 hitDirection;

        if (!backwardHit)
        {                                
            enter = forwardEnter;
            hitDirection = dir;
        }
        else if (!forwardHit)
        {                                
            enter = backwardEnter;
            hitDirection = backDir;
        }
        else if (forwardEnter < backwardEnter)
        {
            enter = forwardEnter;
            hitDirection = dir;
        }
        else
        {
            enter = backwardEnter;
            hitDirection = backDir;
        }

        pointOnPlane = origin + hitDirection*enter;

        return true;
    }

    public static void DrawPlaneGrid(VirtualPlane plane, Action<Vector3, Vector3> drawLine)
    {
        var setup = plane.EditorSetup;

        // Rounding up adds a line past the edge when the size is not a multiple of CellSize. For
        // example, width 1000 with cell size 30 gives 34 cells and 35 lines, the last at local x
        // 520.
        int xCount = Mathf.CeilToInt(plane.PlaneWidth / setup.CellSize);
        int zCount = Mathf.CeilToInt(plane.PlaneLength / setup.CellSize);

        var xStart = -plane.PlaneWidth / 2f;
        var xEnd = plane.PlaneWidth / 2f;

        var zStart = -plane.PlaneLength/2f;
        var zEnd = plane.PlaneLength/2f;

        var z = zStart;
        // Lines are produced in plane-local coordinates, so drawLine or its matrix must map them
        // to world space.
        for (int i = 0; i <= zCount; i++)
        {            
            
            drawLine(new Vector3(xStart, 0f, z), new Vector3(xEnd, 0f, z));
            z += setup.CellSize;
        }

        var x = xStart;
        for (int i = 0; i <= xCount; i++)
        {                        
            drawLine(new Vector3(x, 0f, zStart), new Vector3(x, 0f, zEnd));            
            x += setup.CellSize;
        }
    }

    private void OnDrawGizmos()
    {
        if (!EditorSetup.Draw) return;                
        
        Gizmos.color = EditorSetup.Color;                        
        // The matrix has no scale, so the grid is drawn at PlaneWidth by PlaneLength in world
        // units.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

        DrawPlaneGrid(this, Gizmos.DrawLine);        
    }
}
