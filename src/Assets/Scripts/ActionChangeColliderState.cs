/*
 * Enables or disables colliders on one object and on its direct children, acting on TargetObject
 * when it is set and otherwise on the object that fired the action.
 */
using UnityEngine;

[ComponentDescription(Name="Action Change Collider State")]
public class ActionChangeColliderState : ActionBase {

    public bool Enabled;

    protected override void DoActionImpl(GameObject sender) {
        if (TargetObject != null) {
            if (TargetObject.collider != null) {
                TargetObject.collider.enabled = Enabled;
            }
            // Iterating a Transform yields only its immediate children, so colliders on
            // grandchildren keep their current state.
            foreach (Transform tr in TargetObject.transform) {
                if (tr.gameObject.collider != null) {
                    tr.gameObject.collider.enabled = Enabled;
                }
            }
        } else {
            if (sender.collider != null) {
                sender.collider.enabled = Enabled;
            }
            foreach (Transform tr in sender.transform) {
                if (tr.gameObject.collider != null) {
                    tr.gameObject.collider.enabled = Enabled;
                }
            }
        }
    }
}
