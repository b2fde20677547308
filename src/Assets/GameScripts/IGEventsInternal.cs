/*
 * Declares internal event operations: invoke for a result, prepare async events, unsubscribe
 * entries, close the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface IGEventsInternal {
	Result InvokeEvent<XEvent, Result>(XEvent param);
	IEnumerator PrepareAsyncEvent<XEvent>(XEvent param, System.Action<XEvent> callback);
	void Unsubscribe(IList<GuidWrapper> entriesId);
	void CloseScene();
}
