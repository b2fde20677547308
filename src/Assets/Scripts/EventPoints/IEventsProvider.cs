/*
 * Declares an object exposing its list of event point descriptions.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IEventsProvider {
	IList<EventPointDesc> EventPoints { get; }
}
