/*
 * Maps named animation events to EventPoints: ANIMATION_EVENT raises the entry whose EventName
 * matches its argument, and the entries are listed as event point descriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


[ComponentDescription(Name = "Animation Events")]
public class CAnimationEvents : ComponentBase, IEventsProvider
{
    [Serializable]
    public class EventEntry
    {
        public EventPoint OnEvent = new EventPoint();

        public string EventName = string.Empty;

        public bool IsValid = true;
    }

    public const string FuncName = "ANIMATION_EVENT";

    public List<EventEntry> EventEntries = new List<EventEntry>();


    IList<EventPointDesc> IEventsProvider.EventPoints
    {
        get
        {
            var eventPoints = new List<EventPointDesc>();
            EventEntries.ForEach( entry => {
                eventPoints.Add( new EventPointDesc {
                    EventPoint = entry.OnEvent,
                    Name = entry.IsValid ? entry.EventName : string.Format( "{0}:invalid", entry.EventName ) } );
            } );
            return eventPoints;
        }
    }

    public void ANIMATION_EVENT( string eventName )
    {
        // Only the first entry with a matching name is raised; no match does nothing.
        var eventEntry = EventEntries.Find( (e) => e.EventName == eventName );
        if ( eventEntry != null )
            eventEntry.OnEvent.Raise( gameObject );
    }
}
