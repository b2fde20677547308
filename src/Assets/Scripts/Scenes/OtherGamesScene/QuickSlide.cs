/*
 * An event raised for a short, fast drag. It carries the drag's start point, end point and
 * duration, and GEvents requires a handler for it. GetMotions splits the drag direction into its
 * left, right, up and down parts.
 */
using System.Collections.Generic;
using UnityEngine;


[GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
public class QuickSlide : GEvents.ActionEvent<QuickSlide> {
	public enum DirectionType {
		Left, Right, Up, Down,
	}

	public class MotionInfo {
		public DirectionType Direction;
		public float Value;
	}

	Vector2 m_slideStartPoint;
	Vector2 m_slideEndPoint;
	float m_slideTime;

	public QuickSlide(Vector2 start, Vector2 end, float time) {
		m_slideStartPoint = start;
		m_slideEndPoint = end;
		m_slideTime = time;
	}
	public Vector2 SlideStartPoint { get { return m_slideStartPoint; } }
	public Vector2 SlideEndPoint { get { return m_slideEndPoint; } }
	public float SlideTime { get { return m_slideTime; } }
	public Vector2 SlideDirection { get { return (m_slideEndPoint - m_slideStartPoint).normalized; } }

	/// <summary>
	/// Projects the normalized direction onto each of the four directions and keeps the parts above
	/// 0.1, so a diagonal drag yields two motions and a nearly straight one yields one. Example: a
	/// drag from (0,0) to (3,-4) has direction (0.6,-0.8) and gives Right 0.6 and Down 0.8. A
	/// zero-length drag normalizes to zero and yields an empty list.
	/// </summary>
	public List<MotionInfo> GetMotions() {
		var dirVec = SlideDirection;
		var result = new List<MotionInfo>();

		var right = Vector2.Dot(Vector2.right, dirVec);
		if (right > 0.1f) {
			result.Add(new MotionInfo { Direction = DirectionType.Right, Value = right });
		}
		var left = Vector2.Dot(-Vector2.right, dirVec);
		if (left > 0.1f) {
			result.Add(new MotionInfo { Direction = DirectionType.Left, Value = left });
		}
		var up = Vector2.Dot(Vector2.up, dirVec);
		if (up > 0.1f) {
			result.Add(new MotionInfo { Direction = DirectionType.Up, Value = up });
		}
		var down = Vector2.Dot(-Vector2.up, dirVec);
		if (down > 0.1f) {
			result.Add(new MotionInfo { Direction = DirectionType.Down, Value = down });
		}

		return result;
	}
}
