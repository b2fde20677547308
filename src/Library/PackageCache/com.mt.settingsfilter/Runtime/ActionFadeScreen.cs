/*
 * Asks for a screen fade through an action event and relays the fader's completion callbacks to
 * three event points. When the event cannot be delivered, the catch branch raises the same points
 * at once, in the order the fade type implies, so chains that depend on them still run.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Fade Screen", TargetUnused = true)]
public class ActionFadeScreen : ActionBase
{
	public ScreenFader.FadeType	FadeType = ScreenFader.FadeType.Out;

	public EventPoint	FadeDone = new EventPoint();
	public EventPoint	FadeInDone = new EventPoint();
	public EventPoint	FadeOutDone = new EventPoint();

	#region implemented abstract members of ActionBase

	protected override void DoActionImpl (GameObject target)
	{
		try
		{
			ScreenFader.StartFade startFadeEvent = new ScreenFader.StartFade();
			startFadeEvent.HowFade = this.FadeType;
		
			// FadeDone is raised with the action's target, while the in and out callbacks are
			// raised with this component's own object.
			startFadeEvent.FadeDone = delegate() {
				FadeDone.Raise(target);
			};
			
			startFadeEvent.FadeInDone = delegate() {
				FadeInDone.Raise(gameObject);
			};
			
			startFadeEvent.FadeOutDone = delegate() {
				FadeOutDone.Raise(gameObject);
			};

			GEvents.ActionEvent<ScreenFader.StartFade>.Call(startFadeEvent);
		}
		catch(GEvents.EventRequirementException)
		{
			// If event not exists or logic in disconnected mode (designer, offline check)
			// convert fading logic to direct action calls.
			switch(FadeType)
			{
			case ScreenFader.FadeType.In:
				FadeInDone.Raise(gameObject);
				break;
			case ScreenFader.FadeType.Out:
				FadeOutDone.Raise(gameObject);
				break;
			case ScreenFader.FadeType.InOut:
				FadeInDone.Raise(gameObject);
				FadeOutDone.Raise(gameObject);
				break;
			// For OutIn the out point fires before the in point, as the name orders it, and
			// FadeDone always follows last.
			case ScreenFader.FadeType.OutIn:
				FadeOutDone.Raise(gameObject);
				FadeInDone.Raise(gameObject);
				break;
			}
			
			FadeDone.Raise(target);
		}
	}
	

	#endregion
}
