/*
 * Receives dropped CCollectedItem objects and counts them by UID against the Items list.
 * Collecting an item raises per-drop events. When no uncollected item with that UID remains among
 * the scene's active objects, the matching entry is marked done and its own event fires; once
 * every entry is done, OnAllCollected fires. Items with an unknown or invalid UID are rejected
 * with OnWrongItem. Undoing a collection clears the entry's done flag, and OnAllUnCollected fires
 * when no acceptable item in the scene is still collected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Items collector: get items by Drop FSM and count items by UID's (from host arrays)
/// </summary>
[ComponentDescription(Name = "Items Collector")]
[RequireComponent(typeof(AutoSubscriber))]
public class CItemsCollector : ComponentBase,
                               IDragDestination,
                               IEventsProvider
{
    #region Item Desctiption

    [Serializable]
    public class ItemDesc
    {
        public string ItemUid;

        /// <summary>
        /// Not serialized, so it starts false; it is set only at runtime by CollectItem and cleared
        /// by NotifyUndoCollect.
        /// </summary>
        [NonSerialized]
        bool m_isDone;

        #region Event Points

        public EventPoint OnCollected = new EventPoint();

        #endregion

        #region

        public void SetIsDone()
        {
            m_isDone = true;
        }

        public void UndoDone()
        {
            m_isDone = false;
        }

        public bool IsDone
        {
            get { return m_isDone; }
        }

        #endregion
    };

    #endregion

    #region CollectorEditorState

    [Serializable]
    public class CollectorEditorState
    {
        public bool ItemsFoldIsOpened = false;
    };
    #endregion

    /// <summary>
    /// Editor foldout state only.
    /// </summary>
    [HideInInspector]
    public CollectorEditorState CollectorEdState = new CollectorEditorState();

    /// <summary>
    /// Items to check: one of counters must be filled with proper item UID
    /// to make its count.
    /// </summary>
    public List<ItemDesc> Items = new List<ItemDesc>();

    /// <summary>
    /// Allow to drag items onto collector.
    /// </summary>
    public bool AcceptDraggedItems = true;

    #region Event Points    

    public EventPoint OnAllCollected = new EventPoint();
    public EventPoint OnAnyCollected = new EventPoint();
    public EventPoint OnAnyItemCollected = new EventPoint();
    public EventPoint OnAnyUnCollected = new EventPoint();
    public EventPoint OnAnyItemUnCollected = new EventPoint();
    public EventPoint OnAllUnCollected = new EventPoint();

    public EventPoint OnWrongItem = new EventPoint();
    #endregion

    #region IEventsProvider realization

    IList<EventPointDesc> IEventsProvider.EventPoints
    {
        get
        {
            List<EventPointDesc> eventPoints = new List<EventPointDesc>();

            eventPoints.Add(new EventPointDesc()
            {
                Name = "Wrong Item",
                EventPoint = OnWrongItem
            });

            eventPoints.Add(new EventPointDesc()
            {
                Name = "Any Collected",
                EventPoint = OnAnyCollected
            });

            eventPoints.Add(new EventPointDesc()
            {
                Name = "Any Collected (for item)",
                EventPoint = OnAnyItemCollected
            });

            eventPoints.Add(new EventPointDesc()
            {
                Name = "Any UnCollected",
                EventPoint = OnAnyUnCollected
            });

            eventPoints.Add(new EventPointDesc()
            {
                Name = "Any UnCollected (for item)",
                EventPoint = OnAnyItemUnCollected
            });

            eventPoints.Add(new EventPointDesc()
            {
                Name = "All UnCollected",
                EventPoint = OnAllUnCollected
            });

            // One entry per Items element, named after its UID, placed between the fixed entries
            // and the final one.
            Items.ForEach(itemDesc =>
            {
                eventPoints.Add(new EventPointDesc()
                {
                    Name = string.Format("All '{0}' Collected", ItemsClass.GetItemName(itemDesc.ItemUid)),
                    EventPoint = itemDesc.OnCollected
                });
            });

            // Must be last!
            eventPoints.Add(new EventPointDesc()
            {
                Name = "All Items Collected",
                EventPoint = OnAllCollected
            });

            return eventPoints;
        }
    }
    #endregion

    #region IDragDestination realization

    bool IDragDestination.AcceptDrag(IDragSource source)
    {
        // Only the type is checked here; items with wrong UIDs are still dropped so PerformDrag
        // can raise OnWrongItem and reject them.
        return AcceptDraggedItems && source is CCollectedItem;
    }

    bool IDragDestination.PerformDrag(IDragSource source)
    {
        CCollectedItem collectedItem = source as CCollectedItem;

        if (collectedItem == null)
        {
            throw new Exception(String.Format("Perform Drag for item collection, but source isn't a collected item '{0}'", source.GetType()));
        }

        bool isAcceptable = IsAcceptableItem(collectedItem);

        if (!isAcceptable)
        {
            OnWrongItem.Raise(gameObject);
            collectedItem.Reject();
        }
        else
        {
            CollectItem(collectedItem);
        }

        // Reports whether the item was taken.
        return isAcceptable;
    }

    bool IsAcceptableItem(CCollectedItem item)
    {
        if (item.IsInvalid)
        {
            return false;
        }

        // An item is acceptable only if some entry shares its UID; duplicate entries don't matter
        // here, and CollectItem and NotifyUndoCollect use only the first match.
        int index = Items.FindIndex(itemDesc => itemDesc.ItemUid == item.ItemUid);

        if (index < 0)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region Collect

    public void CollectItem(CCollectedItem item)
    {
        // When this is called directly, an item whose UID matches no entry is silently ignored.
        var findResult = Items.Find(e => e.ItemUid == item.ItemUid);
        if (findResult == null)
        {
            return;
        }

        if (findResult.IsDone)
        {
            // A done entry means every item with that UID was already counted.
            throw new Exception(String.Format("All items '{0}' already collected !", ItemsClass.GetItemName(findResult.ItemUid)));
        }

        // Marks the item collected first, so the scan below leaves it out.
        item.NotifyCollected(this);

        // Search for other UIDs in host scripts.
        List<CCollectedItem> otherItems = new List<CCollectedItem>((CCollectedItem[])FindObjectsOfType(typeof(CCollectedItem)));

        // What remains are uncollected items with the same UID; FindObjectsOfType skips inactive
        // objects, so those never hold an entry open. For example, with three active items sharing
        // a UID, collecting the third leaves this list empty.
        otherItems.RemoveAll((otherItem) => otherItem.IsCollected || (otherItem.ItemUid != findResult.ItemUid));

        // Pass context to "OnAnyCollected" handlers.
        OnAnyItemCollected.Raise(item.gameObject);

        // OnAnyItemCollected, raised just above, carries the dropped item as context, while this
        // event carries the collector.
        OnAnyCollected.Raise(gameObject);

        // all done.
        if (otherItems.Count == 0)
        {
            findResult.SetIsDone();
            findResult.OnCollected.Raise(gameObject);

            // Check if all items collected.
            int nNotCollected = 0;
            // Counts the entries not yet done.
            Items.ForEach(e => { if (!e.IsDone) nNotCollected++; });

            if (nNotCollected == 0)
            {
                OnAllCollected.Raise(gameObject);
            }
        }
    }

    public void NotifyUndoCollect(CCollectedItem item)
    {
        var findResult = Items.Find(e => e.ItemUid == item.ItemUid);
        if (findResult == null)
        {
            return;
        }

        // One undone item reopens the entry, so that item must be collected again before the entry
        // is done.
        findResult.UndoDone();

        OnAnyItemUnCollected.Raise(item.gameObject);

        OnAnyUnCollected.Raise(gameObject);

        // Check if all items NOT collected!
        List<CCollectedItem> otherItems = new List<CCollectedItem>((CCollectedItem[])FindObjectsOfType(typeof(CCollectedItem)));
        // Keeps every active item whose UID is listed here, whichever collector holds it.
        otherItems.RemoveAll((i) => !IsAcceptableItem(i));

        bool allNotCollected = true;
        foreach (CCollectedItem it in otherItems)
        {
            if (it.IsCollected)
            {
                allNotCollected = false;
                break;
            }
        }

        // Fires when none of those items is collected.
        if (allNotCollected)
        {
            OnAllUnCollected.Raise(gameObject);
        }
    }

    #endregion

}
