/*
 * Names the kinds of network connection, including none and undefined.
 */
namespace Tornevio.Network {
	public enum NetworkType {
		None,
		Undefined,
		WiFi,
		Mobile
	}
}
