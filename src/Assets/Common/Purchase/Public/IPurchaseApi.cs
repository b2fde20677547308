/*
 * Declares two sides of a store bridge: IPurchaseApi lets the game list products, fetch a catalog,
 * buy and restore, while IPurchaseManagerApi receives purchases, errors and finished restores.
 */
using Tornevio.Purchase;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Tornevio.Purchase.ApiLayer {
	public interface IPurchaseApi {
		List<PurchaseManager.PlatformProductEntry> GetSupportedProducts();
		/// <summary>
		/// The catalog comes back through the callback; the returned Coroutine only lets the caller
		/// wait on it.
		/// </summary>
		Coroutine GetCatalog( Action<ProductsCatalog> callback );
		bool PurchaseSupported { get; }
		void PurchaseProduct( string productCode );
		void RestoreTransactions();
		bool CanRestoreTansactions { get; }
	}

	public interface IPurchaseManagerApi {
		void ForceExistingPurchases( string[] productPlatformCodes );
		void ProcessPurchase( string code, Action finalizeTransaction );
		void ProcessError( string code );
		void ProcessFinishRestoreTransactions( string[] products );
	}
}
