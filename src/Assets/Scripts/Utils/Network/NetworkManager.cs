using System.Collections;
using UnityEngine;
using QUADARIO.ClientServer;

namespace ND.Network {
	public class NetworkAvailabilityChanged : GEvents.ActionEvent<NetworkAvailabilityChanged> {
		public bool NetworkAvailable;
	}

	// The network state, as the game's server answers: it asks <ServerUrl>/ping every CheckInterval seconds and
	// raises NetworkAvailabilityChanged when the answer changes.
	[PersistentSingleton]
	public class NetworkManager : Singleton<NetworkManager> {
		public float CheckInterval = 5f;

		public bool IsConnected { get; private set; }

		IEnumerator Start() {
			while (true) {
				var www = new WWW(Singleton<ServerInteraction>.Instance.ServerUrl + "/ping");
				yield return www;

				var isConnected = string.IsNullOrEmpty(www.error);
				if (isConnected != IsConnected) {
					IsConnected = isConnected;
					GEvents.ActionEvent<NetworkAvailabilityChanged>.Call(new NetworkAvailabilityChanged { NetworkAvailable = isConnected });
				}
				yield return new WaitForSeconds(CheckInterval);
			}
		}
	}
}
