/*
 * Holds rectangles in world x/y that can be projected to screen space and tested for overlap with
 * a screen rectangle. When the object is selected in the editor, it draws them as gizmos.
 * InputRoot declares no members.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputRoot : MonoBehaviour
{
	
}


public class InputRegions : MonoBehaviour
{
    [Serializable]
    public class Region
    {
        public bool DrawInEditor = false;
        public Vector2 MinPos = Vector2.zero;
        public Vector2 MaxPos = Vector2.zero;
        public Color EditorColor = Color.green;

        public Rect GetScreenRect(Camera cam)
        {
            // Both corners are projected at a depth just past the camera's far clip distance,
            // measured from the camera's z.
            Vector3 screenMin = cam.WorldToScreenPoint(new Vector3(MinPos.x, MinPos.y, cam.transform.position.z + cam.farClipPlane + 0.1f));
            Vector3 screenMax = cam.WorldToScreenPoint(new Vector3(MaxPos.x, MaxPos.y, cam.transform.position.z + cam.farClipPlane + 0.1f));

            // Width and height are Max minus Min, so they come out negative when Max lies left of
            // or below Min on screen.
            return new Rect(screenMin.x, screenMin.y, screenMax.x - screenMin.x, screenMax.y - screenMin.y);
        }
    }

    public List<Region> Regions = new List<Region>();

    public bool UseIt = true;

    /// <summary>
    /// Returns true as soon as any region overlaps; an empty list gives false. UseIt is not read
    /// here.
    /// </summary>
    public bool IsOverlapped(Camera cam, Rect screenRect)
    {
        foreach (var region in Regions)
        {
            if (MathUtils.RectanglesIsOverlap(region.GetScreenRect(cam), screenRect))
            {
                return true;
            }
        }

        return false;
    }

    private void OnDrawGizmosSelected()
    {
        if (!UseIt) return;

        Regions.ForEach((region) =>
            {
                if (region.DrawInEditor)
                {
                    Rect rect = new Rect(region.MinPos.x, region.MinPos.y, region.MaxPos.x - region.MinPos.x, region.MaxPos.y - region.MinPos.y);
                    Color col = region.EditorColor;
                    Gizmos.color = col;
                    Gizmos.DrawWireCube(new Vector3(rect.center.x, rect.center.y, transform.position.z), new Vector3(rect.width, rect.height, 2));

                    // Draws a wire outline at full colour, then a filled box at 0.25 alpha, both 2
                    // units deep at this object's z.
                    col.a = 0.25f;
                    Gizmos.color = col;
                    Gizmos.DrawCube(new Vector3(rect.center.x, rect.center.y, transform.position.z), new Vector3(rect.width, rect.height, 2));
                }
            });
    }

}
