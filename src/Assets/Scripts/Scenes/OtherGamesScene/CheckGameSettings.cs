/*
 * On Awake, if the other-games data is not ready yet, hides the Other and Rate buttons and shows
 * the Replay button instead.
 */
using UnityEngine;


public class CheckGameSettings : MonoBehaviour {
	public GameObject ButtonReplay;
	public GameObject ButtonOther;
	public GameObject ButtonRate;

	void Awake() {
		CheckButtons();
	}

	void CheckButtons() {
		if (!Singleton<OtherGamesDataProvider2>.Instance.IsReady) {
			Debug.Log("Other games data isn't ready.  Show Replay button.");

			ButtonOther.SetActive(false);
			ButtonRate.SetActive(false);

			// Unity defers Destroy to the end of the current frame, so the component still exists
			// when the next line runs.
			Destroy(ButtonReplay.GetComponent<PlatformSpecificSettings>());
			ButtonReplay.SetActive(true);
		}
	}
}
