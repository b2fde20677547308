/*
 * Declares a sound's adjustable volume and pitch, plus its uid and playing state.
 */
using UnityEngine;

namespace Sounds {
	public interface ISoundParametersControl {
		float Volume { get; set; }
		float Pitch { get; set; }
		System.Guid Uid { get; }
		bool IsPlaying { get; }
	}
}
