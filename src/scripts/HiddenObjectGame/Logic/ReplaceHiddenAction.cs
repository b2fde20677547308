/*
 * Cross-fades over one second from the given object to ReplaceWith, which Awake makes transparent
 * so it starts hidden.
 */
using UnityEngine;

//-----------------------------------------------------------------------------

public class ReplaceHiddenAction : MonoBehaviour, IAction1<GameObject> {
  public GameObject ReplaceWith;

  void Awake() {
    Utils.SetColor(ReplaceWith, Utils.Transparent);
  }


  public void DoAction(GameObject param) {
    // Alpha a rises from 0 to 1 for ReplaceWith while the given object gets 1 - a.
    StartCoroutine(MotionHelper.ChangeLinear(0f, 1f, 1f, null, a => {
          Utils.SetColor(ReplaceWith, new Color(1f, 1f, 1f, a));
          Utils.SetColor(param, new Color(1f, 1f, 1f, 1.0f - a));
    }));
  }
}
