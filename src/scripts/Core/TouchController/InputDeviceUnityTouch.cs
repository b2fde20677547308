using UnityEngine;

/// <summary> Input Device that use original Touches from Unity </summary>
public class InputDeviceUnityTouch : MonoBehaviour
{
	/// <summary>
	/// Start and Update are empty, so this component raises no input.
	/// </summary>
	void Start () {
	}

	void Update () {
	}
}
