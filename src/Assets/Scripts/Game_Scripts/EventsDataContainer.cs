using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable storage of component event points by their unique ids
/// </summary>
[Serializable]
public class EventsDataContainer
{
    public List<EventPointDesc> Events = new List<EventPointDesc>();

    /// <summary>
    /// Raise event point with passed unique id
    /// </summary>
    public void RaiseEvent(GameObject sender, string eventUID)
    {
        EventPointDesc desc = Events.Find(e => e.Name == eventUID);
        if (desc != null && desc.EventPoint != null)
            desc.EventPoint.Raise(sender);
    }
}
