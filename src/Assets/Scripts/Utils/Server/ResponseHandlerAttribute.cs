using System;

namespace QUADARIO.ClientServer {
	// Binds a method of a subscribed component to the server's answer or command "controller/action".
	[AttributeUsage(AttributeTargets.Method)]
	public class ResponseHandlerAttribute : Attribute {
		public readonly string Controller;
		public readonly string Action;

		public ResponseHandlerAttribute(string controller, string action) {
			Controller = controller;
			Action = action;
		}
	}
}
