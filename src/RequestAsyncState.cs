/*
 * Progress record that RequestBase updates while reading a response body: started flag, expected
 * length and bytes read.
 */
namespace Tornevio.Network {
	public class RequestAsyncState 
	{
		public bool IsProcessed;
		public long TotalBytes;
		public long ReadBytes;
	}

}
