/*
 * Hands the sender's collectable item to the first collector in the scene that lists a
 * not-yet-done entry with the same ItemUid.
 */
using UnityEngine;

[ComponentDescription(Name="Collect Item")]
public class ActionCollectItem : ActionBase {

    protected override void DoActionImpl(GameObject sender) {
        CCollectedItem item = sender != null ? sender.GetComponent<CCollectedItem>() : null;
        if (item == null || item.IsCollected || item.IsInvalid)
            return;
        // The scene is searched on every call, and the return after the first match keeps more
        // than one collector from taking the same item.
        foreach (CItemsCollector collector in FindObjectsOfType(typeof(CItemsCollector))) {
            if (collector.Items.Exists(desc => desc.ItemUid == item.ItemUid && !desc.IsDone)) {
                collector.CollectItem(item);
                return;
            }
        }
    }
}
