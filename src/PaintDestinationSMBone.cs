/*
 * Routes a destination's color to named bones of a SmoothMoves bone animation, storing the last
 * value in a field. Reads return that field, which starts white, so the initial color captured in
 * OnStart is white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PaintDestinationSMBone : PaintDestinationGeneric
{
	public SmoothMoves.BoneAnimation Animated;
	public List<string> BoneNames;
	Color m_currentColor = Color.white;

	protected override Color CurrentColor
	{
		get
		{
			return BoneColor;
		}
		set
		{
			BoneColor = value;
		}
	}
	Color BoneColor
	{
		get
		{
			return m_currentColor;
		}
		set
		{
			m_currentColor = value;
			// Each named bone gets the same color at weight 1.
			BoneNames.ForEach(boneName =>
			{
				Animated.SetBoneColor(boneName, m_currentColor, 1.0f);
			});
		}
	}
}
