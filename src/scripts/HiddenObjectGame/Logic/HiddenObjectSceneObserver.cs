/*
 * Coordinates a hidden-object scene. At Start it picks the first exclude filter whose aspect ratio
 * is within 0.1 of the screen's, reveals or hides those objects' copies, marks them ready and
 * lowers the progress total by their count. It turns the progress-done event into the game-done
 * event. On each touch it plays a miss click sound at the end of the frame, unless a hidden object
 * reported a hit during that frame.
 */
using System.Collections.Generic;

using static GEvents;
using UnityEngine;

//-----------------------------------------------------------------------------

  [RequireComponent(typeof(AutoSubscriber))]
  public class HiddenObjectSceneObserver : MonoBehaviour {
    [System.Serializable]
    public class ExcludeFilter {
      public float ScreenAspectRatio;
      public System.Collections.Generic.List<HiddenObject> Objects;
    }

    public class HiddenObjectTouched : ActionEvent<HiddenObjectSceneObserver.HiddenObjectTouched> {}

    public SoundSource2 ClickSound;
    public SoundSource2 ObjectClickSound;
    public List<ExcludeFilter> Filter = new List<ExcludeFilter>();

    private bool m_soundRoutineStarted;
    private bool m_objectIsTouched;
    //-----------------------------

    private static void DecrementProgress(int count) {
      if (count <= 0)
        return;

      ProgressTextHelper.ProgressInfo info = FuncEvent<ProgressTextHelper.GetProgressInfo, ProgressTextHelper.ProgressInfo>.Call();
      // When the progress helper has a total, that total is reset lower; otherwise the count comes
      // off the scene's PageInterfaceData directly. A total of 10 with 2 excluded objects resets
      // to 8.
      if (info.Total > 0) {
        ProgressTextHelper.ProgressReset ev = new ProgressTextHelper.ProgressReset();
        ev.Total = info.Total - count;
        ActionEvent<ProgressTextHelper.ProgressReset>.Call(ev);
      }
      else {
        PageInterfaceData pageInterface = (PageInterfaceData) FindObjectOfType(typeof(PageInterfaceData));
        pageInterface.TotalItems -= count;
      }
    }

    private void Start() {
      // A 1024x768 screen gives 1.33, which matches a 4:3 filter of 1.333 but not a 16:9 filter of
      // 1.78.
      float currentAspect = Screen.width / (float)Screen.height;
      float eps = 0.1f;

      ExcludeFilter filter = Filter.Find(f => Mathf.Abs(currentAspect - f.ScreenAspectRatio) <= eps);

      int count = 0;
      if (filter != null) {
        filter.Objects.ForEach(o => {
          count++;
          if (o.ShowHiddenObject) {
            o.HiddenCopy.gameObject.SetActive(true);
            // Excluded objects that are shown appear at full white, as if already found.
            o.HiddenCopy.gameObject.GetComponent<exSprite>().color = Color.white;
          } else {
            o.HiddenCopy.gameObject.SetActive(false);
          }
          o.SetReady();
        });
      }

      DecrementProgress(count);
    }

    [EventHandler]
    void HandleProgressDone(ProgressTextHelper.ProgressDone ev) {
      ActionEvent<Page.GameIsDone>.Call();
    }

    [EventHandler]
    void HandleTouchBegan(InputEvents.TouchBegan ev) {
      // Only one check is pending at a time; further touches before it runs start no other.
      if (ClickSound != null && !m_soundRoutineStarted) {
        m_soundRoutineStarted = true;
        StartCoroutine(TryPlayClickSoundLater_Routine());
      }
    }

    System.Collections.IEnumerator TryPlayClickSoundLater_Routine() {
      // Waiting until the end of the frame lets a hidden-object touch in the same frame set
      // m_objectIsTouched first, so a hit plays only the object sound.
      yield return new WaitForEndOfFrame();

      if (!m_objectIsTouched) {
        ClickSound.Play();
      }

      m_objectIsTouched = false;
      m_soundRoutineStarted = false;
    }

    [EventHandler]
    void HandleHiddenObjectTouched(HiddenObjectTouched ev) {
      m_objectIsTouched = true;
      ObjectClickSound.Play();
    }
  }
