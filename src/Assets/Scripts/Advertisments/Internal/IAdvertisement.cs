/*
 * Declares an advertisement that reports whether it is currently visible.
 */
using UnityEngine;

public interface IAdvertisement {
	bool IsVisible { get; }
}
