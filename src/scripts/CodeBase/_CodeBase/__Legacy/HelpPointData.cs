/*
 * Holds the waypoints for the help hand. Each entry gives a target transform, a travel time, a
 * wait before moving on, an easing curve and the gesture event to raise at that point.
 */
using UnityEngine;

//-----------------------------------------------------------------------------

public class HelpPointData : MonoBehaviour {
  public enum PointActionType { NONE, TOUCH, DOWN_HOLD, UP }

  [System.Serializable]
  public class PointParameter {
    public Transform Point;
    public float Time;
    public float Wait;
    public iTween.EaseType EaseType;
    public HelpPointData.PointActionType ActionType;
  }

  public HelpPointData.PointParameter[] Points;

  /// <summary>
  /// Moves the point at index onto the z = 0 plane; index must lie within Points.
  /// </summary>
  public void SetPointPosition(int index, Vector3 pos) {
    pos.z = 0f;
    this.Points[index].Point.position = pos;
  }
}
