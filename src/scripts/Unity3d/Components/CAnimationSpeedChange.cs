/*
 * At start, sets the playback speed of each listed clip on this object's Animation component,
 * looking each clip up by its name.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Animation Speed Change Component")]
public class CAnimationSpeedChange : ComponentBase
{
	[System.Serializable]
	public class AnimationSpeedData
	{
		public AnimationClip	Clip;
		public float			NewSpeed;
	}
	
	public AnimationSpeedData[]	AnimationSpeedSet;
	
	void Start ()
	{	
		foreach(AnimationSpeedData d in AnimationSpeedSet)
		{
			AnimationState state = animation[d.Clip.name];
			state.speed = d.NewSpeed;
		}
	}
}
