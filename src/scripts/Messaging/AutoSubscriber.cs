using UnityEngine;
using System.Collections.Generic;

/// <summary>Helper that integrate components with Messaging system. Attached to a GameObject, it automatically suscribes all attached components that support messages handling.</summary>
public class AutoSubscriber : MonoBehaviour
{
	List<GEvents.ISubscriber> m_subscribers;

	void OnEnable ()
	{
		// Subscribes on each enable and unsubscribes on disable, so a disabled object receives no
		// events.
		m_subscribers = new List<GEvents.ISubscriber>();
		var unityEngineAssembly = typeof(Application).Assembly;
		foreach (var component in GetComponents<Component>()) {
			if (component == null) {
				continue; // Hmm, this could happen rarely ((
			}
			// Skips this component and UnityEngine components such as Transform.
			if (component.GetType() == GetType() || component.GetType().Assembly == unityEngineAssembly) {
				continue;
			}
			// Null means the component has no handlers to subscribe.
			var s = GEvents.I.AutoSubscribe(component);
			if (s != null) {
				m_subscribers.Add(s);
			}
		}
	}

	void OnDisable ()
	{
		if (m_subscribers != null) {
			m_subscribers.ForEach(s => s.Unsubscribe());
			m_subscribers.Clear();
			m_subscribers = null;
		}
	}
}
