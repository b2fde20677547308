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

    public static Action<Color> SetColor_Action(GameObject go)
    {
        return color => SetColor(go, color);
    }
}
