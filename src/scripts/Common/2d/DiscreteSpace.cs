/*
 * Splits the area seen by the main camera into a grid of equal rectangles and turns each rectangle
 * into a cell object built by a caller-supplied factory. GenerateCells checks the space type, and
 * only UniformDiscreteSpace is handled. Its cell width and height drive BuildUniformSpaceCells,
 * which walks rows from the minimum y of the camera bounds. The camera bounds use a fixed aspect
 * ratio, not the screen's.
 */
using System.Collections.Generic;

using UnityEngine;


public static class DiscreteSpaceUtils
{
    public static Bounds GetDefaultCameraBounds(Camera cam)
    {
        float near = cam.transform.position.z + cam.nearClipPlane;
        float far  = cam.transform.position.z + cam.farClipPlane;

        // The width always follows a 4:3 ratio. For example, orthographicSize 5 gives height 10
        // and width 13.33.
        float aspectRatio = 4f/3f;
        float height = cam.orthographicSize * 2f;
        float width = aspectRatio * height;

        // The centre is moved along z by half the span between the near and far clip planes.
        Vector3 camBoundsOrigin = cam.transform.position + new Vector3(0f, 0f, (far - near)/2f);

        return new Bounds( camBoundsOrigin, new Vector3(width, height, Mathf.Abs(far - near) ) );
    }

    public static List<T> GenerateCells<T>(DiscreteSpace space, System.Func<Rect, T> cellFactory)
    {
        List<T> cells = new List<T>();
        // Any other DiscreteSpace subclass throws ArgumentException.
        if (space is UniformDiscreteSpace)
        {
            foreach(var r in BuildUniformSpaceCells(space as UniformDiscreteSpace))
                cells.Add( cellFactory(r) );
        }
        else
            throw new System.ArgumentException("Unsupported space type");
        return cells;
    }

    static IEnumerable<Rect> BuildUniformSpaceCells(UniformDiscreteSpace uniformSpace)
    {
        Bounds worldBounds = GetDefaultCameraBounds(Camera.main);

        // Rounding up keeps a partial cell at the edge. For example, width 13.33 with cell width 2
        // gives 7 columns covering 14 units, overshooting the bounds.
        int cellsXCount = Mathf.CeilToInt(worldBounds.size.x / uniformSpace.UniformCellWidth);
        int cellsYCount = Mathf.CeilToInt(worldBounds.size.y / uniformSpace.UniformCellHeight);
        float top = worldBounds.min.y;

        // Cells are yielded row by row, with x increasing inside each row and y increasing between
        // rows.
        for (int j = 0; j < cellsYCount; ++j)
        {
            float left = worldBounds.min.x;

            for (int i = 0; i < cellsXCount; ++i)
            {
                Rect r = new Rect(left, top, uniformSpace.UniformCellWidth, uniformSpace.UniformCellHeight);
                left += uniformSpace.UniformCellWidth;
                yield return r;
            }
            top += uniformSpace.UniformCellHeight;
        }

    }
}

public abstract class DiscreteSpace
{
}

public class UniformDiscreteSpace : DiscreteSpace
{
    public float UniformCellWidth;
    public float UniformCellHeight;
}
