/*
 * Moves the Arrow back and forth in local space between its place and Target's local position,
 * taking 0.5 s each way, and deactivates this object once the game is done.
 */
using UnityEngine;

public class MotionArrow : MonoBehaviour
{
    public GameObject Arrow;
    public Transform Target;

	// Use this for initialization
	private void Start ()
    {
        iTween.MoveTo(Arrow, Utils.Hash("position",Target.localPosition,"time",0.5f,"islocal",true,"easetype",iTween.EaseType.linear,"looptype",iTween.LoopType.pingPong));
	}

    [GEvents.EventHandler]
    private void OnGameDone(Page.GameIsDone ev)
    {
        gameObject.SetActive(false);
    }
}
