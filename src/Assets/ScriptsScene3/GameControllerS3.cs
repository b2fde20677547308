/*
 * Activates the spider containers one at a time by message. The first is activated when the teller
 * is done, and each later one by a NextSpider message until the array runs out.
 */
using System;

using UnityEngine;
using static GEvents;

[RequireComponent(typeof(AutoSubscriber))]
[ComponentDescription(Name="Game Controller", WorkingScene="scene-03")]
public class GameControllerS3 : ComponentBase
{
	public GameObject[] SpiderContainers;

	private int m_spiderContainer = 0;

	[EventHandler]
	private void OnMashaHided( Page.StartTellerIsDone ev)
	{
		SpiderContainers[m_spiderContainer++].SendMessage("Activate");
	}

	private void NextSpider()
	{
		if( m_spiderContainer < SpiderContainers.Length )
		{
			SpiderContainers[m_spiderContainer++].SendMessage("Activate");
		}
	}
}
