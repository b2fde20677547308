/*
 * Turns raw input events into gestures. A touch counts as a tap and sends OnTap when it ends
 * within TapTime seconds and TapOffsetThreshold pixels, over the same object that was picked when
 * it began. A drag that finishes within QuickSlideTimeThreshold seconds raises a QuickSlide event.
 */
using UnityEngine;


[RequireComponent(typeof(AutoSubscriber))]
public class TapBehaviourHelper : MonoBehaviour {
	GameObject m_picked;

	float m_beginTime;
	Vector2 m_beginPosition;

	public float TapTime = 0.5f;
	public float TapOffsetThreshold = 30;   // Distance in screen space in pixels.
	public float QuickSlideTimeThreshold = 0.3f;
	public float MinimumQuickSlideOffset = -1f;  // Distance in screen space in pixels.

	float m_startDragTime;
	Vector2 m_startDragPosition;

	/// <summary>
	/// Picks within a 5-pixel region around the point and passes fn the first object hit, or null
	/// when nothing is hit.
	/// </summary>
	static void GetPicked(Vector2 point, System.Action<GameObject> fn) {
		GEvents.ActionEvent<PickingHelper.PickAtScreenRegion>.Call(new PickingHelper.PickAtScreenRegion {
			PickAt = point,
			RegionRadius = 5,
			Filter = (picked) => true,
			Callback = (allPicked) => {
				fn(allPicked != null && allPicked.Length > 0 ? allPicked[0] : null);
			}
		});
	}

	[GEvents.EventHandler]
	void HandleTouchBegan(InputEvents.TouchBegan ev) {
		m_beginTime = Time.realtimeSinceStartup;
		m_beginPosition = ev.Position;

		GetPicked(ev.Position, p => m_picked = p);
	}

	[GEvents.EventHandler]
	void HandleTouchEnded(InputEvents.TouchEnded ev) {
		var tappedTime = Time.realtimeSinceStartup - m_beginTime;
		var tappedOffset = (ev.Position - m_beginPosition).magnitude;

		// Example: with the defaults, a touch lasting 0.4 seconds that moves 20 pixels counts as a
		// tap. A touch lasting 0.6 seconds, or one that moves 40 pixels, only clears the pick.
		if (tappedTime <= TapTime && tappedOffset <= TapOffsetThreshold) {
			GetPicked(ev.Position, p => {
				// Both picks must return the same non-null object, so a touch that ends over a
				// different object sends no tap.
				if (p != null && m_picked == p) {
					m_picked.SendMessage("OnTap", SendMessageOptions.DontRequireReceiver);
				}
				m_picked = null;
			});
		}
		else {
			m_picked = null;
		}
	}

	[GEvents.EventHandler]
	void HandleDragStarted(InputEvents.DragStarted ev) {
		m_startDragTime = Time.time;
		m_startDragPosition = ev.Position;
	}

	[GEvents.EventHandler]
	void HandleDragFinished(InputEvents.DragFinished ev) {
		var t = Time.time - m_startDragTime;
		if (t <= QuickSlideTimeThreshold) {
			// The distance check is skipped while MinimumQuickSlideOffset is not positive, as with
			// the default -1, so any drag fast enough counts as a slide.
			if (MinimumQuickSlideOffset > 0f) {
				var d = (m_startDragPosition - ev.Position).magnitude;
				if (d < MinimumQuickSlideOffset) {
					return;
				}
			}

			var slideEvent = new QuickSlide(m_startDragPosition, ev.Position, t);
			GEvents.ActionEvent<QuickSlide>.Call(slideEvent);
		}
	}
}
