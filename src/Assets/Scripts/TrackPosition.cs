using UnityEngine;


public class TrackPosition : MonoBehaviour {
	public TrackPosition() {
	}
	
	void Start () {
	
	}
	
	/// <summary>
	/// Unity calls this every frame, so the world position is logged each frame.
	/// </summary>
	private void Update() {
		Debug.Log(Logs.Fmt("Pos [{0}]", this.transform.position));
	}
}
