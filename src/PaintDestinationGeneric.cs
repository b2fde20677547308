/*
 * Blends a destination's color via the object's GetColor and SetColor, capturing the starting
 * color in OnStart as the initial look. Every blend runs from the current color, so an interrupted
 * blend continues without a jump; the incorrect and correct blends both lerp to the given color.
 */
using System;
using System.Linq;
using UnityEngine;


public class PaintDestinationGeneric : PaintColorDestinationBase
{
	Color m_initialColor;
	protected Color InitialColor { get { return m_initialColor; } }

	protected override void OnStart()
	{
		m_initialColor = CurrentColor;
	}

	/// <summary>
	/// Virtual so subclasses can read and write the color somewhere other than the object's own
	/// renderers.
	/// </summary>
	protected virtual Color CurrentColor
	{
		get { return gameObject.GetColor(); }
		set { gameObject.SetColor(value); }
	}

	Coroutine BlendColor(Color from, Color to, float time)
	{
		return StartBlenderCoroutine(time, (c) =>
		{
			CurrentColor = Color.Lerp(from, to, c);
		});
	}

	protected override Coroutine BlendToIncorrect(float time, Color color)
	{
		return BlendColor(CurrentColor, color, time);
	}

	protected override Coroutine BlendToCorrect(float time, Color color)
	{
		return BlendColor(CurrentColor, color, time);
	}

	protected override Coroutine BlendToInitial(float time)
	{
		return BlendColor(CurrentColor, m_initialColor, time);
	}
}
