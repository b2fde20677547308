using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// It is a global event system component that manages
/// subscribed to events components
/// </summary>
public class GEventsComponent : MonoBehaviour
{
    /// <summary>
    /// Prepare for service registering process
    /// </summary>
    public void PrepareServices(List<object> services)
    {
        // One subscriber per service lets OnDisable remove exactly the handlers added here.
        m_services = services;
        m_subscribers = new List<GEvents.ISubscriber>(m_services.Count);
        m_services.ForEach(s => m_subscribers.Add(GEvents.I.AutoSubscribe(s)));
    }

    /// <summary>
    /// Unsubscribe all events handlers
    /// </summary>
    private void OnDisable()
    {
        // Unsubscribe all service events handlers
        m_subscribers.ForEach(subscriber => subscriber.Unsubscribe());

        // Dispose IDisposable services
        m_services.ForEach(service =>
        {
            // Services are disposed only after every subscriber has unsubscribed, so no event
            // reaches a disposed service.
            if (service is IDisposable)
                (service as IDisposable).Dispose();
        });
        
        // Send everybody that level was deinitialized
        (GEvents.I as IGEventsInternal).CloseScene();
    }

    /// <summary>
    /// Both lists start empty, so OnDisable works even if PrepareServices was never called.
    /// </summary>
    private List<object> m_services = new List<object>();
    private List<GEvents.ISubscriber> m_subscribers = new List<GEvents.ISubscriber>();
}
