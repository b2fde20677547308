/*
 * On awake, places the object half a unit past the main camera's near clip distance along world z.
 */
using UnityEngine;

public class InterfaceLocator : MonoBehaviour
{
	private void Awake()
	{
		Camera mainCam = Camera.main;
		transform.position = mainCam.transform.position + new Vector3(0, 0, mainCam.nearClipPlane + 0.5f);
	}

	private void Start()
	{
	}
}
