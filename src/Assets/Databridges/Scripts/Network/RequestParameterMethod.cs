/*
 * Chooses whether request parameters are sent by POST or GET.
 */
namespace Tornevio.Network {
	public enum RequestParameterMethod {
		Post,
		Get
	}
}
