/*
 * Passes NGUI drag callbacks from an icon to the nearest UIOtherGamesPanel above it, so dragging
 * any icon scrolls the strip. Nothing is passed on while IsEnabled is false.
 */
using UnityEngine;

public class UIOtherGameIcon : MonoBehaviour
{
    public bool IsEnabled = false;
    UIOtherGamesPanel m_panel;

    UIOtherGamesPanel GetPanel()
    {
        if (m_panel == null)
        {
            // Looked up on first use and then cached.
            m_panel = NGUITools.FindInParents<UIOtherGamesPanel>(gameObject);
        }
        return m_panel;
    }

    void OnDragStart()
    {
        if (IsEnabled)
        {
            GetPanel().DragStart();
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (IsEnabled)
        {
            GetPanel().UpdateDrag(delta);
        }
    }

    void OnDragEnd()
    {
        if (IsEnabled)
        {
            GetPanel().DragEnd();
        }
    }
}
