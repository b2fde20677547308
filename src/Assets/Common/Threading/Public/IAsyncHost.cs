/*
 * Declares a host that lends sync events, queues work objects and exposes its processing thread.
 */
using System.Threading;

namespace Tornevio.Threading.Internal {
	public interface IAsyncHost {
		AutoResetEvent GetSyncEvent();
		void ReleaseSyncEvent( AutoResetEvent ev );
		void Push( object exec );
		Thread ProcessThread { get; }
	}
}
