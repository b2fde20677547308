/*
 * Forwards touch began, update and end events to the ITouchHelper component on
 * TouchInterfaceObject. The component is looked up again on every event, so the receiver can be
 * swapped at runtime.
 */
using UnityEngine;
using static GEvents;

[ComponentDescription(Name = "Touch Helper Component")]
[RequireComponent(typeof(AutoSubscriber))]
public class CTouchHelper : ComponentBase
{
    public GameObject TouchInterfaceObject;

    [EventHandler]
    void OnTouchBegan(InputEvents.TouchBegan ev) { ((ITouchHelper)TouchInterfaceObject.GetComponent(typeof(ITouchHelper))).OnTouchBegan(ev); }
    [EventHandler]
    void OnTouchUpdate(InputEvents.TouchUpdated ev) { ((ITouchHelper)TouchInterfaceObject.GetComponent(typeof(ITouchHelper))).OnTouchUpdate(ev); }
    [EventHandler]
    void OnTouchEnd(InputEvents.TouchEnded ev) { ((ITouchHelper)TouchInterfaceObject.GetComponent(typeof(ITouchHelper))).OnTouchEnd(ev); }
}
