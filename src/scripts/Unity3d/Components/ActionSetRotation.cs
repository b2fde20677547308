/*
 * Sets the sender's world rotation directly from Euler angles, with no tweening.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Set Rotation")]
public class ActionSetRotation : ActionBase
{
	public Vector3 Angles = Vector3.zero;

	protected override void DoActionImpl (GameObject sender)
	{
		sender.transform.rotation = Quaternion.Euler(Angles);
	}
}
