/*
 * A reflection-based client of the game's server. Components are subscribed once, and their
 * handler methods are gathered from their type and base types. Each DoRequest runs a coroutine
 * that posts the data and then hands every message in the answer to the matching handlers, in the
 * order the server lists them. Unsubscribing is done with the action returned by SubscribeObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using Tornevio.Serialization;

namespace QUADARIO.ClientServer {
	// The client of the game's server. DoRequest POSTs the data (JSON) to <ServerUrl>/<controller>/<action>; the server
	// answers with a JSON list of messages (the answer, then the commands it sends back), each going to the
	// [ResponseHandler(controller, action)] methods of the subscribed components, with its Data read into their parameter.
	[PersistentSingleton]
	public class ServerInteraction : Singleton<ServerInteraction> {
		/// <summary>
		/// The variable is read once, in OnAwake.
		/// </summary>
		public const string ServerUrlVariable = "GAME_SERVER_URL";

		[Serializable]
		public class ServerMessage {
			public string Controller;
			public string Action;
			public string Data;
		}

		class Subscription {
			public Component Target;
			public MethodInfo Method;
			public ResponseHandlerAttribute Handler;
		}

		// The game's server: this machine, unless the environment variable GAME_SERVER_URL says another address.
		public string ServerUrl = "http://127.0.0.1:8090";

		readonly List<Subscription> m_subscriptions = new List<Subscription>();

		protected override void OnAwake() {
			var url = Environment.GetEnvironmentVariable(ServerUrlVariable);
			if (!string.IsNullOrEmpty(url)) {
				ServerUrl = url.TrimEnd('/');
			}
		}

		public Action SubscribeObject(Component c) {
			var added = new List<Subscription>();
			// DeclaredOnly on each type up the chain lists each method once, including private
			// handlers declared by base classes.
			for (var type = c.GetType(); type != null; type = type.BaseType) {
				foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					foreach (ResponseHandlerAttribute handler in method.GetCustomAttributes(typeof(ResponseHandlerAttribute), false)) {
						added.Add(new Subscription { Target = c, Method = method, Handler = handler });
					}
				}
			}
			if (added.Count == 0) {
				// A component with no handlers gets null, not an action.
				return null;
			}
			m_subscriptions.AddRange(added);
			// The action removes only this call's subscriptions; subscribing the same component
			// twice makes each message reach it twice.
			return () => m_subscriptions.RemoveAll(added.Contains);
		}

		public void DoRequest(string controller, string action, object args) {
			StartCoroutine(Request_Routine(controller, action, args));
		}

		IEnumerator Request_Routine(string controller, string action, object args) {
			var data = Encoding.UTF8.GetBytes(args != null ? JsonSerializer.Serialize(args) : "null");
			var www = new WWW(Logs.Fmt("{0}/{1}/{2}", ServerUrl, controller, action), data);
			yield return www;

			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogWarning(Logs.Fmt("Server request {0}/{1} failed: {2}", controller, action, www.error));
				// A failed request is only logged; no handler is called.
				yield break;
			}
			JsonSerializer.DeserializeFromString<List<ServerMessage>>(www.text).ForEach(Dispatch);
		}

		void Dispatch(ServerMessage message) {
			Debug.Log(Logs.Fmt("Server message {0}/{1}", message.Controller, message.Action));
			foreach (var s in m_subscriptions.FindAll(s => s.Handler.Controller == message.Controller && s.Handler.Action == message.Action)) {
				// Destroyed components are skipped, but their subscriptions stay in the list.
				if (s.Target == null) {
					continue;
				}
				var parameters = s.Method.GetParameters();
				var args = new object[parameters.Length];
				// Only the first parameter gets the data; any other parameters, and the first one
				// when Data is empty, receive null.
				if (parameters.Length > 0 && !string.IsNullOrEmpty(message.Data)) {
					args[0] = JsonSerializer.DeserializeFromString(message.Data, parameters[0].ParameterType);
				}
				try {
					s.Method.Invoke(s.Target, args);
				} catch (TargetInvocationException ex) {
					// A handler's exception is logged and the other handlers still run; exceptions
					// thrown while reading Data are not caught here.
					Debug.LogException(ex.InnerException);
				}
			}
		}
	}
}
