/*
 * Marks a findable object in a hidden-object scene. On the first touch it notifies the scene
 * observer and the progress counter and plays a good-icon reaction. It then either fades its
 * HiddenCopy in or out over one second, or hands the copy to the IAction1 handler on CustomAction.
 * Finally it disables its collider and raises OnFound. SetReady marks an object as already
 * handled, so later touches do nothing.
 */
using static GEvents;
using UnityEngine;

//-----------------------------------------------------------------------------

  public class HiddenObject : ComponentBase {
    public GameObject HiddenCopy;
    public GameObject CustomAction;
    public bool HideCopyOnStart = true;
    public bool ShowHiddenObject = true;

    public EventPoint OnFound = new EventPoint();

    private bool m_isReady;
    //-----------------------------

    private static void SetAlpha(GameObject go, float a) {
      Color c = Utils.GetColor(go);
      Utils.SetColor(go, Utils.SetAlpha(c, a));
    }

    public void SetReady() {
      this.m_isReady = true;
    }

    private void Awake() {
      // The copy starts invisible unless HideCopyOnStart is cleared.
      if (this.HideCopyOnStart && HiddenCopy != null) {
        SetAlpha(HiddenCopy, 0f);
      }
      Utils.SetupDefaultCollider(gameObject);
    }

    private void Touched() {
      // m_isReady also serves as the already-found flag, so objects marked ready by the scene
      // observer never add progress.
      if (m_isReady)
        return;

      m_isReady = true;

      ActionEvent<HiddenObjectSceneObserver.HiddenObjectTouched>.Call();
      ActionEvent<ProgressTextHelper.ProgressAdd>.Call();
      TellerIcon.IconAction.Good();

      if (CustomAction == null) {
        // The copy is switched on first so a fade on an inactive object becomes visible.
        if (!HiddenCopy.activeSelf) {
          HiddenCopy.SetActive(true);
        }

        if (ShowHiddenObject) {
          ShowObject(HiddenCopy);
        } else {
          HideObject(HiddenCopy);
        }
      }
      else {
        // CustomAction must carry a component implementing IAction1<GameObject>, such as
        // HideSelfAction or ReplaceHiddenAction.
        IAction1<GameObject> action = ObjectUtils.GetInterface<IAction1<GameObject>>(CustomAction);
        action.DoAction(HiddenCopy);
      }

      if (collider != null) {
        collider.enabled = false;
      }

      OnFound.Raise(gameObject);
    }

    private void HideObject(GameObject obj) {
      StartCoroutine(FadeObject_Routine(obj, true, 1.0f));
    }

    private void ShowObject(GameObject obj) {
      StartCoroutine(FadeObject_Routine(obj, false, 1.0f));
    }

    private System.Collections.IEnumerator FadeObject_Routine(GameObject obj, bool fadeOut, float time) {
      // Alpha runs from 1 to 0 when fading out, and from 0 to 1 otherwise.
      yield return StartCoroutine(MotionHelper.ChangeLinear(fadeOut==true ? 1f : 0f, fadeOut==true ? 0f : 1f, 
                                                            time, null, a => SetAlpha(obj, a))
      );
      if (fadeOut == true) {
        obj.SetActive(false);
      }
      // After the fade, this component and any HiddenObject on the copy are destroyed, ending
      // further interaction with either.
      Destroy(this);
      Destroy(this.HiddenCopy.GetComponent<HiddenObject>());
    }
  }
