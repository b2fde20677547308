using UnityEngine;

// One modal window at a time. A secondary window (the parental gate) opens over it, and no window opens meanwhile.
public class OpenedWindowManager : Singleton<OpenedWindowManager>
{
    private object m_secondary;

    public object CurrentWindow { get; private set; }

    // force: the user asked for this window, it opens over the current one.
    public bool OpenWindow(object window, bool force = false)
    {
        if (m_secondary != null || (IsOpen(CurrentWindow) && CurrentWindow != window && !force))
        {
            return false;
        }
        CurrentWindow = window;
        return true;
    }

    public void CloseWindow(object window)
    {
        if (CurrentWindow == window)
        {
            CurrentWindow = null;
        }
    }

    public void OpenSecondary(object window)
    {
        m_secondary = window;
    }

    public void CloseSecondary(object window)
    {
        if (m_secondary == window)
        {
            m_secondary = null;
        }
    }

    private static bool IsOpen(object window)
    {
        return window is Object ? (Object)window != null : window != null;
    }
}
