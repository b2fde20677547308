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
}
