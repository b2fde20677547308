/*
 * Splits a 0..1 bar into consecutive zones and reports which zone a moving position is in. Each
 * ZoneEntry gives a zone its upper Offset bound, and GetZoneAtOffset resolves a value to its zone.
 * On Awake the component creates a MultiZoneIndicatorController child at its own position, hands
 * it ControlledTransform and publishes it as Controller. The controller's Position setter raises
 * LeaveZone and EnterZone as the value crosses bounds, and moves the controlled transform along
 * the bar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineEx;

public class MultiZoneIndicator : MonoBehaviour
{
	[Serializable]
	public class ZoneEntry
	{
		public int Index;
		/// <summary>
		/// Upper bound of this zone in 0..1; the lower bound is the previous entry's Offset, or 0
		/// for the first entry.
		/// </summary>
		public float Offset;
	}

	public abstract class IndicatorController : MonoBehaviour
	{
		private IndicatorSettings m_settings;
		/// <summary>
		/// -1 means no position has been set yet; the first assignment then raises only EnterZone.
		/// </summary>
		private float m_value = -1f;
		protected Transform m_controlledTransform;
		public event Action<int> LeaveZone;
		public event Action<int> EnterZone;
		public event Action<int> StayInZone;

		public virtual void Initialize(IndicatorSettings settings, MultiZoneIndicatorLook.LookSettings look)
		{
			m_settings = settings;
		}

		public ZoneEntry GetZone(float offset)
		{
			return MultiZoneIndicator.GetZoneAtOffset(m_settings.Zones, offset);
		}

		public float Position
		{
			get { return m_value; }
			set
			{
				var clamped = Mathf.Clamp01(value);
				// Right-to-left bars store the mirrored value, and the getter returns it as
				// stored: setting 0.2 stores 0.8.
				if (!m_settings.FromLeftToRight)
				{
					clamped = (1f - clamped);
				}
				if (m_value != clamped)
				{
					var oldZone = m_value >= 0f ? GetZone(m_value) : null;
					// The zones must cover every clamped value, because newZone is used directly.
					var newZone = GetZone(clamped);
					if (oldZone == null)
					{
						RaiseEnterZone(newZone.Index);
					}
					else if (oldZone.Index != newZone.Index)
					{
						RaiseLeaveZone(oldZone.Index);
						RaiseEnterZone(newZone.Index);
					}

					m_value = clamped;
					if (m_controlledTransform != null)
					{
						m_controlledTransform.position = this.GetControlledPosition(m_value);
					}
				}
			}
		}

		public Transform ControlledTransform
		{
			get { return m_controlledTransform; }
			set
			{
				m_controlledTransform = value;
				m_controlledTransform.position = this.GetControlledPosition(m_value);
			}
		}

		/// <summary>
		/// Maps a stored 0..1 value to a world position on the bar.
		/// </summary>
		protected abstract Vector3 GetControlledPosition(float value);

		protected void RaiseLeaveZone(int index)
		{
			if (LeaveZone != null) LeaveZone(index);
		}

		protected void RaiseEnterZone(int index)
		{
			if (EnterZone != null) EnterZone(index);
		}

		protected void RaiseStayInZone(int index)
		{
			if (StayInZone != null) StayInZone(index);
		}
	}

	[Serializable]
	public class IndicatorSettings
	{
		public List<ZoneEntry> Zones = new List<ZoneEntry>();
		public bool FromLeftToRight = true;
	}

	public Transform ControlledTransform;
	public MultiZoneIndicatorLook.LookSettings LookSettings = new MultiZoneIndicatorLook.LookSettings();
	public IndicatorSettings Settings = new IndicatorSettings();

	/// <summary>
	/// Filled in Awake, so it is null until then.
	/// </summary>
	[NonSerialized]
	public IndicatorController Controller;

	/// <summary>
	/// Linear scan that returns the first zone whose range prevOffset..Offset contains offset; a
	/// value exactly on a bound goes to the earlier zone. Example with offsets 0.3, 0.7 and 1.0:
	/// 0.5 gives the second zone and 0.3 gives the first. Offsets are read as ascending, and null
	/// comes back for an empty list or a value past the last Offset.
	/// </summary>
	public static ZoneEntry GetZoneAtOffset(List<ZoneEntry> zones, float offset)
	{
		ZoneEntry result = null;
		var prevOffset = 0f;
		for (var i = 0; i < zones.Count && result == null; ++i)
		{
			var zone = zones[i];
			if (prevOffset <= offset && offset <= zone.Offset)
			{
				result = zone;
			}
			prevOffset = zone.Offset;
		}
		return result;
	}

	public static IndicatorController CreateInstance(IndicatorSettings settings, MultiZoneIndicatorLook.LookSettings look)
	{
		var go = new GameObject("Multizone Indicator", typeof(MultiZoneIndicatorController));
		var controller = go.GetComponent<MultiZoneIndicatorController>();
		controller.Initialize(settings, look);
		return controller;
	}

	private void Awake()
	{
		var controller = MultiZoneIndicator.CreateInstance(Settings, LookSettings);
		// Parented at local zero so the bar is centred on this object.
		controller.transform.parent = this.transform;
		controller.transform.localPosition = Vector3.zero;

		if (ControlledTransform != null)
		{
			controller.ControlledTransform = ControlledTransform;
		}
		Controller = controller;
	}

	public static void DrawGizmos(GameObject host,
	                              List<ZoneEntry> zones,
	                              MultiZoneIndicatorLook.LookSettings lookSettings)
	{
		// Only the bar outline is drawn, sized from the look's texture; the box has zero size when
		// there is no material or texture.
		Vector2 size = lookSettings.GetSize();
		Gizmos.DrawWireCube(host.transform.position, new Vector3(size.x, size.y, 2));
	}

	private void OnDrawGizmosSelected()
	{
		DrawGizmos(gameObject,
		           Settings.Zones,
		           LookSettings);
	}
}
