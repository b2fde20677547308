/*
 * On enable, passes every component on this GameObject to ServerInteraction.SubscribeObject and
 * keeps each non-null unsubscribe action it returns. On disable, it runs them all and drops the
 * list, so each enable and disable cycle subscribes afresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace QUADARIO.ClientServer {
	public class AutoResponseSubscriber : MonoBehaviour {
		List<Action> m_unsubscribers;

		void OnEnable() {
			foreach (var c in gameObject.GetComponents<Component>()) {
				var unsubscribeHandler = global::Singleton<ServerInteraction>.Instance.SubscribeObject(c);
				if (unsubscribeHandler != null) {
					if (m_unsubscribers == null) {
						m_unsubscribers = new List<Action>();
					}

					m_unsubscribers.Add(unsubscribeHandler);
				}
			}
		}

		void OnDisable() {
			if (m_unsubscribers != null) {
				m_unsubscribers.ForEach(unsubscriber => unsubscriber());
				m_unsubscribers.Clear();
				m_unsubscribers = null;
			}
		}
	}
}
