/*
 * Plays a scripted help-hand demonstration. On show-help the hand jumps to the first HelpPointData
 * point and waits that point's Time. It then raises the point's gesture event, waits its Wait and
 * tweens to the next point, and iTween's oncomplete callback loops back into PointHandler. The run
 * ends on hide-help, on any left mouse press, or after the last point; stopping cancels coroutines
 * and tweens and hides the hand. m_currentState guards both start and stop, so each can be called
 * repeatedly.
 */
using static GEvents;
using UnityEngine;

//----------------------------------------------------------------------------------------

[RequireComponent(typeof(AutoSubscriber))]
public class HelperLogic : ComponentBase {
  [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
  public class ShowHelp : ActionEvent<HelperLogic.ShowHelp> {}

  [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
  public class HideHelp : ActionEvent<HelperLogic.HideHelp> {}

  public GameObject HelpHand;
  /// <summary>
  /// Raised with the hand object when the current point's action is TOUCH; DOWN_HOLD and UP use the
  /// two points below, and NONE raises nothing.
  /// </summary>
  [HideInInspector] public EventPoint OnTouch = new EventPoint();
  [HideInInspector] public EventPoint OnDownHold = new EventPoint();
  [HideInInspector] public EventPoint OnUp = new EventPoint();
  /// <summary>
  /// Read from the same GameObject in Start; if it is missing, StartHelper does nothing.
  /// </summary>
  private HelpPointData m_helpPoint;
  /// <summary>
  /// Index into m_helpPoint.Points of the point the hand is at or moving to.
  /// </summary>
  private int m_currentPoint;
  /// <summary>
  /// True while a demonstration is running.
  /// </summary>
  private bool m_currentState;
  //-----------------------------

  private void Start() {
    this.m_helpPoint = base.GetComponent<HelpPointData>();
  }

  private void Update() {
    // Only the frame in which a left button press begins matters here.
    if( Input.GetMouseButtonDown(0) == false) {
      return;
    }

    if (this.m_currentState == true) {
      this.StopHelper();
    }
  }

  [EventHandler]
  private void OnShowHelp(HelperLogic.ShowHelp ev) {
    this.StartHelper();
  }

  [EventHandler]
  private void OnHideHelp(HelperLogic.HideHelp ev) {
    this.StopHelper();
  }

  private void StartHelper() {
    if (this.m_helpPoint == null) return;
    if (this.m_helpPoint.Points.Length == 0) return;

    // Any demonstration already running is reset before the new one starts from index 0.
    this.StopHelper();
    this.m_currentState = true;
    this.m_currentPoint = 0;
    this.HelpHand.transform.position = this.m_helpPoint.Points[this.m_currentPoint].Point.position;
    this.HelpHand.SetActive(true);

    // The hand is placed on the first point directly, so that point's Time is used as the pause
    // before its gesture fires.
    Utils.DoWithDelay(this, this.m_helpPoint.Points[this.m_currentPoint].Time, () => {
      this.PointHandler();
    });
  }

  private void StopHelper() {
    if (this.m_currentState == false) return;

    this.m_currentState = false;

    base.StopAllCoroutines();

    iTween.Stop(this.HelpHand);
    this.HelpHand.SetActive(false);
    iTween.Stop(base.gameObject);
    // The scale is restored to one so a tween on this object stopped partway doesn't leave it
    // resized.
    base.transform.localScale = Vector3.one;
  }

  private void PointHandler() {
    HelpPointData.PointParameter point = this.m_helpPoint.Points[this.m_currentPoint];
    switch (point.ActionType) {
      case HelpPointData.PointActionType.TOUCH:    this.OnTouch.Raise(this.HelpHand);    break;
      case HelpPointData.PointActionType.DOWN_HOLD:    this.OnDownHold.Raise(this.HelpHand);    break;
      case HelpPointData.PointActionType.UP:    this.OnUp.Raise(this.HelpHand);    break;
    }

    // After the point's Wait the index advances. Reaching Points.Length ends the run; with 3
    // points, it stops after the gesture at index 2.
    Utils.DoWithDelay(this, point.Wait, () => {
      this.m_currentPoint++;
      if (this.m_currentPoint == this.m_helpPoint.Points.Length) {
        this.StopHelper();
      }
      else {
        HelpPointData.PointParameter nextPoint = this.m_helpPoint.Points[this.m_currentPoint];
        // When the hand arrives, iTween sends OnNextPointComplete to this object, which raises
        // that point's gesture and continues the loop.
        iTween.MoveTo(this.HelpHand, Utils.Hash(
                                          "position",    nextPoint.Point.position,
                                          "time",        nextPoint.Time,
                                          "easetype",    nextPoint.EaseType,
                                          "oncomplete",  "OnNextPointComplete",
                                          "oncompletetarget",  base.gameObject)
        );
      }});
  }

  private void OnNextPointComplete() {
    this.PointHandler();
  }
}
