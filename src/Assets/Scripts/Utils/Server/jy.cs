using System;

namespace QUADARIO.ClientServer {
	// The data of a request that is a single value; it goes to the server as {"Value": value}.
	[Serializable]
	public class jy<T> {
		public T Value;

		public jy(T value) {
			Value = value;
		}
	}
}
