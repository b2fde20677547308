/*
 * Describes a multi-zone bar's appearance: the material to draw it with, a colour for each zone
 * index, and a bar size. The size comes from the material's _BackTex, else its _MainTex, or is
 * zero when there is no material or texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiZoneIndicatorLook : MonoBehaviour
{
	[Serializable]
	public class ZoneLook
	{
		public int Index;
		public Color Color;
	}

	[Serializable]
	public class LookSettings
	{
		public Material IndicatorMaterial;
		public List<ZoneLook> Zones = new List<ZoneLook>();

		public Vector2 GetSize()
		{
			var m = IndicatorMaterial;
			if (m == null)
			{
				return Vector2.zero;
			}
			var tex = m.GetTexture("_BackTex");
			if (tex == null)
			{
				tex = m.GetTexture("_MainTex");
			}
			if (tex == null)
			{
				return Vector2.zero;
			}
			return new Vector2(tex.width, tex.height);
		}
	}

	public LookSettings Settings = new LookSettings();
}
