/*
 * Decides whether a chain item may attach to this connector. The filter mode accepts any item,
 * only items matching the filter list, or only items not matching it. An item that passes is then
 * handed, through the "AdditionalChainFilter" message, to components on the same object, whose
 * answer decides; SetHost supplies the item they receive as the host.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CChainConnector : MonoBehaviour
{
    public enum FilterModeType 
    {
        Any,
        AnyInFilter,
        AnyNotInFilter
    }

    public enum FilterEntryType 
    {
        Item,
        Object
    }

    [Serializable]
    public class FilterEntry 
    {
        public FilterEntryType EntryType;
        public CChainItem ItemObject;
        public string ItemUid = string.Empty;
    }

    public FilterModeType FilterMode;
    public List<FilterEntry> Filter = new List<FilterEntry>();
    private CChainItem m_host;

    public void SetHost(CChainItem host)
    {
        m_host = host;
    }

    public CChainItem Host
    {
        get
        {
            return m_host;
        }
    }

    public bool CanConnect(CChainItem item)
    {
        Func<bool> getInFilter = () =>
        {
            bool inFilter = false;
            foreach (var entry in Filter)
            {
                if (entry.EntryType == FilterEntryType.Object)
                {
                    // The assignment records the match and stops at the first hit; an empty list
                    // leaves false.
                    if (inFilter = (item == entry.ItemObject)) 
                        break;
                }
                else
                {
                    // Uid entries match only equal, non-empty uids, so an item with an empty uid
                    // never matches one.
                    if (inFilter = (item.ItemUid == entry.ItemUid && 
                        !string.IsNullOrEmpty(item.ItemUid))) 
                        break;
                }
            }
            
            return inFilter;
        };

        bool result = true;
        // Mode Any keeps result true.
        switch (FilterMode)
        {
            case FilterModeType.AnyInFilter:
                result = getInFilter();
                break;
            case FilterModeType.AnyNotInFilter:
                result = !getInFilter();
                break;
        }

        if (result) 
        {
            // Each receiver calling this delegate overwrites result, so the last answer wins; with
            // no receiver the mode's result stands.
            Action<Func<CChainItem, CChainItem, bool>> filterDelegate = (f) => 
            {
                result = f(Host, item);
            };
            SendMessage("AdditionalChainFilter", filterDelegate, SendMessageOptions.DontRequireReceiver);
        }

        return result;
    }

    void OnDrawGizmosSelected() 
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 15.0f);
    }
}
