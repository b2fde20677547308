/*
 * Fades a matched destination out instead of tinting it, keeping its rgb and taking alpha to zero.
 * The return to the initial look fades alpha back from zero on the initial rgb when fully
 * transparent, and otherwise uses the normal color lerp.
 */
using System;
using UnityEngine;


public class PaintDestinationHideOnCorrect : PaintDestinationGeneric
{
	protected override Coroutine BlendToCorrect(float time, Color color)
	{
		Color currentColor = CurrentColor;
		// The color is read once before the blend, so only alpha changes, e.g. at b = 0.25 alpha
		// becomes 0.75.
		return StartBlenderCoroutine(time, (b) =>
		{
			CurrentColor = currentColor.SetAlpha(1 - b);
		});
	}

	protected override Coroutine BlendToInitial(float time)
	{
		Coroutine setColor = null;

		if (CurrentColor.a == 0)
		{
			Color initial = InitialColor;
			setColor = StartBlenderCoroutine(time, (a) =>
			{
				CurrentColor = new Color(initial.r, initial.g, initial.b, a);
			});
		}
		else
		{
			setColor = base.BlendToInitial(time);
		}
		return setColor;
	}
}
