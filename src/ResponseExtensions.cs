/*
 * Decodes a response body as UTF-8, throwing through Bytes for error responses.
 */
using System.Text;

namespace Tornevio.Network {
	public static class ResponseExtensions 
	{
		public static string GetTextUTF8( this Response response )
		{
			var bytes = response.Bytes;
			return Encoding.UTF8.GetString( bytes );
		}
	}

}
