using System;
using UnityEngine;

[ComponentDescription(Name="Collect Item")]
public class ActionCollectItem : ActionBase {

    protected override void DoActionImpl(GameObject sender) {
        throw new NotImplementedException("ActionCollectItem.DoActionImpl not implemented ");
    }
}
