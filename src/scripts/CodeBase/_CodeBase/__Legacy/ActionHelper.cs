/*
 * An action that, when run, broadcasts the show-help event if Show is set and the hide-help event
 * otherwise; HelperLogic handles both events.
 */
using static GEvents;
using UnityEngine;

//-----------------------------------------------------------------------------

public class ActionHelper : ActionBase {
  public bool Show = true;

  protected override void DoActionImpl(GameObject sender) {
    if (this.Show == true) {
      ActionEvent<HelperLogic.ShowHelp>.Call(new HelperLogic.ShowHelp());
    } else {
      ActionEvent<HelperLogic.HideHelp>.Call(new HelperLogic.HideHelp());
    }
  }
}
