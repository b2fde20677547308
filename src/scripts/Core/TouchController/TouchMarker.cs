/*
 * Holds the position and phase of one scripted touch. Begin and End set the phase, while Position
 * or WorldPosition move it. Each UpdateInput call reports one TouchData while touched, advancing
 * Began to Updated and stopping once Ended has been reported.
 */
using UnityEngine;
using System;

/// <summary>
/// Simple interface to interact with marker graphical element, such as Mouse cursor 
/// </summary>
public class TouchMarker : ITouchMarker
{
	Action m_releaseCallback;
	Vector2 m_position;
	TouchState m_state;
	bool m_isTouched;
	Vector2 m_previousPosition = Vector2.zero;
	int m_touchUid = -1;

	public TouchMarker (Action releaseCallback)
	{
		m_releaseCallback = releaseCallback;
	}

	public Vector2 Position {
		get {
			return m_position;
		}
		set {
			m_position = value;
		}
	}

	public Vector3 WorldPosition {
		set {
			m_position = MathUtils.V2FromV3(Camera.main.WorldToScreenPoint(new Vector3(value.x, value.y, Camera.main.nearClipPlane)));
		}
	}

	public void Begin ()
	{
		if (!m_isTouched) {
			m_isTouched = true;
			m_state = TouchState.Began;
			// Delta is measured from here, so the first reported touch has zero delta.
			m_previousPosition = m_position;
		}
		else {
			Debug.Log("TouchMarker [{0}]: start new touch without calling TouchMarker.End()");
		}
	}

	public void End ()
	{
		if (m_isTouched) {
			// If End comes before the Began touch was reported, Began is overwritten and only
			// Ended is reported.
			m_state = TouchState.Ended;
			m_previousPosition = m_position;
		}
		else {
			Debug.Log("TouchMarker [{0}]: attempt to end touch without calling TouchMarker.Begin()");
		}
	}

	void ITouchMarker.SetTouchUid (int uid)
	{
		m_touchUid = uid;
	}

	void ITouchMarker.UpdateInput (Action<TouchData> callback)
	{
		if (m_isTouched) {
			var touchData = new TouchData {
				Position = m_position,
				DeltaPosition = m_position - m_previousPosition,
				State = m_state,
				Uid = m_touchUid
			};
			// Updated before the callback, so the next report's delta covers only the movement
			// since this one.
			m_previousPosition = m_position;
			callback(touchData);
			switch (m_state) {
			case TouchState.Began:
				m_state = m_isTouched ? TouchState.Updated : TouchState.Ended;
				break;
			case TouchState.Ended:
				// After the Ended report nothing more is sent until Begin is called again.
				m_isTouched = false;
				break;
			default: 
				break;
			}
		}
	}

	public void Release ()
	{
		if (m_releaseCallback != null) {
			m_releaseCallback();
		}
	}

	public int TouchUid {
		get {
			return m_touchUid;
		}
	}
}
