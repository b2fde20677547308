/*
 * Stops each assigned animation component, or the sender's own Animation when none is assigned. It
 * then sends the list of stopped components to the sender in a BreakAnimations message.
 */
using UnityEngine;
using SmoothMoves;
using System.Collections.Generic;


[ComponentDescriptionAttribute(Name = "Stop Animation")]
public class ActionStopAnimation : ActionBase
{
	public BoneAnimation	BoneAnimation = null;
	public Animation		Animation = null;
	public exSpriteAnimation SpriteAnimation = null;
	public bool				WaitLastFrame = true;

	protected override void DoActionImpl (GameObject sender)
	{
		var breaks = new List<UnityEngine.Component>();
		
		if (BoneAnimation != null)
		{
			breaks.Add(BoneAnimation);
			BoneAnimation.Stop();
		}
		
		if (Animation != null)
		{
			breaks.Add(Animation);
			Animation.Stop();
		}

		if (SpriteAnimation != null)
		{
			breaks.Add(SpriteAnimation);
			SpriteAnimation.Stop();
		}

		if (breaks == null || breaks.Count == 0)
		{
			// Just stop first animation
			Animation anim = sender.GetComponent<Animation>();
			if (anim != null)
			{
				anim.Stop();
			}
		}

		// DontRequireReceiver means no receiver is needed on the sender, and the list is sent even
		// when it is empty.
		sender.SendMessage("BreakAnimations", breaks, SendMessageOptions.DontRequireReceiver);
	}
}
