/*
 * Declares an authenticator that takes request and callback URLs and returns a string.
 */
namespace Tornevio.Web.EditTime {
	public interface IWebAuthentication {
		string Authenticate( string requestUrl, string callbackUrl );
	}
}
