/*
 * Builds the visible bar for an active-zone indicator out of plane meshes and moves a controlled
 * transform along it. The constructor picks a bar size and creates the background plane under the
 * host. For the SimpleColored style it paints a generated gradient texture and can add a
 * foreground sprite plane; for the other style it adds a separate plane covering the active zone.
 * Position keeps a clamped 0..1 value and, whenever it changes, SetControlledPosition maps it onto
 * the background's world bounds. Dispose destroys the created objects, and any reposition after
 * that throws.
 */
using System;
using UnityEngine;
using UnityEngineEx;

public partial class ActiveZoneIndicator : MonoBehaviour
{
	private class DefaultIndicator : IDisposable, IActiveZoneIndicator
	{
		/// <summary>
		/// Root of every plane this class creates; destroying it in Dispose removes the child
		/// planes with it.
		/// </summary>
		private GameObject m_obj;
		/// <summary>
		/// Last clamped position in 0..1; it starts at 0.
		/// </summary>
		private float m_targetValue;
		private Transform m_controlledTransform;
		/// <summary>
		/// x holds ActiveZoneMin and y holds ActiveZoneMax, copied once, so later edits to the
		/// settings object are not seen here.
		/// </summary>
		private Vector2 m_activeZone;

		public DefaultIndicator(GameObject host,
		                        IndicatorSettings indicatorSettings,
		                        ActiveZoneIndicatorLook.LookSettings lookSettings)
		{
			m_activeZone = new Vector2(indicatorSettings.ActiveZoneMin,
			                           indicatorSettings.ActiveZoneMax);

			m_obj = new GameObject("Zone Indicator", typeof(MeshFilter), typeof(MeshRenderer));
			if (host != null)
			{
				m_obj.transform.parent = host.transform;
			}
			// With no host this puts the bar at the world origin, and GetZoneBounds then centres
			// the zone there too.
			m_obj.transform.localPosition = Vector3.zero;

			var width = 0f;
			var height = 0f;
			// Texture dimensions are used only when a texture exists and custom size is off. For
			// example, a 512x32 texture with UseCustomSize false gives a 512x32 bar; otherwise
			// CustomSize is used (350x20 by default).
			if (lookSettings.UseCustomSize || lookSettings.Texture1 == null)
			{
				width = lookSettings.CustomSize.x;
				height = lookSettings.CustomSize.y;
			}
			else
			{
				width = lookSettings.Texture1.width;
				height = lookSettings.Texture1.height;
			}

			var mrenderer = m_obj.GetComponent<MeshRenderer>();
			// Renderer.material hands back a per-renderer instance, so the colour and texture set
			// below don't change ElementsMaterial itself or the other planes.
			mrenderer.material = lookSettings.ElementsMaterial;
			var meshFilter = m_obj.GetComponent<MeshFilter>();
			// LineScale stretches only this background plane; the foreground and zone planes below
			// use the unscaled width and height.
			meshFilter.mesh = GeomUtils.CreatePlaneMesh(
				width * lookSettings.LineScale.x,
				height * lookSettings.LineScale.y);

			if (lookSettings.LookStyle == ActiveZoneIndicatorLook.LookStyleType.SimpleColored)
			{
				// A white tint lets the generated gradient show its own colours unchanged.
				mrenderer.material.color = Color.white;
				mrenderer.material.mainTexture = MakeTexture(indicatorSettings.ActiveZoneMin,
				                                             indicatorSettings.ActiveZoneMax,
				                                             lookSettings.Color1,
				                                             lookSettings.Color2);

				if (lookSettings.Texture1 != null)
				{
					// ÐÐ±ÑÐ°Ð·ÑÐµÐ¼ ÑÐ¿ÑÐ°Ð¹ÑÐ¾Ð²ÑÐ¹ Indicator
					var foreground = new GameObject("Foreground", typeof(MeshFilter), typeof(MeshRenderer));
					foreground.transform.parent = m_obj.transform;
					// Moved 0.01 along -z so it doesn't sit at the same depth as the background.
					foreground.transform.localPosition = new Vector3(0, 0, -.01f);
					foreground.GetComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(width, height);

					var foregroundRenderer = foreground.GetComponent<MeshRenderer>();
					foregroundRenderer.material = lookSettings.ElementsMaterial;
					foregroundRenderer.material.color = Color.white;
					foregroundRenderer.material.mainTexture = lookSettings.Texture1;
				}
			}
			else
			{
				mrenderer.material.color = lookSettings.Color1;
				mrenderer.material.mainTexture = lookSettings.Texture1;

				var zone = new GameObject("Active Zone", typeof(MeshFilter), typeof(MeshRenderer));
				zone.transform.parent = m_obj.transform;

				// The zone is measured from m_obj, which sits at the host's position, so it lines
				// up with the unscaled bar.
				var zoneBounds = GetZoneBounds(m_obj, indicatorSettings, width, height);
				zone.GetComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(zoneBounds.size.x, zoneBounds.size.y);
				// Set in world space from the bounds centre, with the same -0.01 z offset as the
				// foreground.
				zone.transform.position = new Vector3(zoneBounds.center.x,
				                                      zoneBounds.center.y,
				                                      zoneBounds.center.z - .01f);
				var zoneRenderer = zone.GetComponent<MeshRenderer>();
				zoneRenderer.material = lookSettings.ElementsMaterial;
				zoneRenderer.material.color = lookSettings.Color2;
				zoneRenderer.material.mainTexture = lookSettings.Texture2;
			}
		}

		#region IActiveZoneIndicator Members
		GameObject IActiveZoneIndicator.GetGameObject()
		{
			return m_obj;
		}

		float IActiveZoneIndicator.Position
		{
			get { return m_targetValue; }
			set
			{
				// Equal values are ignored, so assigning the current value (0 at first) does not
				// move the controlled transform.
				var clamped = Mathf.Clamp01(value);
				if (m_targetValue != clamped)
				{
					m_targetValue = clamped;
					this.SetControlledPosition(m_targetValue);
				}
			}
		}

		Vector2 IActiveZoneIndicator.ActiveZone
		{
			get { return m_activeZone; }
		}

		Transform IActiveZoneIndicator.ControlledTransform
		{
			get { return m_controlledTransform; }
			set
			{
				m_controlledTransform = value;
				// Repositions at once, so a transform assigned after Position was set still lands
				// at the right spot.
				SetControlledPosition(m_targetValue);
			}
		}
		#endregion

		#region IDisposable members
		void IDisposable.Dispose()
		{
			// The null check makes a second Dispose do nothing.
			if (m_obj != null)
			{
				GameObject.Destroy(m_obj);
				m_obj = null;
			}
		}
		#endregion

		#region Private function members
		/// <summary>
		/// Maps value onto the background's world bounds as left edge plus value times width. With
		/// bounds centred at x=0 and 350 wide, value 0.1 gives -175 + 35 = -140. y follows the bar
		/// centre and the target keeps its own z.
		/// </summary>
		private void SetControlledPosition(float value)
		{
			if (m_obj == null)
			{
				throw new InvalidOperationException("Indicator object not initialized or already disposed");
			}
			if (m_controlledTransform != null)
			{
				var myBounds = m_obj.renderer.bounds;
				var myCenter = myBounds.center;
				var xOrigin = myCenter.x - myBounds.extents.x; // ÐÐµÐ²ÑÐ¹ ÐºÑÐ°Ð¹
				var controlXPos = xOrigin + value * myBounds.size.x;
				m_controlledTransform.position = new Vector3(controlXPos,
				                                             myCenter.y,
				                                             m_controlledTransform.position.z);
			}
		}

		/// <summary>
		/// Builds a 256-sample gradient: color1 outside the zone, and inside it a blend toward
		/// color2 that peaks at the zone's middle.
		/// </summary>
		private static Texture2D MakeTexture(float zoneMin, float zoneMax, Color color1, Color color2)
		{
			// zoneR widens the zone on both sides; at zero the range is exactly
			// ActiveZoneMin..ActiveZoneMax.
			var zoneR = .0f;
			var zoneStart = zoneMin - zoneR;
			var zoneEnd = zoneMax + zoneR;
			var activeZoneWidth = zoneEnd - zoneStart;
			// Half the zone width, measured from zoneStart, not an absolute coordinate.
			var zoneCenter = activeZoneWidth / 2f;

			return Tools.TextureGenerator.GenerateLinearTexture(256, false, false, (value) =>
			{
				var result = color1;
				var inZone = value >= zoneStart && value <= zoneEnd;
				if (inZone)
				{
					var d = value - zoneStart;
					// Worked numbers for a zone of 0.25..0.75: zoneCenter is 0.25. At 0.5, d is
					// 0.25 and the offset is 0, so 1.1 clamps to 1 and the result is pure color2.
					// At the edge 0.25 the offset is 1, giving 0.1, so the colour is 90% color1.
					var centerOffset = Mathf.Abs(d - zoneCenter) / zoneCenter;
					centerOffset = Mathf.Clamp01(1 - centerOffset + 0.1f);
					result = Color.Lerp(color1, color2, centerOffset);
				}
				return result;
			});
		}
		#endregion
	}
}
