/*
 * Turns the global ItemTouched and ReturnItem action events into this component's event points,
 * passing the event's Item object as context. Both events are declared with HandlerRequirement
 * NotRequired, and both handlers are marked with GEvents.EventHandler.
 */
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
[ComponentDescription( Name = "Items Manager", 
                       TargetUnused = true)]
public class CItemsManager : ComponentBase
{
    #region GEvents

    [GEvents.EventDescription(HandlerRequirement=GEvents.HandlerRequirementType.NotRequired)]
    public class ItemTouched : GEvents.ActionEvent<ItemTouched>
    {
        public GameObject Item;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class ReturnItem : GEvents.ActionEvent<ReturnItem>
    {
        public GameObject Item;
    }

    #endregion

    #region Event Points

    public EventPoint OnItemTouched = new EventPoint();
    public EventPoint OnItemReturn = new EventPoint();

    #endregion

    #region Event Handlers

    [GEvents.EventHandler]
    void HandleItemTouched(ItemTouched ev)
    {
        OnItemTouched.Raise(ev.Item);
    }

    [GEvents.EventHandler]
    void HandleReturnItem(ReturnItem ev)
    {
        OnItemReturn.Raise(ev.Item);
    }
    #endregion
}
