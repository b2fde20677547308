/*
 * Turns time spent inside an active zone into progress on a radial bar; callers move the marker
 * through TargetPosition. Awake builds the radial and zone indicators from IndicatorLook and lets
 * the zone indicator drive the radial indicator's transform. Start fixes the starting position and
 * the in-zone flag. Each frame, Update fills or drains progress, plays or stops the step sound on
 * entering or leaving the zone, and fires ProgressDone and OnProgressDone once each time the bar
 * becomes full. HideIndicator and ShowIndicator fade every child renderer and sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineEx;

[ComponentDescription(Name = "Complex Indicator")]
public class ComplexIndicator : ComponentBase
{
	public ComplexIndicatorLook IndicatorLook;
	public ActiveZoneIndicator.IndicatorSettings ZoneIndicatorSettings = new ActiveZoneIndicator.IndicatorSettings();
	/// <summary>
	/// Seconds of continuous stay in the zone needed to fill the bar from 0 to 1; for example, 3
	/// gives a rate of 1/3 per second.
	/// </summary>
	public float TargetTime = 3f;
	/// <summary>
	/// Seconds for a full bar to drain once the marker is outside the zone.
	/// </summary>
	public float ResetTargetTime = .5f;
	public EventPoint ProgressDone = new EventPoint();

	public event Action OnProgressDone;

	private RadialProgressIndicator.IRadialProgressIndicator m_progressIndicator;
	private ActiveZoneIndicator.IActiveZoneIndicator m_targetIndicator;
	/// <summary>
	/// Latches completion so the done events fire once per fill; it is cleared whenever progress
	/// drops below 1.
	/// </summary>
	private bool m_isDone;
	/// <summary>
	/// Zone state from the previous frame; Update compares against it to detect entering and
	/// leaving.
	/// </summary>
	private bool m_wasInTargetZone;

	private void Awake()
	{
		if (IndicatorLook == null)
		{
			Debug.LogWarning(Logs.Fmt("Indicator Look not specified for [{0}]", gameObject.name));
			// Deactivating the object keeps Start and Update from running, since both expect the
			// indicators to exist.
			gameObject.SetActive(false);
			return;
		}

		m_progressIndicator = RadialProgressIndicator.CreateInstance(gameObject,
		                                                             IndicatorLook.RadialIndicatorLook);
		m_targetIndicator = ActiveZoneIndicator.CreateInstance(gameObject,
		                                                       ZoneIndicatorSettings,
		                                                       IndicatorLook.ZoneIndicatorLook);
		// The zone indicator moves the radial indicator along its bar, so the radial graphic acts
		// as the marker.
		m_targetIndicator.ControlledTransform = m_progressIndicator.GetGameObject().transform;
		m_progressIndicator.Progress = 0f;
	}

	private void Start()
	{
		// Moves the marker to 0.1 only when that point lies left of the zone, so play starts
		// outside it; otherwise it stays at 0.
		if (ZoneIndicatorSettings.ActiveZoneMin > .1f)
		{
			m_targetIndicator.Position = 0.1f;
		}
		var zoneMin = m_targetIndicator.ActiveZone.x;
		var zoneMax = m_targetIndicator.ActiveZone.y;
		// Seeded here so the first Update doesn't report a false entry.
		m_wasInTargetZone = zoneMin <= m_targetIndicator.Position
		                 && m_targetIndicator.Position <= zoneMax;
	}

	private void Update()
	{
		var zoneMin = m_targetIndicator.ActiveZone.x;
		var zoneMax = m_targetIndicator.ActiveZone.y;
		var inTargetZone = zoneMin <= m_targetIndicator.Position &&
		                   m_targetIndicator.Position <= zoneMax;
		var justEntered = inTargetZone && !m_wasInTargetZone;
		var justLeft = !inTargetZone && m_wasInTargetZone;
		m_wasInTargetZone = inTargetZone;

		if (justEntered && IndicatorLook.RadialIndicatorLook.ProgressStepSound != null)
		{
			IndicatorLook.RadialIndicatorLook.ProgressStepSound.Play();
		}

		if (justLeft && IndicatorLook.RadialIndicatorLook.ProgressStepSound != null)
		{
			IndicatorLook.RadialIndicatorLook.ProgressStepSound.Stop();
		}

		if (inTargetZone)
		{
			// Example: with TargetTime 3 and a 1/60 s frame, progress rises by 1/180 per frame.
			m_progressIndicator.Progress += Time.deltaTime * (1f / this.TargetTime);
			// Completion is detected only when Progress reads exactly 1.
			if (m_progressIndicator.Progress == 1f && !m_isDone)
			{
				gameObject.SafeAccessComponentNw<AudioSource>(a => a.Stop());
				if (IndicatorLook.RadialIndicatorLook.ProgressStepSound != null)
				{
					IndicatorLook.RadialIndicatorLook.ProgressStepSound.Stop();
				}
				m_isDone = true;
				ProgressDone.Raise(gameObject);
				if (OnProgressDone != null) OnProgressDone();
			}
		}
		else if (m_progressIndicator.Progress > 0f)
		{
			gameObject.SafeAccessComponentNw<AudioSource>(a =>
			{
				if (a.isPlaying)
				{
					a.Stop();
				}
			});
			m_progressIndicator.Progress -= Time.deltaTime * (1f / this.ResetTargetTime);
		}
		// Any drop below full re-arms the done events for the next fill.
		if (m_progressIndicator.Progress < 1f)
		{
			m_isDone = false;
		}
	}

	public float TargetPosition
	{
		// Returns 0 before Awake has created the indicator; the setter forwards to the zone
		// indicator, which clamps the value to 0..1.
		get { return m_targetIndicator != null ? m_targetIndicator.Position : 0f; }
		set { m_targetIndicator.Position = value; }
	}

	public void Reset()
	{
		if (m_progressIndicator != null) // the editor calls Reset before Awake
		{
			m_progressIndicator.Progress = 0f;
		}
		m_isDone = false;
	}

	private void OnDrawGizmosSelected()
	{
		if (Application.isPlaying || IndicatorLook == null)
		{
			return;
		}

		ActiveZoneIndicator.DrawGizmos(gameObject,
		                               ZoneIndicatorSettings,
		                               IndicatorLook.ZoneIndicatorLook);
		RadialProgressIndicator.DrawGizmos(gameObject, IndicatorLook.RadialIndicatorLook);
	}

	/// <summary>
	/// Sets Utils.Transparent on every child renderer's material and on every sprite at once, with
	/// no fade.
	/// </summary>
	public void HideIndicatorNow()
	{
		var renderers = this.gameObject.GetComponentsInChildren<Renderer>();
		var sprites = this.gameObject.GetComponentsInChildren<SmoothMoves.Sprite>();

		var cOut = Utils.Transparent;
		foreach (Renderer r in renderers)
		{
			r.material.color = cOut;
		}
		foreach (var sprite in sprites)
		{
			sprite.SetColor(cOut);
		}
	}

	public void HideIndicator(Action f)
	{
		// Fades from white to transparent and calls f afterwards; f may be null.
		StartCoroutine(ChangeColor_Routine(Color.white, Utils.Transparent, f));
	}

	public void ShowIndicator(Action f)
	{
		StartCoroutine(ChangeColor_Routine(Utils.Transparent, Color.white, f));
	}

	/// <summary>
	/// Children are collected once at the start, so objects added during the fade keep their
	/// colour. The callback runs only after the nested ChangeColor coroutine has finished.
	/// </summary>
	private IEnumerator ChangeColor_Routine(Color from, Color to, Action f)
	{
		var renderers = this.gameObject.GetComponentsInChildren<Renderer>();
		var sprites = this.gameObject.GetComponentsInChildren<SmoothMoves.Sprite>();
		yield return StartCoroutine(MotionHelper.ChangeColor(from, to, 1,
			                                                 color =>
			                                                 {
				                                                 foreach (var r in renderers)
				                                                 {
					                                                 r.material.color = color;
				                                                 }
				                                                 foreach (var sprite in sprites)
				                                                 {
					                                                 sprite.SetColor(color);
				                                                 }
			                                                 }));
		if (f != null)
		{
			f();
		}
	}
}
