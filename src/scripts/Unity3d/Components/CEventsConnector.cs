/*
 * Exposes global game events as event points on this object. Start subscribes each PageEvents
 * entry through a page request and raises OnStart. OnEnable subscribes the fixed page, teller and
 * progress events and raises OnEnabled, and OnDisable unsubscribes the handles those calls stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[ComponentDescriptionAttribute(Name = "Events Connector")]
public class CEventsConnector : ComponentBase, IEventsProvider
{
	public EventPoint OnStart = new EventPoint();
	public EventPoint OnEnabled = new EventPoint();

	public EventPoint OnPageAppear = new EventPoint();
	public EventPoint OnStartTellerDone = new EventPoint();

	public EventPoint OnTellerStarted = new EventPoint();
	public EventPoint OnTellerFinished = new EventPoint();

	public EventPoint OnProgressDone = new EventPoint();

	[System.Serializable]
	public class PageEventEntry
	{
		public string			EventUid;
		public EventPoint		OnPageEvent = new EventPoint();
	}
	public List<PageEventEntry> PageEvents = new List<PageEventEntry>();

	#region IEventsProvider Members

	/// <summary>
	/// Builds a fresh list on each read, pairing every event point with a display name. Page
	/// entries are labelled with the name the page reports for their stored uid.
	/// </summary>
	IList<EventPointDesc> IEventsProvider.EventPoints
	{
		get {
			var result = new List<EventPointDesc>();

			result.Add(new EventPointDesc { Name = "On Start", EventPoint = OnStart });
			result.Add(new EventPointDesc { Name = "On Enable", EventPoint = OnEnabled });
			result.Add(new EventPointDesc { Name = "Page Appear", EventPoint = OnPageAppear });
			result.Add(new EventPointDesc { Name = "Start Teller Done", EventPoint = OnStartTellerDone });
			result.Add(new EventPointDesc { Name = "Teller Started", EventPoint = OnTellerStarted });
			result.Add(new EventPointDesc { Name = "Teller Finished", EventPoint = OnTellerFinished });
			result.Add(new EventPointDesc { Name = "Progress Done", EventPoint = OnProgressDone });

			if (PageEvents != null)
			{
				PageEvents.ForEach(delegate(CEventsConnector.PageEventEntry entry) { 
					result.Add(new EventPointDesc { Name = string.Format("Page - {0}", Page.I.GetEventName(entry.EventUid)), EventPoint = entry.OnPageEvent });
				});
			}

			return result;
		}
	}

	#endregion

	void Start()
	{
		if (PageEvents != null)
		{
			PageEvents.ForEach
				(
					delegate(PageEventEntry eventEntry) { 
						PageCalls.SubscribeToEvent req = new PageCalls.SubscribeToEvent();
						req.EventUid = eventEntry.EventUid;
						// The handler ignores the event name it receives; each entry raises its
						// own point with this object as the sender.
						req.Handler = delegate(string eventName) {
							eventEntry.OnPageEvent.Raise(gameObject);
						};
		
						GEvents.ActionEvent<PageCalls.SubscribeToEvent>.Call(req);
					}
				);
		}

		OnStart.Raise(gameObject);
	}

	/// <summary>
	/// Holds the handles created in OnEnable so OnDisable can unsubscribe them. Clearing the list
	/// afterwards means a later re-enable starts from an empty list.
	/// </summary>
	List<GEvents.ISubscriber> m_subscribers = new List<GEvents.ISubscriber>();

	void ConnectEventPoint<E>(EventPoint eventPoint)
		where E : GEvents.ActionEvent<E>
	{
		// The handler ignores the event's data and raises the point with this object as the
		// sender.
		m_subscribers.Add(GEvents.I.Subscribe<E>(delegate(E ev) { eventPoint.Raise(gameObject); }));
	}

	void OnEnable()
	{
		ConnectEventPoint<Page.PageAppear>(OnPageAppear);
		ConnectEventPoint<Page.StartTellerIsDone>(OnStartTellerDone);
		ConnectEventPoint<ProgressTextHelper.ProgressDone>(OnProgressDone);
		ConnectEventPoint<TellerControl.TellerStarted>(OnTellerStarted);
		ConnectEventPoint<TellerControl.TellerFinished>(OnTellerFinished);
		
		// OnEnabled is raised only after all five subscriptions are in place.
		OnEnabled.Raise(gameObject);
	}

	void OnDisable()
	{
		m_subscribers.ForEach(delegate(GEvents.ISubscriber s) { if (s != null) s.Unsubscribe(); });
		m_subscribers.Clear();
	}
}
