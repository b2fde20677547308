/*
 * Debug keys: F5 or F6 plays sound0 or sound1 once on Channel1 through the event system, logs the
 * returned uid and logs again when that sound stops.
 */
using System.Linq.Expressions;
using UnityEngine;

public class SoundDemo2 : MonoBehaviour {
	void Update() {
		if (Input.GetKeyDown(KeyCode.F5)) {
			var start = new Sounds.StartSound();
			start.Sound = "sound0";
			start.Channel = "Channel1";
			start.Repeats = 1;
			var uid = GEvents.FuncEvent<Sounds.StartSound, GuidWrapper>.Call(start);
			Debug.Log(Logs.Fmt("Sound0 '{0}' started",  uid));
			// The stop handler is tied to this press's uid, so each started sound gets its own
			// stop log.
			Sounds.SetSoundEventHandler.Call(
				uid, Sounds.SoundEvent.Stoped,
				() => Debug.Log(Logs.Fmt("Sound0 '{0}' stoped", uid))
			);
		}
		if ( Input.GetKeyDown( KeyCode.F6 ) ) {
			var start = new Sounds.StartSound();
			start.Sound = "sound1";
			start.Channel = "Channel1";
			start.Repeats = 1;
			var uid = GEvents.FuncEvent<Sounds.StartSound, GuidWrapper>.Call(start);
			Debug.Log(Logs.Fmt("Sound1 '{0}' started", uid));
			Sounds.SetSoundEventHandler.Call(
				uid, Sounds.SoundEvent.Stoped,
				() => Debug.Log(Logs.Fmt("Sound1 '{0}' stoped", uid))
			);
		}
	}
}
