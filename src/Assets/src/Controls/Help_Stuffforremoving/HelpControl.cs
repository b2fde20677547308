/*
 * Shows, hides or toggles a help panel by scaling HelpArea between zero and HelpAreaGrowSize with
 * iTween. Events drive it: HelpEvent picks the action, SetHelpText fills its TextArea, EnableIcon
 * resets the panel and greys the icon, and any touch closes an open panel. While a scale tween
 * runs, m_isProcessed blocks further requests. The tween's completion comes back through
 * TransformationComplete, which clears that flag and runs the hide callback.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class HelpControl : MonoBehaviour
{
	public enum HelpEventType { Show, Hide, Switch }

	public class HelpEvent : GEvents.ActionEvent<HelpEvent>
	{
		public HelpEventType Event = HelpEventType.Switch;
	}

	public class SetHelpText : GEvents.ActionEvent<SetHelpText>
	{
		public string Text = string.Empty;
	}

	public class EnableIcon : GEvents.ActionEvent<EnableIcon>
	{
		public bool Enable;
		
		public static void Call(bool enableIcon)
		{
			var ev = new EnableIcon();
			ev.Enable = enableIcon;
			Call(ev);
		}
	}
	

	public GameObject HelpArea;
	public GameObject HelpIcon;
	public float HelpAreaGrowSize = 1;
	public float ProcessingTime = 0.5f;

	private bool m_helpIsVisible = false;
	private bool m_isProcessed = false;
	
	
	private void Awake()
	{
		// Every handler uses HelpArea, so without it the object disables itself.
		if(HelpArea == null)
		{
			Debug.LogError("Help Control isn't initialized");
			gameObject.SetActive(false);
			return;
		}

		if(HelpIcon != null)
		{
			HelpIcon.SetActive(true);
		}
		
		// Collapse x and y to zero so the first Show grows the panel from nothing.
		HelpArea.transform.localScale = new Vector3(0, 0, 1);
		HelpArea.SetActive(false);
	}

	#region Event Handlers

	[GEvents.EventHandler]
	private void HandleEnableIcon(EnableIcon ev)
	{
		// The stopped tween never completes, so m_isProcessed has to be reset by hand here.
		iTween.Stop(HelpArea);
		m_helpIsVisible = false;
		m_isProcessed = false;
		HelpArea.transform.localScale = new Vector3(0, 0, 1);
		HelpArea.SetActive(ev.Enable);
		if(HelpIcon != null)
		{
			HelpIcon.GetComponent<HelpIcon>().IsEnabled = ev.Enable;
		}
	}
	
	[GEvents.EventHandler]
	private void HandleTouchBegan(InputEvents.TouchBegan ev)
	{
		if(m_helpIsVisible)
		{
			ShowHelp(false);
		}
	}
	
	[GEvents.EventHandler]
	private void HandleSetHelpText(SetHelpText ev)
	{
		HelpArea.SafeAccessComponent<TextArea>((text) =>
		{
			text.SetText(ev.Text);
		});
	}

	[GEvents.EventHandler]
	private void HandleHelpEvent(HelpEvent ev)
	{
		switch(ev.Event)
		{
		case HelpEventType.Hide:
			ShowHelp(false);
			break;
		case HelpEventType.Show:
			ShowHelp(true);
			break;
		case HelpEventType.Switch:
			ShowHelp(!m_helpIsVisible);
			break;
		}
	}
	
	#endregion

	private void ShowHelp(bool showIt)
	{
		// Requests that match the current state, or arrive while a tween runs, are ignored; two
		// Switch events within ProcessingTime toggle only once.
		if(m_helpIsVisible == showIt || m_isProcessed) return;
		
		Action<float, Action> formTransform = (targetSize, callback) => 
		{
			Action finish = () =>
			{
				m_isProcessed = false;
				if(callback != null) { callback(); }
			};
			
			m_isProcessed = true;
			iTween.ScaleTo(HelpArea, Utils.Hash(
				"scale", new Vector3(targetSize, targetSize, 1),
				"time", ProcessingTime,
				"easetype", iTween.EaseType.easeOutQuad,
				"oncomplete", "TransformationComplete",
				"oncompletetarget", gameObject,
				"oncompleteparams", finish
				));
		};

		m_helpIsVisible = showIt;
		if(m_helpIsVisible)
		{
			HelpArea.SetActive(true);
			formTransform(HelpAreaGrowSize, null);
		} 
		else 
		{
			// Deactivate only after shrinking to zero so the hide is animated.
			formTransform(0, () => { HelpArea.SetActive(false); });
		}
	}

	/// <summary>
	/// Target of iTween's oncomplete message; receives the finish action passed as
	/// oncompleteparams.
	/// </summary>
	private void TransformationComplete(Action callback)
	{
		callback();
	}
}
