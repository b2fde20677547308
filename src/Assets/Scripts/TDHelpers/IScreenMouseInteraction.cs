/*
 * Declares callbacks for the mouse entering and leaving an object.
 */
using UnityEngine;

public interface IScreenMouseInteraction {
	void HandleMouseEnter();
	void HandleMouseLeave();
}
