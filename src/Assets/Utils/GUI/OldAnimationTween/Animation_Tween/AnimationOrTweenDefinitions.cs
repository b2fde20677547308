using UnityEngine;

namespace AnimationOrTween {
	/// <summary>
	/// When disabled, what to do with the tween?
	/// </summary>

	public enum DisableCondition {
		/// <summary>
		/// Uses the same -1 and 1 as Direction.Reverse and Direction.Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Whether the element should be enabled if previously disabled.
	/// </summary>

	public enum EnableCondition {
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
