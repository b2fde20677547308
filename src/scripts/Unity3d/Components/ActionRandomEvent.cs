using UnityEngine;

using System;

/// <summary>
/// Raise specified event depending of the propability.
/// </summary>
[ComponentDescriptionAttribute(Name = "Random Event")]
public class ActionRandomEvent : ActionBase
{
	public EventPoint	OnEvent = new EventPoint();
	public float		Propability;

	protected override void DoActionImpl (GameObject target)
	{
		// Propability is a percentage: 25 fires about one call in four, and 100 always fires.
		float rand = UnityEngine.Random.Range(0.0f, 100.0f);
		if (rand <= Propability)
		{
			OnEvent.Raise(gameObject);
		}
	}
}
