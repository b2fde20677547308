using System;
using UnityEngine;

public class ActiveZoneIndicatorLook : MonoBehaviour
{
	public enum LookStyleType
	{
		/// <summary>
		/// SimpleColored generates a gradient texture with Texture1 as an optional overlay.
		/// Textured tints Texture1 and Texture2 with Color1 and Color2.
		/// </summary>
		SimpleColored,
		Textured,
	}

	[Serializable]
	public class LookSettings
	{
		// ÐÑÐ¸Ð¼ÐµÑÐ°Ð½Ð¸Ðµ: Ð² Ð½ÐµÐºÐ¾ÑÐ¾ÑÑÑ ÑÐµÐ¶Ð¸Ð¼Ð°Ñ Ð½Ð°Ð»Ð¸ÑÐ¸Ðµ ÑÐµÐºÑÑÑÑ Ð½Ðµ Ð¿ÑÐ¾Ð²ÐµÑÑÐµÑÑÑ, Ð½Ð¾ UseCustomSize Ð²ÑÐµÐ³Ð´Ð° Ð¾ÑÐ¼ÐµÑÐ°ÐµÑÑÑ
		// Ð¿ÑÐ¸ Ð½Ð°Ð»Ð¸ÑÐ¸Ð¸ Ñ Ð½Ð° ÑÐµÐºÑÑÑÐµ.
		public LookStyleType LookStyle = LookStyleType.Textured;
		public Material ElementsMaterial;
		public Texture2D Texture1;
		public Texture2D Texture2;
		/// <summary>
		/// True, or a missing Texture1, makes CustomSize the plane size instead of Texture1's pixel
		/// size.
		/// </summary>
		public bool UseCustomSize = true;
		public Vector2 CustomSize = new Vector2(350, 20);
		public Color Color1 = Color.white;
		public Color Color2 = Color.white;
		/// <summary>
		/// Applied only to the background plane.
		/// </summary>
		public Vector2 LineScale = Vector2.one;
	}

	public LookSettings Settings = new LookSettings();
}
