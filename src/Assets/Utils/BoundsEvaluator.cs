using UnityEngine;

public static class BoundsEvaluator
{
    /// <summary>
    /// The bounds of the object's renderers and its children's (a point at its position if there are none)
    /// </summary>
    public static Bounds GetBounds(GameObject go)
    {
        var renderers = go.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            return new Bounds(go.transform.position, Vector3.zero);
        }
        // Starting from the first renderer, not an empty Bounds, keeps the origin out of the
        // result. Encapsulating it again in the loop changes nothing.
        var bounds = renderers[0].bounds;
        foreach (var r in renderers)
        {
            bounds.Encapsulate(r.bounds);
        }
        return bounds;
    }

    /// <summary>
    /// The world box that the orthographic camera sees
    /// </summary>
    public static Bounds GetOrthoCameraBounds(Camera camera)
    {
        var t = camera.transform;
        float height = camera.orthographicSize * 2f;
        float depth = camera.farClipPlane - camera.nearClipPlane;
        // The centre is halfway between the near and far planes. With near 0.3 and far 1000 it
        // lies 500.15 ahead. With size 5 and aspect 1.5 the box is 10 high and 15 wide.
        var center = t.position + t.forward * (camera.nearClipPlane + depth / 2f);
        // Bounds are axis-aligned, so the box matches the view only while the camera is not
        // rotated.
        return new Bounds(center, new Vector3(height * camera.aspect, height, depth));
    }
}
