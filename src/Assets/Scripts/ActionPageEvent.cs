/*
 * Broadcasts a PageCalls.RaiseEvent carrying EventUid through GEvents; neither the sender nor a
 * target object is used.
 */
using UnityEngine;

[ComponentDescription(Name="Page Event", TargetUnused = true)]
public class ActionPageEvent : ActionBase {

    public string EventUid = string.Empty;

    protected override void DoActionImpl(GameObject sender) {
        var ev = new PageCalls.RaiseEvent() {
            EventUid = EventUid,
        };
        GEvents.ActionEvent<PageCalls.RaiseEvent>.Call(ev);
    }
}
