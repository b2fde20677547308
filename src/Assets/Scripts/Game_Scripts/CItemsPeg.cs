/*
 * Acts as a drop slot that holds at most one CPinnedItem. An item is accepted when its UID appears
 * in ItemClasses and any AdditionalPegFilter receiver on the same object agrees. Pinning first
 * unpins the previous occupant, then reparents the new item next to its peg and tweens it there.
 * When the tween ends, the peg's state decides whether a good or a bad pinned event fires. Each
 * pin, unpin and rejection event is raised locally and then forwarded to the parent CPegCollector,
 * if SetParentCollector supplied one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CItemsPeg : ComponentBase,
                         IDragDestination
{
    #region Used classes and enums

    [Serializable]
    public class PegEntry
    {
        public CPinnedItem Item;
        public Transform Peg;
    }

    [Serializable]
    public class ItemClassEntry
    {
        public string ItemUid = string.Empty;
        /// <summary>
        /// Pinned items of this UID count as good when this is true and as bad when it is false.
        /// </summary>
        public bool IsGood = true;
    }

    #endregion

    #region SelfEditorState

    [Serializable]
    public class SelfEditorState
    {
        public bool CustomPegsFoldIsOpened = false;
    }
    #endregion

    public SelfEditorState SelfEdState = new SelfEditorState();

    /// <summary>
    /// Item classes handled by this peg, all item classes which not handled are bad.
    /// </summary>
    public List<ItemClassEntry> ItemClasses = new List<ItemClassEntry>();

    /// <summary>
    /// Default peg position for items of classes above.
    /// </summary>
    public Transform DefaultPeg;

    /// <summary>
    /// "Custom", specified pegs for special items.
    /// </summary>
    public List<PegEntry> CustomPegs = new List<PegEntry>();

    CPegCollector m_parentCollector;
    /// <summary>
    /// Current occupant; null means the peg is Free.
    /// </summary>
    CPinnedItem m_pinnedItem;
    /// <summary>
    /// The item's parent and z from before pinning, which RemoveItem puts back.
    /// </summary>
    Transform m_itemOldParent;
    float m_itemOldZ;

    #region Event Points

    public EventPoint OnBadPinned = new EventPoint();
    public EventPoint OnGoodPinned = new EventPoint();
    public EventPoint OnBadUnpinned = new EventPoint();
    public EventPoint OnGoodUnpinned = new EventPoint();
    public EventPoint OnRejected = new EventPoint();
    #endregion

    #region IDragDestination realization

    bool IDragDestination.AcceptDrag(IDragSource source)
    {
        CPinnedItem pinnedItem = source as CPinnedItem;

        bool isAccepted = IsAcceptableItem(pinnedItem);
        if (isAccepted)
        {
            // A receiver calls this delegate with its filter, and the filter's result replaces
            // isAccepted. With no receiver the class check stands; with several receivers the last
            // call wins.
            Action<Func<CItemsPeg, CPinnedItem, bool>> sendFunc = (f) => { isAccepted = f(this, pinnedItem); };
            // SendMessage reaches only components on this GameObject, and the filter runs only
            // after the class check passes.
            SendMessage("AdditionalPegFilter", sendFunc, SendMessageOptions.DontRequireReceiver);
        }

        return isAccepted;
    }

    bool IDragDestination.PerformDrag(IDragSource source)
    {
        CPinnedItem pinnedItem = source as CPinnedItem;

        if (pinnedItem == null)
        {
            throw new Exception(String.Format("Perform Drag for item collection, but source isn't a collected item '{0}'", source.GetType()));
        }

        // An item whose UID fails the check raises Rejected here and on the collector, and is then
        // told to reject.
        bool isAcceptable = IsAcceptableItem(pinnedItem);

        if (!isAcceptable)
        {
            RaiseRejected();
            pinnedItem.Reject();
        }
        else
        {
            // The callback runs after the move tween ends, so the pinned events follow the move.
            SetItem(pinnedItem, () =>
            {
                switch (GetState())
                {
                    case CPegCollector.SinglePegState.UsedGood:
                        RaiseGoodPinned();
                        break;

                    case CPegCollector.SinglePegState.UsedBad:
                        RaiseBadPinned();
                        break;

                    case CPegCollector.SinglePegState.Free:
                        Debug.LogWarning("Something is wrong with CItemsPeg logic - state can't be 'Free' after item is dragged");
                        break;
                }
            }
            );
        }

        return isAcceptable;
    }

    static void SetZPos(Transform t, float z)
    {
        // Changes only z, keeping x and y.
        Vector3 pos = t.position;
        pos.z = z;
        t.position = pos;
    }

    #endregion

    #region Setup

    /// <summary>
    /// Without this call, events are not forwarded to a collector and NotifyPinned receives null.
    /// </summary>
    public void SetParentCollector(CPegCollector parentCollector)
    {
        m_parentCollector = parentCollector;
    }

    public CPegCollector ParentCollector
    {
        get { return m_parentCollector; }
    }

    Transform GetPegForItem(CPinnedItem item)
    {
        // Check in spec
        PegEntry specItem = CustomPegs.Find(specEntry => specEntry.Item == item);
        // A custom entry matched by item reference wins; a custom entry whose Peg is empty falls
        // through to the host transform, not to DefaultPeg.
        Transform usedPeg = specItem != null ? specItem.Peg : DefaultPeg;

        // By default use host transfom
        if (usedPeg == null)
        {
            usedPeg = gameObject.transform;
        }

        return usedPeg;
    }

    #endregion

    #region

    public CPegCollector.SinglePegState GetState()
    {
        if (m_pinnedItem == null)
        {
            return CPegCollector.SinglePegState.Free;
        }

        // Invalid items are bad regardless of their class.
        if (m_pinnedItem.IsInvalid)
        {
            return CPegCollector.SinglePegState.UsedBad;
        }

        ItemClassEntry entry = ItemClasses.Find(classEntry => classEntry.ItemUid == m_pinnedItem.ItemUid);
        if (entry == null)
        {
            // An occupant whose UID is missing from ItemClasses throws here; IsAcceptableItem
            // keeps such items from being pinned.
            throw new System.Exception(string.Format("CItemsPeg broken logic - pinned item [{0}] has unacceptable class on [{1}]", m_pinnedItem, this));
        }

        return entry.IsGood ? CPegCollector.SinglePegState.UsedGood : CPegCollector.SinglePegState.UsedBad;
    }

    public CPinnedItem PinnedItem
    {
        get { return m_pinnedItem; }
    }

    void SetItem(CPinnedItem item, Action pinCallback)
    {
        // Re-pinning the current item does nothing and raises no events.
        if (m_pinnedItem == item)
        {
            return;
        }

        // Unpin events for the previous occupant fire before the new item is set.
        RemoveItem();

        m_pinnedItem = item;

        if (m_pinnedItem != null)
        {
            m_pinnedItem.NotifyPinned(m_parentCollector);

            m_itemOldParent = m_pinnedItem.transform.parent;
            m_itemOldZ = m_pinnedItem.transform.position.z;

            Transform usedPeg = GetPegForItem(m_pinnedItem);

            if (usedPeg != null)
            {
                // The item becomes a sibling of the peg and sits 0.1 below the peg's z during the
                // move; afterwards iTween calls iTweenDone on this object with pinCallback.
                m_pinnedItem.transform.parent = usedPeg.parent;
                SetZPos(m_pinnedItem.transform, usedPeg.transform.position.z - .1f);

                iTween.MoveTo(m_pinnedItem.gameObject, Utils.Hash(
                                                    "position", usedPeg,
                                                    "time", .25f,
                                                    "easetype", iTween.EaseType.linear,
                                                    "oncomplete", "iTweenDone",
                                                    "oncompletetarget", gameObject,
                                                    "oncompleteparams", pinCallback
                                           ));

            }
            else
            {
                pinCallback();
            }
        }
    }

    public void RemoveItem()
    {
        if (m_pinnedItem != null)
        {
            // The unpin event matches the state the item had while it was pinned.
            var state = GetState();
            if (state == CPegCollector.SinglePegState.UsedBad)
            {
                RaiseBadUnpinned();
            }
            else if (state == CPegCollector.SinglePegState.UsedGood)
            {
                RaiseGoodUnpinned();
            }
            else
            {
                throw new Exception(string.Format("Broken logic when unpin item from [{0}]", gameObject));
            }

            // Restores the parent and z but not x and y.
            m_pinnedItem.transform.parent = m_itemOldParent;
            SetZPos(m_pinnedItem.transform, m_itemOldZ);

            // Unpin events fire before the item's parent and z are restored and before the item is
            // told it was unpinned.
            m_pinnedItem.NotifyUnpinned();
            m_pinnedItem = null;
        }
    }
    #endregion
    #region Coroutines

    void iTweenDone(Action callback)
    {
        // Runs the pin callback that SetItem passed through iTween.
        callback();
    }
    #endregion

    #region Collecor Event Raise

    /// <summary>
    /// Each Raise method fires the local event first, then the collector's matching one when a
    /// collector is set.
    /// </summary>
    void RaiseGoodPinned()
    {
        OnGoodPinned.Raise(gameObject);

        if (m_parentCollector != null)
        {
            m_parentCollector.RaiseGoodPinned();
        }
    }

    void RaiseBadPinned()
    {
        OnBadPinned.Raise(gameObject);

        if (m_parentCollector != null)
        {
            m_parentCollector.RaiseBadPinned();
        }
    }

    void RaiseGoodUnpinned()
    {
        OnGoodUnpinned.Raise(gameObject);

        if (m_parentCollector != null)
        {
            m_parentCollector.RaiseGoodUnpinned();
        }
    }

    void RaiseBadUnpinned()
    {
        OnBadUnpinned.Raise(gameObject);

        if (m_parentCollector != null)
        {
            m_parentCollector.RaiseBadUnpinned();
        }
    }

    void RaiseRejected()
    {
        OnRejected.Raise(gameObject);

        if (m_parentCollector != null)
        {
            m_parentCollector.RaiseRejected();
        }
    }
    #endregion

    #region Utility

    bool IsAcceptableItem(CPinnedItem item)
    {
        // Null when the drag source is not a CPinnedItem.
        if (item == null)
        {
            return false;
        }

        // check item class.
        if (ItemClasses.Exists(itemClass => itemClass.ItemUid == item.ItemUid))
        {
            return true;
        }

        return false;
    }

    #endregion
}
