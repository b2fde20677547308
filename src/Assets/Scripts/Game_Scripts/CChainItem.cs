/*
 * Lets draggable pieces link into a single chain, where each item holds at most one parent and one
 * child. A drag may start only on an enabled, non-fixed item with no child, and starting it
 * unhooks the item from its parent and lifts it toward the camera. A destination accepts the item
 * when it has no child and both connectors agree, then tweens it into place. When the tween ends,
 * the destination checks whether the child's ChainIndex follows its own, notifies the observer,
 * and walks up Parent links so a root can report a complete chain. DragPerformed on the dragged
 * item sets parent links, and AttachChild on the destination sets child links.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[ComponentDescription(Name = "Chain Item")]
public class CChainItem : ComponentBase,
                          IDragDestination,
                          IDragSource,
                          IEventsProvider
{
    /// <summary>
    /// Connector used when this item hangs below another; it and the other item's child connector
    /// must both accept the link.
    /// </summary>
    public CChainConnector ConnectorParent;
    public CChainConnector ConnectorChild;

    /// <summary>
    /// CChainObserver.Start may fill this in when it is left empty; attach and detach results are
    /// reported to it.
    /// </summary>
    public CChainObserver ChainObserver;

    public bool IsRoot;
    public bool IsFixed;
    public bool IsEnabled = true;

    /// <summary>
    /// Position this item must have in a correct chain: a child is valid only when its index is
    /// exactly one more than its parent's.
    /// </summary>
    public int ChainIndex;

    public string ItemUid = string.Empty;

    CChainItem m_parent;
    CChainItem m_child;

    /// <summary>
    /// The child's z before AttachChild changed it; DetachChild restores it.
    /// </summary>
    float m_childOldZ;
    Vector3 m_storedPosition;

    /// <summary>
    /// Number of items, root included, that a complete chain must have; the default -1 means
    /// ChainIsComplete never becomes true.
    /// </summary>
    public int RequiredChainLength = -1;

    #region Event Points

    public EventPoint OnChildConnected = new EventPoint();
    public EventPoint OnInvalidChildConnected = new EventPoint();
    public EventPoint OnConectedAsChild = new EventPoint();

    public EventPoint OnChainComplete = new EventPoint();

    #endregion

    #region IEventsProivider realization

    IList<EventPointDesc> IEventsProvider.EventPoints
    {
        get
        {
            List<EventPointDesc> events = new List<EventPointDesc>();

            events.Add(new EventPointDesc()
            {
                Name = "Child Connected",
                EventPoint = OnChildConnected
            });

            events.Add(new EventPointDesc()
            {
                Name = "Invalid Child Connected",
                EventPoint = OnInvalidChildConnected
            });

            events.Add(new EventPointDesc()
            {
                Name = "Connected As Child",
                EventPoint = OnConectedAsChild
            });

            // Only a root ever raises Chain Complete, so only a root offers it.
            if (IsRoot)
            {
                events.Add(new EventPointDesc()
                {
                    Name = "Chain Complete",
                    EventPoint = OnChainComplete
                });
            }

            return events;
        }
    }

    #endregion

    #region IDragSource/IDragDestination realizations

    IDragSource IDragSource.StartDrag()
    {
        if (!IsEnabled)
        {
            return null;
        }

        // Only the tail of a chain may be moved; an item with a child keeps its whole tail
        // attached.
        bool permitted = !IsFixed && m_child == null;

        // Detach from parent.
        if (permitted && m_parent != null)
        {
            // The parent's DetachChild puts this item's z back to what it was before it was
            // attached.
            m_parent.DetachChild();
            m_parent = null;
        }

        // Move onto top
        if (permitted)
        {
            Vector3 pos = transform.position;
            // Puts the item 10.1 units past the near plane; for example, a camera at z -10 with a
            // near plane of 0.3 gives z 0.4.
            pos.z = Camera.main.transform.position.z + (Camera.main.nearClipPlane + 10.1f);
            transform.position = pos;
        }

        // Returning null refuses the drag.
        return permitted ? this : null;
    }

    void IDragSource.DragPerformed(IDragDestination dst)
    {
        // Called when drag is performed for child.

        m_parent = dst as CChainItem;

        if (m_parent == null)
        {
            throw new BrokenLogicException("Isn't CChain Item [{0}]", dst);
        }
    }

    /// <summary>
    /// m_storedPosition is written only in Start, so a stopped drag always tweens the item back to
    /// its starting spot over half a second.
    /// </summary>
    void IDragSource.DragStopped()
    {
        // called when drag is stoped.

        MoveToStoredPosition();
    }

    bool IDragDestination.AcceptDrag(IDragSource source)
    {
        // A parent holds a single child.
        if (m_child != null)
        {
            return false;
        }

        CChainItem other = source as CChainItem;
        if (other == null)
        {
            return false;
        }

        // Both sides must agree: the dragged item's parent connector must accept this item, and
        // this item's child connector must accept the dragged one.
        if (other.ConnectorParent == null || !other.ConnectorParent.CanConnect(this))
        {
            return false;
        }

        if (ConnectorChild == null || !ConnectorChild.CanConnect(other))
        {
            return false;
        }

        return true;
    }

    bool IDragDestination.PerformDrag(IDragSource source)
    {
        CChainItem other = source as CChainItem;

        // Always reports success; whether the index order is valid is judged later in
        // AttachChildDone and shown only through events.
        AttachChild(other);

        return true;
    }

    #endregion

    #region Unity methods override

    void Start()
    {
        if (ConnectorParent != null)
        {
            ConnectorParent.SetHost(this);
        }

        if (ConnectorChild != null)
        {
            ConnectorChild.SetHost(this);
        }

        // Target for MoveToStoredPosition.
        m_storedPosition = transform.position;

        Utils.SetupDefaultCollider(gameObject);
    }

    #endregion

    #region Utils

    void MoveToStoredPosition()
    {
        iTween.MoveTo(gameObject, Utils.Hash("position", m_storedPosition, "time", .5f, "easetype", "linear"));
    }

    #endregion

    #region Chain management

    public CChainItem Parent
    {
        get { return m_parent; }
    }

    public CChainItem Child
    {
        get { return m_child; }
    }

    void DetachChild()
    {
        if (m_child == null)
        {
            Debug.LogWarning("Call DetachChild on StackObject, but child isn't attached");
        }

        // Restore Z.
        Vector3 pos = m_child.transform.position;
        pos.z = m_childOldZ;
        m_child.transform.position = pos;

        if (ChainObserver != null)
        {
            ChainObserver.NotifyDisconnected(this, m_child);
        }

        m_child = null;
    }

    Vector2 EvalChildAttachedPosition(CChainItem child)
    {
        // The child's pivot lands at this item's child connector minus the child's
        // parent-connector local offset, so the two connectors meet; for example, a connector at
        // (5, 2) and an offset of (0, 1) give (5, 1). The local offset is used as a world offset
        // here.
        Vector2 thisAttachPos = MathUtils.V2FromV3(ConnectorChild.transform.position);
        Vector2 childConnectorPos = MathUtils.V2FromV3(child.ConnectorParent.transform.localPosition);

        return thisAttachPos - childConnectorPos;
    }

    void AttachChild(CChainItem child)
    {
        if (m_child != null)
        {
            throw new System.Exception(string.Format("Attempt to attach new child '{0}' to '{1}', but there is other child '{2}'", child, this, m_child));
        }

        m_child = child;

        // Stores Z.
        Vector3 pos = child.transform.position;
        // Kept for DetachChild.
        m_childOldZ = pos.z;

        // One unit less than this item's z, so the child sits on its own depth layer.
        pos.z = transform.position.z - 1f;
        child.transform.position = pos;

        // Target of the move below; when the 0.15 s tween ends, iTween calls AttachChildDone on
        // this object, so the checks and events come after the move.
        Vector2 movePos = EvalChildAttachedPosition(child);

        // DO iTween
        iTween.MoveTo(child.gameObject, Utils.Hash("position", new Vector3(movePos.x, movePos.y, pos.z), "time", .15f, "easetype", "linear", "oncomplete", "AttachChildDone", "oncompletetarget", gameObject));
    }

    void AttachChildDone()
    {
        // For example, a parent with index 3 and a child with index 4 is good; a child with index
        // 5 or 2 is invalid.
        bool chainIsGood = Child.ChainIndex == ChainIndex + 1;

        if (ChainObserver != null)
        {
            ChainObserver.NotifyChanged(chainIsGood);
        }

        if (chainIsGood)
        {
            OnChildConnected.Raise(gameObject);
        }
        else
        {
            OnInvalidChildConnected.Raise(gameObject);
        }

        // The child is told it was connected whether or not the order is valid.
        Child.OnConectedAsChild.Raise(Child.gameObject);

        // Starts the upward walk at the child; reaching this item and those above it relies on the
        // child's Parent link, set by DragPerformed.
        ChainChanged(Child, chainIsGood);
    }

    void NotifyChainChanged(bool isGood)
    {
        // Only a root reports completion; the other items visited by ChainChanged do nothing.
        if (IsRoot && ChainIsComplete)
        {
            OnChainComplete.Raise(gameObject);
        }
    }

    static void ChainChanged(CChainItem item, bool isGood)
    {
        item.NotifyChainChanged(isGood);

        if (item.Parent != null)
        {
            ChainChanged(item.Parent, isGood);
        }
    }

    public int ChainLength
    {
        get
        {
            // Counts this item and every item below it; a lone item has length 1.
            return 1 + (m_child == null ? 0 : m_child.ChainLength);
        }
    }

    public bool ChainIsValid
    {
        get
        {
            if (m_child == null)
            {
                return true;
            }

            // True when each link down to the tail steps the index by exactly one, as in 0→1→2; an
            // item with no child is valid.
            return m_child.ChainIndex == ChainIndex + 1 && m_child.ChainIsValid;
        }
    }

    public bool ChainIsComplete
    {
        get
        {
            // For example, with root index 0 and a required length of 3, the chain 0→1→2 is
            // complete, while 0→1 or 0→2→3 is not.
            return RequiredChainLength > 0 && ChainIsValid && ChainLength == RequiredChainLength;
        }
    }

    #endregion

}
