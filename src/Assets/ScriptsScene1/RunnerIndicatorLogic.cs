/*
 * Moves the runner back and forth between the lower and upper boards with iTween, and reports each
 * time it enters or leaves the band between the two green-zone markers. Motion starts once the
 * teller is done. Each leg's completion callback starts the opposite leg, so the loop keeps
 * running until it is stopped. Every leg calls OnUpdate, which flips the two zone flags so that
 * each crossing raises one green or one red event. IncreaseSpeed snaps the runner to the bottom
 * and shortens the cycle before the loop restarts.
 */
using System;

using UnityEngine;
using static GEvents;

[UserComponent("ПАРАМЕТРЫ БЕГУНКА")]
[ComponentDescription(Name="Runner Indicator Logic", WorkingScene="scene-01")]
public class RunnerIndicatorLogic : ComponentBase
{
	public GameObject Runner;
	public Transform UpperBoard;
	public Transform LowerBoard;
	public Transform GreenZoneUpper;
	public Transform GreenZoneLower;
	
	/// <summary>
	/// The zone events pass this component's object as the sender, not the runner.
	/// </summary>
	public EventPoint OnGreenZone = new EventPoint();
	public EventPoint OnRedZone = new EventPoint();
	public EventPoint OnShowHelp = new EventPoint();

	[UserProperty("Скорость движения в секундах, время прохождения от низа до верха")]
	public float TimeCicle;

	[UserProperty("Инкрементация скорости, после успешного удара")]
	public float TimeCicleIncrease;

	/// <summary>
	/// The runner starts in the red state, so its first entry into the band raises OnGreenZone. The
	/// two flags are always flipped together and never hold the same value.
	/// </summary>
	private bool m_redZone = true;
	private bool m_greenZone = false;

	/// <summary>
	/// Limits OnShowHelp to the first two entries into the green zone.
	/// </summary>
	private int m_showHelpCount = 0;
	
	private void Start()
	{
		Runner.transform.position = LowerBoard.position;
	}


	[EventHandler]
	private void OnMashaHided( Page.StartTellerIsDone ev )
	{
		// The callbacks are given by name with this object as their target, so the methods must
		// keep these exact names.
		iTween.MoveTo( Runner, Utils.Hash("position",  UpperBoard.position, "time", TimeCicle, "easetype", iTween.EaseType.linear, "oncomplete", "OnUpperComplete", "force_ignore_physics", true, "oncompletetarget", this.gameObject, "onupdate", "OnUpdate", "onupdatetarget", this.gameObject) );
	}

	private void StopRunner()
	{
		iTween.Pause( Runner );
	}
	
	private void ResumeRunner()
	{
		iTween.Resume( Runner );
	}
	
	private void IncreaseSpeed()
	{
		iTween.Stop( Runner );
		// Returns to the bottom in 0.1 s with no onupdate, so no zone events fire on the way down.
		iTween.MoveTo( Runner, Utils.Hash("position",  LowerBoard.position, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnPrepareComplete", "force_ignore_physics", true, "oncompletetarget", this.gameObject) );
	}
	
	private void OnPrepareComplete()
	{
		// Each speed-up shortens every later leg. For example, 2 s minus 0.25 s gives 1.75 s per
		// leg.
		TimeCicle -= TimeCicleIncrease;
		iTween.MoveTo( Runner, Utils.Hash("position",  UpperBoard.position, "time", TimeCicle, "easetype", iTween.EaseType.linear, "oncomplete", "OnUpperComplete", "force_ignore_physics", true, "oncompletetarget", this.gameObject, "onupdate", "OnUpdate", "onupdatetarget", this.gameObject) );
	}
	
	private void OnUpdate()
	{
		// Only y is compared, and both bounds are inclusive, so GreenZoneLower must sit below
		// GreenZoneUpper.
		if( Runner.transform.position.y >= GreenZoneLower.position.y &&  Runner.transform.position.y <= GreenZoneUpper.position.y )
		{
			if( m_redZone && !m_greenZone )
			{
				OnGreenZone.Raise(gameObject);
				m_greenZone = true;
				m_redZone = false;
				if (m_showHelpCount < 2)
				{
					OnShowHelp.Raise(gameObject);
					++m_showHelpCount;
				}
			}
		}
		else
		{
			if( !m_redZone && m_greenZone )
			{
				OnRedZone.Raise(gameObject);
				m_greenZone = false;
				m_redZone = true;
			}
		}
	}
	
	private void OnUpperComplete()
	{
		iTween.MoveTo( Runner, Utils.Hash("position",  LowerBoard.position, "time", TimeCicle, "easetype", iTween.EaseType.linear, "oncomplete", "OnLowerComplete", "force_ignore_physics", true, "oncompletetarget", this.gameObject, "onupdate", "OnUpdate", "onupdatetarget", this.gameObject) );
	}
	
	private void OnLowerComplete()
	{
		iTween.MoveTo( Runner, Utils.Hash("position",  UpperBoard.position, "time", TimeCicle, "easetype", iTween.EaseType.linear, "oncomplete", "OnUpperComplete", "force_ignore_physics", true, "oncompletetarget", this.gameObject, "onupdate", "OnUpdate", "onupdatetarget", this.gameObject) );
	}
}
