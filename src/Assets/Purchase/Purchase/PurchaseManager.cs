/*
 * Routes purchases between game logic and a single store back end, which is chosen once at Awake.
 * The editor gets a dev-mode back end, Android and iPhone players get their store back ends, and
 * every other platform gets none. PurchaseProduct maps an in-game code to the store code through
 * the back end's supported-product list and starts the store purchase. The IPurchaseManagerApi
 * members take store codes, map them back to in-game codes and dispatch to the purchase handler
 * that lists that code. Handlers are found by reflection on first use and reused afterwards, and
 * purchases and restores are broadcast as PurchaseWasStarted and PurchaseWasFinished events.
 */
using Tornevio.Purchase.ApiLayer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tornevio.Purchase
{
    /// <summary>
    /// Purchase manager - provides communication between in-game and platform specific
    /// purchase code. Entry point which shouldbe user by game logic to perform purchases.
    /// </summary>
    [PersistentSingleton]
    [SingletonResourcePrefab("Purchase Manager")]
    public sealed class PurchaseManager : Singleton<PurchaseManager>, IPurchaseManagerApi
    {
        /// <summary>
        /// Type declaring in-game purchase product information.
        /// </summary>
        [Serializable]
        public class ProductEntry
        {
            /// <summary>
            /// In-game product code. Will be used by game logic to perform purchase.
            /// </summary>
            public string InGameCode;

            /// <summary>
            /// Human readable product description. Used only for development purpose.
            /// </summary>
            public string Description;
        }

        /// <summary>
        /// Type key - value declaring correspondence bweteen in-game and
        /// platform specific purchase product code.
        /// </summary>
        [Serializable]
        public class PlatformProductEntry
        {
            /// <summary>
            /// In-game product code.
            /// </summary>
            public string InGameCode;

            /// <summary>
            /// Product code obtained from store.
            /// </summary>
            public string PlatformCode;
        }

        #region Internal – Singular

        /// <summary>
        /// Filled lazily by GetPurchaseHandlers and stays null until the first purchase or forced
        /// purchase needs it.
        /// </summary>
        private List<IPurchaseHandler> m_purchaseHandlers;
        /// <summary>
        /// Set once in OnAwake. It stays null on unsupported platforms, so the public entry points
        /// throw InvalidOperationException and the capability properties report false.
        /// </summary>
        private IPurchaseApi m_api;
        /// <summary>
        /// One-shot callback from RestoreTransactions. A newer call replaces one that is still
        /// pending, and ProcessFinishRestoreTransactions clears it before invoking it.
        /// </summary>
        private Action<string[]> m_restoredProductsCallback;

        private List<IPurchaseHandler> GetPurchaseHandlers()
        {
            if (m_purchaseHandlers == null)
            {
                m_purchaseHandlers = new List<IPurchaseHandler>();

                // Instantiates each exported type whose interface list contains IPurchaseHandler,
                // including subclasses of a handler, through its parameterless constructor. The
                // list is cached, so this reflection scan runs only once for the manager's
                // lifetime.
                foreach (var asm in ReflectionHelper.GetAvailableAssemblies()) {
                    foreach (var type in asm.GetExportedTypes()) {
                        if (Array.Exists(type.GetInterfaces(), interfaceType => interfaceType == typeof(IPurchaseHandler))) {
                            var instance = Activator.CreateInstance(type) as IPurchaseHandler;
                            m_purchaseHandlers.Add(instance);
                        }
                    }
                }
            }
            return m_purchaseHandlers;
        }

        void IPurchaseManagerApi.ProcessPurchase(string platformCode, Action finalizeTransaction)
        {
            var handler = default(IPurchaseHandler);

            // Store codes are matched exactly against the back end's supported list, and the first
            // matching entry wins.
            var productEntry = m_api.GetSupportedProducts().Find(delegate(PlatformProductEntry entry) {
                return entry.PlatformCode == platformCode;
            });
            var productCode = (productEntry != null) ? productEntry.InGameCode : string.Empty;

            // A missing entry and an entry with an empty in-game code are treated alike. The store
            // transaction is still finalized, but no handler runs and no event is raised.
            if (string.IsNullOrEmpty(productCode)) {
                Logs.w("Unknown platform product's ({0}) code  - can't find in-game product code.", platformCode);
                if (finalizeTransaction != null) finalizeTransaction();
                return;
            }

            // Only the first handler listing the product is used. Any later match is logged as an
            // error, so a product claimed by two handlers is still processed once.
            foreach (var purchaseHandler in GetPurchaseHandlers()) {
                if (CanProcess(purchaseHandler, productCode)) {
                    if (handler != null) {
                        Debug.LogError(Logs.Fmt("There is multiple purchase handlers. product ({0}), handler 1 ({1}), handler 2 ({2}).",
                       platformCode, handler.GetType(), purchaseHandler.GetType()));
                    } else {
                        handler = purchaseHandler;
                    }
                }
            }

            if (handler != null) {
                // Records whether the handler called finalizeAction during ProcessPurchase. The
                // wrapper sets the flag and then forwards to the caller's finalizer.
                var transactionIsFinished = false;
                var finalizeAction = new Action(() =>
                {
                    transactionIsFinished = true;
                    if (finalizeTransaction != null) finalizeTransaction();
                });

                try {
                    // PurchaseWasFinished(true) is raised only when the handler returns without
                    // throwing. If the handler throws, the event is skipped and the exception is
                    // logged.
                    handler.ProcessPurchase(productCode, ProcessPurchaseMode.Generic, finalizeAction);
                    GEvents.ActionEvent<PurchaseWasFinished>.Call(new PurchaseWasFinished(true, productCode));
                } catch (Exception ex) {
                    Logs.w("There is error while ProcessPurchase ( {0} ).", productCode);
                    Debug.LogException(ex);
                }

                // If the handler threw or returned without finalizing, the manager finalizes the
                // transaction here. Example: a handler that throws before calling finalize
                // produces two warnings, the transaction still gets finalized, and no finished
                // event is raised.
                if (!transactionIsFinished) {
                    finalizeAction();
                    Debug.LogWarning(Logs.Fmt("Product's ({0}) isn't finalized by handler [{1}]!", productCode, handler.GetType()));
                }

            } else {
                Debug.LogWarning(Logs.Fmt("There is no purchase handler of product ({0})/({1}). Transaction was automatically finished.",
                    productCode, platformCode));

                if (finalizeTransaction != null) finalizeTransaction();
            }
        }

        void IPurchaseManagerApi.ForceExistingPurchases(string[] productPlatformCodes)
        {
            // Each store code is handled independently. Unknown codes are skipped with a warning,
            // and an exception from one handler is logged without stopping the remaining codes.
            foreach (var platformCode in productPlatformCodes) {
                var product = m_api.GetSupportedProducts().Find(p => p.PlatformCode == platformCode);
                if (product == null) {
                    Debug.LogWarning(Logs.Fmt("Product with platform code: {0} isn't exists", platformCode));
                    continue;
                }

                /// processing purchases by different platforms could have different logic
                foreach (var purchaseHandler in GetPurchaseHandlers()) {
                    // Forced mode goes only to the first handler that lists the product, and the
                    // break ends the handler search. Its finalize callback just logs.
                    if (CanProcess(purchaseHandler, product.InGameCode)) {
                        try {
                            purchaseHandler.ProcessPurchase(product.InGameCode, ProcessPurchaseMode.Forced,
                                delegate { Debug.Log(Logs.Fmt("Forced purchase succesfully finalized: {0}", product.PlatformCode)); });
                        } catch (Exception ex) {
                            Debug.LogWarning(Logs.Fmt("There is an error while process purchase handler: {0}", product.InGameCode));
                            Debug.LogException(ex);
                        }

                        break;
                    }
                }
            }
        }

        void IPurchaseManagerApi.ProcessError(string platformCode)
        {
            // An unknown store code still raises a failed PurchaseWasFinished, carrying an empty
            // product code.
            var productEntry = m_api.GetSupportedProducts().Find(delegate(PlatformProductEntry entry) {
                return entry.PlatformCode == platformCode;
            });

            var productCode = (productEntry != null) ? productEntry.InGameCode : string.Empty;
            Debug.LogWarning(Logs.Fmt("Purchase {0}/{1} finished with error.", productCode, platformCode));
            GEvents.ActionEvent<PurchaseWasFinished>.Call(new PurchaseWasFinished(false, productCode));
        }

        void IPurchaseManagerApi.ProcessFinishRestoreTransactions(string[] products)
        {
            var inGameProductCodes = new List<string>();

            // Store codes with no supported entry are dropped. Example: restored ["a", "x"] where
            // only "a" maps to "Coins" hands the callback ["Coins"].
            foreach (var product in products) {
                var entry = m_api.GetSupportedProducts().Find(entry1 => entry1.PlatformCode == product);
                if (entry != null) {
                    inGameProductCodes.Add(entry.InGameCode);
                }
            }

            Debug.Log(Logs.Fmt("Restored products: [{0}] / [{1}]", string.Join(";", products), string.Join(";", inGameProductCodes.ToArray())));
            if (m_restoredProductsCallback != null) {
                // The field is cleared before the call, so a callback that starts another restore
                // keeps the new callback it registers. Callback exceptions are logged and do not
                // stop the event below.
                var callback = m_restoredProductsCallback;
                m_restoredProductsCallback = null;
                try {
                    callback(inGameProductCodes.ToArray());
                } catch (Exception ex) {
                    Debug.LogException(ex);
                }
            }
            // A restore always ends with a successful finished event that carries an empty
            // product; the restored codes reach only the callback.
            GEvents.ActionEvent<PurchaseWasFinished>.Call(new PurchaseWasFinished(true, string.Empty));
        }

        /// <summary>
        /// Linear search of the handler's product list. The assignment inside the if keeps the
        /// comparison result and breaks at the first match, so an empty list yields false.
        /// </summary>
        private static bool CanProcess(IPurchaseHandler handler, string productCode)
        {
            var result = false;

            foreach (var processedProduct in handler.GetProcessedProducts()) {
                if (result = productCode == processedProduct) {
                    break;
                }
            }

            return result;
        }
        #endregion

        #region IPurchaseManagerApi
        /// <summary>
        /// Defines, does current platform supports purchasing at all.
        /// </summary>
        public bool PurchaseSupported
        {
            // Reports false when OnAwake found no back end for the platform.
            get { return m_api != null ? m_api.PurchaseSupported : false; }
        }

        /// <summary>
        /// Defines, does current platform supports restore transactions at all.
        /// </summary>
        public bool CanRestoreTransactions
        {
            // Like PurchaseSupported, this falls back to false when no back end exists.
            get { return m_api != null ? m_api.CanRestoreTansactions : false; }
        }

        /// <summary>
        /// In-game purchase products locallization provide.
        /// </summary>
        public List<ProductEntry> InGameProducts;

        /// <summary>
        /// Start product catalog load async.
        /// </summary>
        /// <returns>Coroutine. Wait it till end (yield return) to resolve information about products.</returns>
        public Coroutine GetCatalog(Action<ProductsCatalog> callback)
        {
            // Requires OnAwake to have found a back end. Both the returned coroutine and the
            // catalog delivery come from that back end.
            if (m_api == null) throw new InvalidOperationException("Purchase API isn't initialized.");
            return m_api.GetCatalog(callback);
        }

        /// <summary>
        /// Start purchasin production. Keep in mind: need to be sure, that current platform,
        /// supports particular purchasing at all. Usage: commonly you should 
        /// 1) get catalog;
        /// 2) resolve product code by in-game logic: PremiumVersion, Coins50, etc; it should be the same for any produced and hardcoded
        /// 3) use this method for perform purchase
        /// 4) establish handler, which implement IPurchaseHandler in handler field - processing produt info which user purchase.
        /// </summary>
        /// <param name="productCode"></param>
        public void PurchaseProduct(string productCode)
        {
            if (m_api == null) throw new InvalidOperationException("Purchase API isn't initialized.");

            // The in-game code must appear in the back end's supported list. Otherwise a plain
            // Exception naming the back end type is thrown before any event is raised.
            var product = m_api.GetSupportedProducts().Find(entry => entry.InGameCode == productCode);
            if (product == null) {
                throw new Exception(Logs.Fmt("Product '{0}' isn't supported by current purchase platform [{1}]", productCode, m_api.GetType()));
            }

            // A failing PurchaseWasStarted listener is logged and does not block the store
            // purchase that follows.
            try {
                GEvents.ActionEvent<PurchaseWasStarted>.Call(new PurchaseWasStarted(productCode));
            } catch (Exception ex) {
                Debug.LogWarning("There is an error while handle [PurchaseWasStarted] event");
                Debug.LogException(ex);
            }

            m_api.PurchaseProduct(product.PlatformCode);
        }

        /// <summary>
        /// Start restore transactions flow, which re-execute handler for such purchases.
        /// </summary>
        /// <param name="productsCallback"></param>
        public void RestoreTransactions(Action<string[]> productsCallback = null)
        {
            if (m_api == null) throw new InvalidOperationException("Purchase API isn't initialized.");
            // Replaces any pending restore callback. PurchaseWasStarted carries an empty product
            // because one restore can cover several products.
            m_restoredProductsCallback = productsCallback;
            GEvents.ActionEvent<PurchaseWasStarted>.Call(new PurchaseWasStarted(string.Empty));
            m_api.RestoreTransactions();
        }

        #endregion
        
        #region Utils

        private static IPurchaseApi GetApiInstance()
        {
            IPurchaseApi api = null;

            // In the editor the dev-mode back end is used whatever the build target. In players
            // only Android and iPhone are mapped; every other platform yields null plus a warning.
            if (Application.isEditor)
            {
                api = Singleton<Edittime.DevmodePurchase>.Instance;
            }
            else
            {
                switch ( Application.platform )
                {
                    case RuntimePlatform.Android:
                        api = Singleton<AndroidIABPurchase>.Instance;
                        break;

                    case RuntimePlatform.IPhonePlayer:
                        api = Singleton<StoreKitPurchase>.Instance;
                        break;
                }
            }

            if (api == null) {
                Debug.LogWarning(Logs.Fmt("Can't obtain purchase api for current platform: [{0}]", Application.platform));
            }
            
            return api;
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // The back end is selected only here, so every other member depends on Awake having
            // run first.
            m_api = GetApiInstance();
        }
        
        #endregion
    }
}
