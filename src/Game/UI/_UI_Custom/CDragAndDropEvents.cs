/*
 * Raises OnStart, OnPerform and OnStop when the drag start, perform and stop messages arrive, and
 * lists the three as named event points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ComponentDescription(Name = "Drag'n'Drop Events")]
public class CDragAndDropEvents : ComponentBase, IEventsProvider
{
    public EventPoint OnStart = new EventPoint();
   
    public EventPoint OnStop = new EventPoint();
   
    public EventPoint OnPerform = new EventPoint();


    IList<EventPointDesc> IEventsProvider.EventPoints
    {
        get
        {
            var eventPoints = new List<EventPointDesc>();
            eventPoints.Add( new EventPointDesc { Name = "Drag Start", EventPoint = OnStart } );
            eventPoints.Add( new EventPointDesc { Name = "Drag Perform", EventPoint = OnPerform } );
            eventPoints.Add( new EventPointDesc { Name = "Drag Stop", EventPoint = OnStop } );
            return eventPoints;
        }
    }

    /// <summary>
    /// Private, so it is reached by name through Unity messaging.
    /// </summary>
    private void OnDragStart()
    {
        OnStart.Raise( gameObject );
    }

    private void OnDragStop()
    {
        OnStop.Raise( gameObject );
    }

    /// <summary>
    /// The drag destination is ignored; only the host object is passed on.
    /// </summary>
    private void OnDragPerform( IDragDestination dragDestination )
    {
        OnPerform.Raise( gameObject );
    }
}
