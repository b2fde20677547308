/*
 * Fades the given object from white to transparent over one second when used as a hidden object's
 * custom action.
 */
using UnityEngine;

//-----------------------------------------------------------------------------

public class HideSelfAction : MonoBehaviour, IAction1<GameObject> {
  public void DoAction(GameObject target) {
    StartCoroutine(MotionHelper.ChangeColor(Color.white, Utils.Transparent, 1, Utils.SetColor_Action(target)));
  }
}
