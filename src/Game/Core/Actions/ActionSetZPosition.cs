/*
 * Moves the target to the world Z in ZPosition, keeping its X and Y.
 */
using UnityEngine;

[ComponentDescription(Name = "Set Z Pos")]
public class ActionSetZPosition : ActionBase
{
    public float ZPosition;

    protected override void DoActionImpl( GameObject sender )
    {
        var pos = sender.transform.position;
        pos.z = ZPosition;
        sender.transform.position = pos;
    }
}
