using System;

namespace QUADARIO.ClientServer {
	// The data of a request that is a single value; it goes to the server as {"Value": value}.
	[Serializable]
	public class SingleValueData<T> {
		/// <summary>
		/// Renaming this field changes the JSON key the server receives.
		/// </summary>
		public T Value;

		public SingleValueData(T value) {
			Value = value;
		}
	}
}
