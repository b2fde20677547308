/*
 * An empty component apart from its constructor; because of RequireComponent, adding it also adds
 * an AutoSubscriber to the same object.
 */
using UnityEngine;


[RequireComponent(typeof(AutoSubscriber))]
public class ScreenHelperService : MonoBehaviour {
	public ScreenHelperService() { }
}
