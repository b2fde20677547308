using System;

/// <summary>
/// Calls to the page's named events (Page.Events)
/// </summary>
public static class PageCalls
{
    /// <summary>
    /// Raise the named page event
    /// </summary>
    public class RaiseEvent : GEvents.ActionEvent<RaiseEvent>
    {
        public string EventUid = string.Empty;
    }

    /// <summary>
    /// Call the handler with the event's name each time the named page event is raised
    /// </summary>
    public class SubscribeToEvent : GEvents.ActionEvent<SubscribeToEvent>
    {
        public string EventUid = string.Empty;
        public Action<string> Handler;
    }
}
