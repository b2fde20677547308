/*
 * Collects chain events from CChainItem objects and raises its own event points for good or wrong
 * attachments and for valid or invalid detachments. Start claims every active CChainItem that has
 * no observer, so whichever observer starts first gets the unassigned items.
 */
using UnityEngine;


[ComponentDescription(Name = "Chain Observer")]
public class CChainObserver : ComponentBase
{
    #region Event Points

    public EventPoint OnChainChangedGood = new EventPoint();
    public EventPoint OnChainChangetWrong = new EventPoint();

    public EventPoint OnChildDisconnected = new EventPoint();
    public EventPoint OnValidChildDisconnected = new EventPoint();
    public EventPoint OnInvalidChildDisconnected = new EventPoint();

    #endregion

    #region Unity methods override

    void Start()
    {
        foreach (CChainItem item in FindObjectsOfType(typeof(CChainItem)))
        {
            if (item.ChainObserver == null)
            {
                item.ChainObserver = this;
            }
        }
    }

    #endregion

    public void NotifyChanged(bool good)
    {
        if (good)
        {
            OnChainChangedGood.Raise(gameObject);
        }
        else
        {
            OnChainChangetWrong.Raise(gameObject);
        }
    }

    public void NotifyDisconnected(CChainItem parent, CChainItem child)
    {
        OnChildDisconnected.Raise(gameObject);

        // For example, a parent with index 2 and a child with index 3 counts as a valid link being
        // broken.
        if (parent.ChainIndex == (child.ChainIndex - 1))
        {
            OnValidChildDisconnected.Raise(gameObject);
        }
        else
        {
            OnInvalidChildDisconnected.Raise(gameObject);
        }
    }
}
