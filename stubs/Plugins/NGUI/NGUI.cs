// Stand-in for NGUI 3.x (Tasharen, UI widgets): UIRoot, widgets, UIPanel, UIButton, UIEventListener, UIScrollBar and NGUITools hold their values; nothing is drawn. UICamera is in UICamera.cs.
using UnityEngine;

/// <summary>
/// Unlike NGUI's UIRoot, this does not rescale its transform from manualHeight.
/// </summary>
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public class UIScrollBar : MonoBehaviour
{
    public float alpha = 1f;
    /// <summary>
    /// Unlike NGUI, value is not clamped to 0-1 and setting it notifies nobody.
    /// </summary>
    public float value;
    public float barSize = 1f;
}

public class UIButton : MonoBehaviour
{
    // As NGUI: a button is enabled while its collider is, so a disabled button gets no clicks.
    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
            }
        }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}

public static class NGUITools
{
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }
}
