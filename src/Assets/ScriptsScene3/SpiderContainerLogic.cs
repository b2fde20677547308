/*
 * Runs one spider on its web. Activate lowers the spider to WebTargetPosition and then enables its
 * collider. A touch grabs the spider, touch updates drag it vertically between SpiderMaxDown and
 * SpiderMaxUp, and release either snaps it back if it is at or above the target or starts a damped
 * swing if it is below. The swing alternates MoveTo legs between m_targetUp and m_targetDown,
 * while two ValueTo tweens pull both targets toward the target height. Spring updates compare y
 * with the previous frame to raise the up and down events. Touches are ignored while an arrow is
 * flying.
 */
using System;
using System.Linq;

using UnityEngine;
using static GEvents;

[RequireComponent(typeof(AutoSubscriber))]
[ComponentDescription(Name="Spider Logic", WorkingScene="scene-03")]
public class SpiderContainerLogic : ComponentBase
{
	public EventPoint OnSpiderIdle = new EventPoint();
	public EventPoint OnSpiderUp = new EventPoint();
	public EventPoint OnSpiderDown = new EventPoint();
	public EventPoint OnWebActivate = new EventPoint();
	public EventPoint OnStartMoveSpider = new EventPoint();

	public Transform WebTargetPosition;
	public Transform SpiderMaxDown;
	public Transform SpiderMaxUp;
	public float AttenuationTime = 5f;

	/// <summary>
	/// Base duration of one move, used for activation, snapping back and as the base of each swing
	/// leg.
	/// </summary>
	private float m_fullWebTime = 0.5f;

	private bool m_spiderMoved = false;
	private Vector3 m_startSpiderPosition;

	private Vector3 m_targetUp = Vector3.zero;
	private Vector3 m_targetDown = Vector3.zero;

	private bool m_arrowFlying = false;
	/// <summary>
	/// Starts at float.MaxValue so the first spring update reports a downward move.
	/// </summary>
	private float m_prevValue = float.MaxValue;

	private bool m_spiderSwing = false;

	private void Activate()
	{
		Vector3 position = transform.position;
		position.y = WebTargetPosition.position.y;
		iTween.MoveTo(gameObject, Utils.Hash("position", position, "time", m_fullWebTime, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnWebActivateComplete", "oncompletetarget", gameObject));
	}

	private void OnWebActivateComplete()
	{
		// The collider is enabled only here, once the descent has finished.
		this.collider.enabled = true;
		OnWebActivate.Raise(gameObject);
	}

	[EventHandler]
	private void DoArrow( ActionDoArrow.DoArrow ev )
	{
		m_arrowFlying = ev.State;
	}

	private void SpiderTouch()
	{
		if( m_arrowFlying )
		{
			return;
		}
		// Stops any running swing or snap, so the drag starts from the spider's current position.
		iTween.Stop( gameObject );
		OnSpiderIdle.Raise(gameObject);
		m_startSpiderPosition = transform.position;
		m_spiderMoved = true;
	}

	[EventHandler]
	private void OnTouchUpdate( InputEvents.TouchUpdated ev )
	{
		if( m_spiderMoved )
		{
			if( !m_arrowFlying )
			{
				Vector3 touchPosition = Camera.main.ScreenToWorldPoint(ev.Position);
				// A touch outside the allowed band leaves the spider where it is rather than
				// clamping it to the band.
				if( touchPosition.y <= SpiderMaxUp.position.y && touchPosition.y >= SpiderMaxDown.position.y )
				{
					Vector3 position = transform.position;
					position.y = touchPosition.y;
					transform.position = position;
				}
			}
		}
	}

	[EventHandler]
	private void OnTouchEnd( InputEvents.TouchEnded ev )
	{
		if( !m_spiderMoved || m_arrowFlying )
		{
			return;
		}

		m_spiderMoved = false;
		
		// Released at or above the target, the spider snaps back without swinging.
		if( transform.position.y >= WebTargetPosition.position.y )
		{
			Vector3 position = transform.position;
			position.y = WebTargetPosition.position.y;
			iTween.MoveTo( gameObject, Utils.Hash("position",  position, "time", m_fullWebTime, "easetype", iTween.EaseType.easeOutSine) );
		}
		else
		{
			m_targetDown = m_targetUp = gameObject.transform.position;
			// Mirrors the release point around the target. Example: released at y=2 with the
			// target at y=5, m_targetUp.y = 2 - 2*(2-5) = 8, three units above the target.
			m_targetUp.y -= 2 * (gameObject.transform.position.y - WebTargetPosition.position.y);
			// Fraction of the maximum pull. Example: target 5, max down 0, release at 2 gives
			// percent = (2-5)/(0-5) = 0.6. The leg then takes 0.5*(1+0.6) = 0.8 s, and damping
			// takes AttenuationTime*0.6.
			float percent = (gameObject.transform.position.y - WebTargetPosition.position.y)/(SpiderMaxDown.position.y - WebTargetPosition.position.y);
			iTween.MoveTo( gameObject, Utils.Hash("position",  m_targetUp, "time", m_fullWebTime*(1 + Mathf.Abs(percent)), "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "OnWebSpringUpdate", "onupdatetarget", gameObject, "oncomplete", "OnSpiderUpComplete", "oncompletetarget", gameObject) );
			// Both damping tweens share the same duration and the same completion handler. That
			// handler's iTween.Stop ends every tween on this object, the swing included.
			iTween.ValueTo( gameObject, Utils.Hash("from", m_targetUp.y, "to", WebTargetPosition.position.y, "time", AttenuationTime*percent, "easetype", iTween.EaseType.linear, "onupdate", "OnTargetUpUpdate", "onupdatetarget", gameObject, "oncomplete", "AttenuationComplete", "oncompletetarget", gameObject));
			iTween.ValueTo( gameObject, Utils.Hash("from", gameObject.transform.position.y, "to", WebTargetPosition.position.y, "time", AttenuationTime*percent, "easetype", iTween.EaseType.linear, "onupdate", "OnTargetDownUpdate", "onupdatetarget", gameObject, "oncomplete", "AttenuationComplete", "oncompletetarget", gameObject));
			OnStartMoveSpider.Raise(gameObject);
		}
	}

	private void OnSpiderUpComplete()
	{
		// Recomputed from the current height, so leg times shrink toward m_fullWebTime as the
		// targets close in on the web height.
		float percent = (gameObject.transform.position.y - WebTargetPosition.position.y)/(SpiderMaxDown.position.y - WebTargetPosition.position.y);
		iTween.MoveTo( gameObject, Utils.Hash("position",  m_targetDown, "time", m_fullWebTime*(1 + Mathf.Abs(percent)), "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "OnWebSpringUpdate", "onupdatetarget", gameObject, "oncomplete", "OnSpiderDownComplete", "oncompletetarget", gameObject) );
	}
	
	private void OnSpiderDownComplete()
	{
		float percent = (gameObject.transform.position.y - WebTargetPosition.position.y)/(SpiderMaxDown.position.y - WebTargetPosition.position.y);
		iTween.MoveTo( gameObject, Utils.Hash("position",  m_targetUp, "time", m_fullWebTime*(1 + Mathf.Abs(percent)), "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "OnWebSpringUpdate", "onupdatetarget", gameObject, "oncomplete", "OnSpiderUpComplete", "oncompletetarget", gameObject) );
	}

	private void OnTargetUpUpdate( float value )
	{
		m_targetUp.y = value;
	}

	private void OnTargetDownUpdate( float value )
	{
		m_targetDown.y = value;
	}
	
	private void AttenuationComplete()
	{
		// Settles at the target over 0.25 s, and OnPrepareSpider then raises OnSpiderIdle.
		iTween.Stop( gameObject );
		Vector3 position = transform.position;
		position.y = WebTargetPosition.position.y;
		iTween.MoveTo( gameObject, Utils.Hash("position",  position, "time", 0.25f, "easetype", iTween.EaseType.linear, "onupdate", "OnWebSpringUpdate", "onupdatetarget", gameObject, "oncomplete", "OnPrepareSpider", "oncompletetarget", gameObject) );
	}

	private void OnPrepareSpider()
	{
		OnSpiderIdle.Raise(gameObject);
	}

	private void OnWebSpringUpdate()
	{
		float currentPosition = gameObject.transform.position.y;
		// Equal heights count as a downward move.
		if( currentPosition > m_prevValue )
		{
			OnSpiderUp.Raise(gameObject);
		}
		else
		{
			OnSpiderDown.Raise(gameObject);
		}

		m_prevValue = currentPosition;
	}

	[EventHandler]
	private void OnProgressDone( ProgressTextHelper.ProgressDone ev )
	{
		this.collider.enabled = false;
	}
}
