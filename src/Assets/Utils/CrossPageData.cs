using System.Collections.Generic;

/// <summary>
/// Values that are kept across level loads
/// </summary>
public static class CrossPageData
{
    private static Dictionary<string, object> m_data = new Dictionary<string, object>();

    public static void SetData(string key, object value)
    {
        m_data[key] = value;
    }

    /// <summary>
    /// Takes the value out (null if there is none): it is read once
    /// </summary>
    public static object TakeData(string key)
    {
        object value;
        if (m_data.TryGetValue(key, out value))
        {
            m_data.Remove(key);
        }
        return value;
    }
}
