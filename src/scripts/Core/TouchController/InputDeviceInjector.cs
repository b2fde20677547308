/*
 * Turns a single TouchMarker into device input. CreateTouchMarker hands out at most one marker,
 * and UpdateState raises whatever that marker reports while remembering its last state and
 * position. Once the marker is released mid-touch, UpdateState raises a closing Ended touch.
 */
using UnityEngine;

/// <summary> Input Device that generate touches from its own marker </summary>
public class InputDeviceInjector : TouchController.InputDevice
{
	public const int DefaultTouchUid = 1600;

	TouchMarker m_touch0;
	Vector2 m_lastPosition;
	TouchState m_lastState = TouchState.Ended;

	public InputDeviceInjector ()
	{
	}

	/// <summary>Called each frame to update internal device's state</summary>
	public override void UpdateState ()
	{
		if (m_touch0 != null) {
			((ITouchMarker)m_touch0).UpdateInput(touchData => {
				RaiseInput(new TouchData[] {touchData});
				m_lastState = touchData.State;
				m_lastPosition = touchData.Position;
			});
		}
		else {
			// Only one closing Ended touch is sent, because m_lastState is set to Ended before it
			// is raised.
			if (m_lastState != TouchState.Ended) {
				m_lastState = TouchState.Ended;
				var finalTd = new TouchData {
					Position = m_lastPosition,
					State = TouchState.Ended,
					DeltaPosition = Vector2.zero,
					Uid = DefaultTouchUid
				};
				RaiseInput(new TouchData[] { finalTd });
			}
		}
	}

	public TouchMarker CreateTouchMarker ()
	{
		TouchMarker touch = null;
		if (m_touch0 != null) {
			Debug.LogError("Currently supported only single touch marker, release previous TouchMarker through calling TouchMarker.Release()");
		}
		else {
			// Releasing the marker clears m_touch0, which lets a new marker be created.
			m_touch0 = new TouchMarker(() => { m_touch0 = null; });
			((ITouchMarker)m_touch0).SetTouchUid(DefaultTouchUid);
			touch = m_touch0;
		}
		return touch;
	}
}
