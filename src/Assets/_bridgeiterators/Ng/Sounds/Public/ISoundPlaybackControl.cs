/*
 * Declares control to list, start and stop sounds, and names the stop event.
 */
using UnityEngine;

namespace Sounds {
	public interface ISoundPlaybackControl {
		string[] AvailableSounds { get; }
		GuidWrapper[] CurrentSounds { get; }
		void StartSound();
		void StopAll();
	}

	public enum SoundEvent {
		Stoped
	}
}
