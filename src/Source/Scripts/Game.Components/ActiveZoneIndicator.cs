/*
 * Holds an active-zone indicator's serialized zone range and look, and provides static helpers for
 * it. CreateInstance builds the DefaultIndicator behind the IActiveZoneIndicator interface.
 * GetZoneBounds computes where the active zone sits on a bar of a given size, and DrawGizmos
 * previews the bar and zone in the editor.
 */
using System;
using UnityEngine;
using UnityEngineEx;

public partial class ActiveZoneIndicator : MonoBehaviour
{
	[Serializable]
	public class IndicatorSettings
	{
		/// <summary>
		/// Fractions of the bar width, with 0 at the left edge; the defaults mark the middle half.
		/// </summary>
		public float ActiveZoneMin = .25f;
		public float ActiveZoneMax = .75f;
	}

	public IndicatorSettings Settings = new IndicatorSettings();
	public ActiveZoneIndicatorLook.LookSettings LookSettings = new ActiveZoneIndicatorLook.LookSettings();

	public interface IActiveZoneIndicator : IDisposable
	{
		GameObject GetGameObject();

		float Position { get; set; }

		Vector2 ActiveZone { get; }

		Transform ControlledTransform { get; set; }
	}

	public static IActiveZoneIndicator CreateInstance(GameObject host,
	                                                  IndicatorSettings indicatorSettings,
	                                                  ActiveZoneIndicatorLook.LookSettings lookSettings)
	{
		return new DefaultIndicator(host,
		                            indicatorSettings,
		                            lookSettings);
	}

	/// <summary>
	/// Example: host at x=0, width 350, zone 0.25..0.75 gives left -175, zoneWidth 175 and centre
	/// -175 + 87.5 + 87.5 = 0. The height shrinks to 95% of the bar.
	/// </summary>
	public static Bounds GetZoneBounds(GameObject host, IndicatorSettings settings, float width, float height)
	{
		var left = host.transform.position.x - width/2;
		var zoneWidth = (settings.ActiveZoneMax - settings.ActiveZoneMin) * width;

		return new Bounds(new Vector3(left + settings.ActiveZoneMin * width + zoneWidth / 2,
		                              host.transform.position.y,
		                              host.transform.position.z),
		                  new Vector3(zoneWidth, height * .95f, .9f));
	}

	public static void DrawGizmos(GameObject host, IndicatorSettings settings, ActiveZoneIndicatorLook.LookSettings lookSettings)
	{
		Gizmos.color = lookSettings.Color1;
		var width = lookSettings.CustomSize.x;
		var height = lookSettings.CustomSize.y;
		// Same size rule as the runtime constructor: texture dimensions are used only when
		// UseCustomSize is off and a texture is set.
		if (!lookSettings.UseCustomSize && lookSettings.Texture1 != null)
		{
			width = lookSettings.Texture1.width;
			height = lookSettings.Texture1.height;
		}
		Gizmos.DrawWireCube(host.transform.position, new Vector3(width, height, 1));

		Gizmos.color = lookSettings.Color2;
		var zone = GetZoneBounds(host, settings, width, height);
		Gizmos.DrawCube(zone.center, zone.size);
	}
}
