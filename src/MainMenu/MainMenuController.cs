/*
 * Sends the "MainMenu"/"show" request when the main menu is shown, at once if already connected,
 * or else when the network becomes available. A response to that request sets a flag that stops
 * later availability changes from sending it again.
 */
using System;
using QUADARIO.ClientServer;
using ND.Network;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
[RequireComponent(typeof(AutoResponseSubscriber))]
public class MainMenuController : MonoBehaviour
{
    private bool m_requestIsProcessed = false;

    [ResponseHandler("MainMenu", "show")]
    void HandleResponse()
    {
        m_requestIsProcessed = true;
    }

    [GEvents.EventHandler]
    void HandleMenuShowed(AppLaunchState.MainMenuShowed ev)
    {
        // until NetworkManager has seen the server, its NetworkAvailabilityChanged sends the request
        if (NetworkManager.Instance.IsConnected)
            Singleton<ServerInteraction>.Instance.DoRequest("MainMenu", "show", null);
    }

    [GEvents.EventHandler]
    void NetworkAvailabilityChanged(NetworkAvailabilityChanged ev)
    {
        // Sends only while scene index 0 is loaded and no response has arrived yet, so repeated
        // availability changes cause no extra requests.
        if (ev.NetworkAvailable && Application.loadedLevel == 0 && !m_requestIsProcessed)
        {
            Singleton<ServerInteraction>.Instance.DoRequest("MainMenu", "show", null);
        }
    }
}
