/*
 * Base for page components that need a single OnSceneAppear call. Start waits up to two seconds
 * for a page-appear event and runs the hook when that event arrives, or when the wait ends if it
 * never does. SetProgressTotal passes positive totals to the progress-text helper and ignores zero
 * or negative ones.
 */
using System.Collections;
using static GEvents;
using UnityEngine;

//-----------------------------------------------------------------------------

[RequireComponent(typeof(AutoSubscriber))]
public abstract class GenericPageLogic : ComponentBase {
  protected void SetProgressTotal(int progressTotal) {
    if (progressTotal > 0) {
      ProgressTextHelper.InitializeProgress.Call(progressTotal);
    }
  }

  protected virtual void OnSceneAppear() {}

  private IEnumerator Start() {
    bool isInitialized = false;

    // The flag keeps the hook to one run when the page-appear event fires and the two-second
    // fallback runs afterwards.
    System.Action handleSceneAppear = () => {
      if (isInitialized == false) {
        isInitialized = true;
        this.OnSceneAppear();
      }
    };

    ISubscriber subscriber = I.Subscribe<Page.PageAppear>(ev => {
      handleSceneAppear();
    });

    yield return new WaitForSeconds(2.0f);

    // Unsubscribing before the fallback call keeps later page-appear events from reaching the
    // hook.
    subscriber.Unsubscribe();

    handleSceneAppear();
  }
}
