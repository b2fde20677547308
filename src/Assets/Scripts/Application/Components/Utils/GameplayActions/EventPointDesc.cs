using UnityEngine;

/// <summary>
/// A wrapper for eventpoint storage while using catalog
/// </summary>
public class EventPointDesc
{
    /// <summary>
    /// Event point name
    /// </summary>
    public string Name;

    /// <summary>
    /// Event point storage
    /// </summary>
    public EventPoint EventPoint;
}
