/*
 * Renders a multi-zone bar as a textured plane and supplies the bar geometry for the base
 * controller. Initialize stores the settings through the base and sizes a plane mesh from the look
 * material's texture. It then paints a generated texture in which each zone has its configured
 * colour, blended into the next zone's colour near each boundary. GetControlledPosition maps the
 * stored 0..1 value onto the rendered bounds, and Update reports the current zone through
 * StayInZone every frame once a position exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineEx;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MultiZoneIndicatorController : MultiZoneIndicator.IndicatorController
{
	static private Texture2D MakeZonesTexture(int width,
	                                          List<MultiZoneIndicator.ZoneEntry> zones,
	                                          MultiZoneIndicatorLook.LookSettings look)
	{
		// Zones with no matching ZoneLook index are drawn black.
		Func<int, Color> getIndexColor = index =>
		{
			var lk = look.Zones.Find(z => z.Index == index);
			return lk != null ? lk.Color : Color.black;
		};

		// Width, in 0..1 units, of the blend band that ends at each zone's upper bound.
		var delta = 0.07f;
		var texture = Tools.TextureGenerator.GenerateLinearTexture(width,
		                                                           false,
		                                                           false,
		                                                           offset =>
		                                                           {
			                                                           var zone = MultiZoneIndicator.GetZoneAtOffset(zones, offset);
			                                                           var centerColor = getIndexColor(zone.Index);
			                                                           var c = centerColor;
			                                                           // The blend is skipped when offset is within delta
			                                                           // of the right end.
			                                                           if (offset + delta < 1f)
			                                                           {
				                                                           var zone2 = MultiZoneIndicator.GetZoneAtOffset(zones,
				                                                                                                          offset +
				                                                                                                          delta);
				                                                           if (zone2 != zone)
				                                                           {
					                                                           var color2 = getIndexColor(zone2.Index);
					                                                           // i falls from 1 to 0 across the band. With zone
					                                                           // bounds 0.5 and 1.0, offset 0.46 gives i of about
					                                                           // 0.57, so the colour is 57% this zone's and 43% the
					                                                           // next zone's.
					                                                           var i = (zone.Offset - offset) / delta;
					                                                           c = Color.Lerp(color2, centerColor, i);
				                                                           }
			                                                           }
			                                                           return c;
		                                                           });
		return texture;
	}

	public override void Initialize(MultiZoneIndicator.IndicatorSettings settings,
	                                MultiZoneIndicatorLook.LookSettings look)
	{
		// Runs first so that GetZone has settings before anything uses them.
		base.Initialize(settings, look);

		var meshFilter = this.gameObject.GetOrAddComponent<MeshFilter>();
		var renderer = this.gameObject.GetOrAddComponent<MeshRenderer>();

		// The size is read before mainTexture is replaced below; in the other order, with no
		// _BackTex, GetSize would return the generated texture's size.
		var textureSize = look.GetSize();
		meshFilter.mesh = GeomUtils.CreatePlaneMesh(textureSize.x, textureSize.y);
		renderer.material = look.IndicatorMaterial;
		renderer.material.mainTexture = MakeZonesTexture(256, settings.Zones, look);
	}

	#region IndicatorController implementation
	/// <summary>
	/// Left edge plus value times width: bounds from x -128 to 128 with value 0.75 give 64. The
	/// result sits 0.05 toward -z from the bar so it doesn't share the bar's depth.
	/// </summary>
	protected override Vector3 GetControlledPosition(float value)
	{
		var myBounds = renderer.bounds;
		var xOrigin = myBounds.center.x - myBounds.extents.x;
		var controlXPos = xOrigin + value*myBounds.size.x;
		return new Vector3(controlXPos, myBounds.center.y, transform.position.z - .05f);
	}
	#endregion

	#region Unity callbacks
	private void Update()
	{
		// Position stays -1 until it is first set, so nothing is raised before then.
		if (this.Position >= 0f)
		{
			var zone = GetZone(this.Position);
			RaiseStayInZone(zone.Index);
		}
	}
	#endregion
}
