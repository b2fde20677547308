// Stand-in for the device stores' billing (Google Play in-app billing, iOS StoreKit): no store here, so the catalog is empty, every purchase answers unpaid and a restore returns nothing.
using System;
using System.Collections.Generic;
using Tornevio.Purchase.ApiLayer;
using UnityEngine;

namespace Tornevio.Purchase
{
    public abstract class UnpaidDeviceStore<T> : Singleton<T>, IPurchaseApi where T : MonoBehaviour
    {
        class EmptyCatalog : ProductsCatalog
        {
            public override Product[] Products { get { return new Product[0]; } }
        }

        public List<PurchaseManager.PlatformProductEntry> PlatformProducts = new List<PurchaseManager.PlatformProductEntry>();

        List<PurchaseManager.PlatformProductEntry> IPurchaseApi.GetSupportedProducts() { return PlatformProducts; }

        Coroutine IPurchaseApi.GetCatalog(Action<ProductsCatalog> callback)
        {
            callback(new EmptyCatalog());
            return null;
        }

        bool IPurchaseApi.PurchaseSupported { get { return true; } }

        bool IPurchaseApi.CanRestoreTansactions { get { return true; } }

        void IPurchaseApi.PurchaseProduct(string productCode)
        {
            Debug.Log(Logs.Fmt("{0}: no billing service, purchase of {1} unpaid", GetType().Name, productCode));
            ((IPurchaseManagerApi)PurchaseManager.Instance).ProcessError(productCode);
        }

        void IPurchaseApi.RestoreTransactions()
        {
            ((IPurchaseManagerApi)PurchaseManager.Instance).ProcessFinishRestoreTransactions(new string[0]);
        }
    }

    public sealed class AndroidIABPurchase : UnpaidDeviceStore<AndroidIABPurchase>
    {
    }

    public sealed class StoreKitPurchase : UnpaidDeviceStore<StoreKitPurchase>
    {
    }
}
