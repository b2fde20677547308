/*
 * Declares touch-event receivers, a marker bound to a touch uid, and the three touch phases.
 */
using System;

public interface ITouchHelper {
	void OnTouchBegan( InputEvents.TouchBegan ev );
	void OnTouchUpdate( InputEvents.TouchUpdated ev );
	void OnTouchEnd( InputEvents.TouchEnded ev );
}

public interface ITouchMarker {
	void SetTouchUid( int uid );
	void UpdateInput( Action<TouchData> callback );
}

public enum TouchState {
	Began,
	Updated,
	Ended
}
