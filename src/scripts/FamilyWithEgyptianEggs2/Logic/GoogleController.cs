/*
 * Runs a matching round over the Googles objects in an order shuffled at Start. After the
 * storyteller-done event, the first object appears at GooglePosition and the help hand is placed
 * on its matching Physics target. A correct Touch(id) shrinks the current object to zero while
 * moving it onto its target, and the next object appears half a second after the shrink ends. A
 * wrong id, or a screen touch that hits none of the Physics objects, raises OnFalseAction. Googles
 * and Physics are matched by index, so both arrays must line up.
 */
using System.Collections.Generic;

using static GEvents;
using UnityEngine;

//-----------------------------------------------------------------------------

[ComponentDescription(Name = "Google Controller")]
public class GoogleController : ComponentBase {
  public GameObject[] Googles;
  public Transform[] Physics;
  public Transform GooglePosition;
  public GameObject HelpHand;

  public EventPoint OnShowGoogle = new EventPoint();
  public EventPoint OnHideGoogle = new EventPoint();
  public EventPoint OnTrueAction = new EventPoint();
  public EventPoint OnFalseAction = new EventPoint();
  public EventPoint OnShowHelp = new EventPoint();

  // Private
  private int m_currentGoogle;
  private GameObject m_google;
  /// <summary>
  /// Shuffled indices into Googles and Physics; m_currentGoogle walks through this list.
  /// </summary>
  private List<int> m_indexes = new List<int>();
  //-----------------------------

  private void Start() {
    for (int i = 0; i < this.Googles.Length; i++) {
      this.m_indexes.Add(i);
    }

    this.m_indexes = Randomizer.PermutateList(this.m_indexes);
  }

  [EventHandler]
  private void OnMashaHided(Page.StartTellerIsDone ev) {
    this.m_google = this.Googles[this.m_indexes[this.m_currentGoogle]];
    if (this.GooglePosition != null) {
      this.m_google.transform.position = this.GooglePosition.position;
    }
    this.OnShowGoogle.Raise(this.m_google);

    Vector3 pos = this.Physics[this.m_indexes[this.m_currentGoogle]].position;
    // The hand is placed on the z = 0 plane.
    pos.z = 0;
    this.HelpHand.transform.position = pos;
    this.OnShowHelp.Raise(gameObject);
  }

  [EventHandler]
  private void OnTouchBegan(InputEvents.TouchBegan ev) {
    GameObject picked = PickingHelper.PickAtScreen.Call(new PickingHelper.PickAtScreen { PickAt = ev.Position });
    // A touch on any target is not counted here; only touches that hit none of them raise
    // OnFalseAction.
    if (System.Array.Exists(this.Physics, p => p.gameObject == picked)) return;
    this.OnFalseAction.Raise(base.gameObject);
  }

  private void Touch(int id) {
    // After the last object has been matched, further touches are ignored.
    if (m_currentGoogle >= Googles.Length) return;
    if (id == this.m_indexes[this.m_currentGoogle]) {
      this.OnTrueAction.Raise(base.gameObject);

      // Both tweens last 0.5 s; only the scale tween's completion advances to the next object.
      iTween.ScaleTo(this.m_google, Utils.Hash("scale", Vector3.zero,
                                               "time", 0.5f,
                                               "easetype", iTween.EaseType.linear,
                                               "oncomplete", "OnScaleComplete",
                                               "oncompletetarget", base.gameObject
                    ));
      iTween.MoveTo(this.m_google, Utils.Hash("position", this.Physics[id].position,
                                              "time", 0.5f,
                                              "easetype", iTween.EaseType.linear,
                                              "force_ignore_physics", true
                    ));

      this.OnHideGoogle.Raise(this.m_google);
    }
    else {
      this.OnFalseAction.Raise(base.gameObject);
    }
  }

  private void OnScaleComplete() {
    NextGoogle();
  }

  private void NextGoogle() {
    m_currentGoogle++;

    // Past the last index nothing new is shown, and no further event is raised here.
    if (m_currentGoogle < Googles.Length) {
      this.m_google = this.Googles[this.m_indexes[this.m_currentGoogle]];
      if (this.GooglePosition != null) {
        this.m_google.transform.position = this.GooglePosition.position;
      }

      Utils.DoWithDelay(this, 0.5f, () => {
        this.OnShowGoogle.Raise(this.m_google);
      });
    }
  }
}
