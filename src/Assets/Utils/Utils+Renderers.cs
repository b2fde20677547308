/*
 * Reads and sets the tint of an object and its children across exSprite, SmoothMoves.Sprite and
 * plain renderers whose material has a colour property, and fits a default box collider to the
 * renderers. GetColor and SetColor share GetColorName to pick the shader property. SetColor skips
 * renderers that carry a sprite component, so those objects get their colour only through the
 * sprite's own setter.
 */
using System;
using UnityEngine;

public static partial class Utils
{
    /// <summary>
    /// The tint of the object's sprites or renderers
    /// </summary>
    public static Color GetColor(this GameObject go)
    {
        var sprite = go.GetComponentInChildren<exSprite>();
        if (sprite != null)
        {
            return sprite.color;
        }
        var smSprite = go.GetComponentInChildren<SmoothMoves.Sprite>();
        if (smSprite != null)
        {
            return smSprite.color;
        }
        // Falls back to the first child renderer whose material has a known colour property; with
        // none, the result is white.
        foreach (var r in go.GetComponentsInChildren<Renderer>())
        {
            var colorName = GetColorName(r.material);
            if (!string.IsNullOrEmpty(colorName))
            {
                return r.material.GetColor(colorName);
            }
        }
        return Color.white;
    }

    /// <summary>
    /// Tints the object's sprites and renderers
    /// </summary>
    public static void SetColor(this GameObject go, Color color)
    {
        foreach (var r in go.GetComponentsInChildren<Renderer>())
        {
            if (r.GetComponent<exSprite>() == null && r.GetComponent<SmoothMoves.Sprite>() == null)
            {
                var colorName = GetColorName(r.material);
                if (!string.IsNullOrEmpty(colorName))
                {
                    r.material.SetColor(colorName, color);
                }
            }
        }
        foreach (var sprite in go.GetComponentsInChildren<exSprite>())
        {
            sprite.color = color;
        }
        foreach (var smSprite in go.GetComponentsInChildren<SmoothMoves.Sprite>())
        {
            smSprite.SetColor(color);
        }
    }

    /// <summary>
    /// The colour property the material's shader has, or empty
    /// </summary>
    public static string GetColorName(Material material)
    {
        // _Color is checked before _TintColor, so a shader with both is read and written through
        // _Color.
        foreach (var name in new[] { "_Color", "_TintColor" })
        {
            if (material.HasProperty(name))
            {
                return name;
            }
        }
        return string.Empty;
    }

    public static Action<Color> SetColor_Action(GameObject go)
    {
        return color => SetColor(go, color);
    }

    /// <summary>
    /// Gives an object without a collider a box that fits its renderers, so it can be touched
    /// </summary>
    public static void SetupDefaultCollider(GameObject go)
    {
        if (go.collider != null)
        {
            return;
        }
        var box = go.AddComponent<BoxCollider>();
        // Without renderers the box keeps its default size.
        if (go.GetComponentInChildren<Renderer>() == null)
        {
            return;
        }
        var bounds = BoundsEvaluator.GetBounds(go);
        var t = go.transform;
        // The bounds are turned into the object's local space, the space of the box's center and
        // size; for example, world bounds from (0,0,0) to (2,4,0) on an unrotated, unscaled object
        // at (1,1,0) give center (0,1,0) and size (2,4,0).
        var min = t.InverseTransformPoint(bounds.min);
        var max = t.InverseTransformPoint(bounds.max);
        box.center = (min + max) * 0.5f;
        // Abs keeps the size positive when rotation or negative scale puts the local max below the
        // min.
        box.size = new Vector3(Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y), Mathf.Abs(max.z - min.z));
    }
}
