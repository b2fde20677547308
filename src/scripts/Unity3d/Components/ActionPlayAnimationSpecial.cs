/*
 * Plays a clip on the sender's legacy Animation component and raises OnAnimationDone with that
 * object once the clip stops. animCounter counts pending wait coroutines, so new requests are
 * ignored while one is running.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;


[ComponentDescriptionAttribute(Name = "Play Animation Special")]
public class ActionPlayAnimationSpecial : ActionBase
{
	public EventPoint 	OnAnimationDone = new EventPoint();

	public string		AnimationName = string.Empty;
	public float		Speed = 1.0f;
	public WrapMode		AnimationWrapMode;
	public bool			Rewind;

	int animCounter = 0;

	protected override void DoActionImpl (GameObject sender)
	{
		// The counter is raised inside the coroutine before its first yield, so it is already set
		// when PlayAnimationForObject returns.
		if (animCounter > 0)
			return; 

		PlayAnimationForObject(sender);
	}
	
	void PlayAnimationForObject(GameObject targetObject)
	{
		animCounter = 0;

		Animation anim = targetObject.GetComponent<Animation>();
		if (anim != null)
		{
			string clipName = AnimationName;
			// An empty AnimationName falls back to the component's default clip; with neither,
			// nothing plays and no event is raised.
			if (String.IsNullOrEmpty(clipName) && anim.clip != null)
			{
				clipName = anim.clip.name;
			}

			if (!String.IsNullOrEmpty(clipName))
			{
				if (Rewind)
				{
					// Rewind plays the clip backwards from its end, using a negative speed and a
					// start time equal to its length.
					anim[clipName].speed = -Speed;
					anim[clipName].time = anim[clipName].length;
				}
				else
				{
					anim[clipName].speed = Speed;
				}
				
				
				anim[clipName].wrapMode = AnimationWrapMode;
				anim.Play(clipName);
				StartCoroutine(WaitAnimation_Routine(targetObject, delegate {
					return !anim.IsPlaying(clipName);
				}));
			}
		}
	}

	IEnumerator WaitAnimation_Routine (GameObject targetObject, Func<bool> animationDone)
	{
		++animCounter;
		// The first IsPlaying check happens only after the end of the current frame.
		yield return new WaitForEndOfFrame();
		
		while(! animationDone())
		{
			yield return null;
		}
		--animCounter;

		if (animCounter == 0)
			OnAnimationDone.Raise(targetObject);
	}
}
