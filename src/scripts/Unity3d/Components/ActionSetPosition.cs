/*
 * Places the sender at Target's position when Position is exactly zero and Target is set,
 * otherwise at Position.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Action Set Position")]
public class ActionSetPosition : ActionBase
{
	public Vector3 Position = Vector3.zero;
	public Transform Target = null;

	protected override void DoActionImpl (GameObject sender)
	{
		if (Position == Vector3.zero && Target != null)
		{
			sender.transform.position = Target.position;
		}
		else
		{
			sender.transform.position = Position;
		}
	}
}
