/*
 * Declares a handler that applies bought in-game products, in generic or forced mode, and lists
 * those it handles.
 */
using System.Collections.Generic;

namespace Tornevio.Purchase {
	public enum ProcessPurchaseMode {
		Generic,
		Forced
	}
	public interface IPurchaseHandler {
		IEnumerable<string> GetProcessedProducts();
		void ProcessPurchase( string inGameProductCode, ProcessPurchaseMode mode, System.Action finalizeTransaction );
	}
}
