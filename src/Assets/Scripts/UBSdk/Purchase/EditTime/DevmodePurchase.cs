/*
 * Emulates a store purchase backend for development, as a persistent singleton implementing
 * IPurchaseApi. GetCatalog downloads a JSON catalog once, wraps its entries as DevProducts and
 * binds in-game codes from PlatformProducts. A purchase opens a web authentication page and parses
 * the fragment of its answer. An optional encrypted receipt validation round trip can follow.
 * Outcomes are reported to PurchaseManager through IPurchaseManagerApi. Restoration reloads the
 * catalog and validates each product in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tornevio;
using Tornevio.Purchase;
using Tornevio.Network;
using Tornevio.Threading;
using Tornevio.Serialization;
using Tornevio.Cryptography;
using Tornevio.Web;
using Tornevio.Web.EditTime;
using Tornevio.Purchase.ApiLayer;
using QUADARIO.ClientServer;

namespace Tornevio.Purchase.Edittime
{
	[PersistentSingletonAttribute]
	[SingletonResourcePrefabAttribute("Devmode Purchase")]
	public sealed class DevmodePurchase: Singleton<DevmodePurchase>, IPurchaseApi
	{
		#region [Serializable classes]
		[Serializable]
		public class CatalogEntry
		{
			public string ProductCode;
			public int Quantity;
			public string Description;
			public int Price;
			public string CurrencyText;
		}

		[Serializable]
		public class DevProduct: Product
		{
			public override string PlatformCode { get { return m_catalogEntry.ProductCode; }}
			public override string Description { get { return m_catalogEntry.Description; }}
			/// <summary>
			/// Joins price and currency text with a space, e.g. Price 99 and CurrencyText "coins"
			/// give "99 coins".
			/// </summary>
			public override string FormattedPrice { get { return Logs.Fmt("{0} {1}", m_catalogEntry.Price, m_catalogEntry.CurrencyText); }}

			private CatalogEntry m_catalogEntry;

			public DevProduct(CatalogEntry entry)
			{
				m_catalogEntry = entry;
			}

			/// <summary>
			/// Hides the protected base method with a public one, so LoadCatalogAsync can assign
			/// codes from outside the class.
			/// </summary>
			new public void SetInGameCode(string code)
			{
				base.SetInGameCode(code);
			}

		}

		[Serializable]
		public class DevCatalog: ProductsCatalog
		{
			/// <summary>
			/// True only for the empty catalog built after a failed download; GetCatalog treats
			/// such a catalog as not loaded, so the next call downloads again.
			/// </summary>
			public bool IsFake { get; private set; }
			public DevProduct[] LoadedProducts;
			
			public override Product[] Products { get { return LoadedProducts; }}

			public DevCatalog(bool isFake)
			{
				IsFake = isFake;
			}


		}

		#endregion

		public DevCatalog Catalog;
		public bool TestValidation;
		public List<PurchaseManager.PlatformProductEntry> PlatformProducts;
		public string TestReceiptBase64 = 
					"TEST_RECEIPT_BASE64_PLACEHOLDER";
		public string ValidationScript = "http://validation.example/apps/services/iap/verifyReceipt.php";
		public string ServerPath;	// default: the game's server's /store
		public string CatalogFile = "products_catalog.json";
		public string PurchasePage = "dev_purchase_page.php";
		public string CallbackPage;	// default: the game's server's /store/blank.html

		/// <summary>
		/// Set only after Catalog is assigned, so waiters never read a null catalog once this is
		/// true.
		/// </summary>
		private bool m_catalogIsLoaded = false;
		/// <summary>
		/// Non-null while a download runs; further GetCatalog calls then wait on it instead of
		/// starting a second one.
		/// </summary>
		private Coroutine m_loadRoutine = null;

		// 256 bit key
		private static readonly string ServerPSK = "SERVER_PSK_HEX_PLACEHOLDER";

		private static readonly string IV = "IV_HEX_PLACEHOLDER";

		/// <summary>
		/// Only empty inspector values are replaced: for server URL U, ServerPath becomes U/store
		/// and CallbackPage becomes U/store/blank.html.
		/// </summary>
		protected override void OnAwake()
		{
			var store = Singleton<ServerInteraction>.Instance.ServerUrl + "/store";
			if(string.IsNullOrEmpty(ServerPath)) ServerPath = store;
			if(string.IsNullOrEmpty(CallbackPage)) CallbackPage = store + "/blank.html";
		}

		Coroutine IPurchaseApi.GetCatalog(Action<ProductsCatalog> callback)
		{
			// A real cached catalog is delivered synchronously and null is returned, so a caller
			// that yields on the result does not wait.
			if(m_catalogIsLoaded && !Catalog.IsFake)
			{
				callback((ProductsCatalog)Catalog);
				return null;
			}

			if(m_loadRoutine == null)
			{
				// Cleared before the download so the wait below blocks until LoadCatalogAsync
				// finishes.
				m_catalogIsLoaded = false;
				Catalog = null;

				m_loadRoutine = StartCoroutine(LoadCatalogAsync());
			}

			// The first lambda is the condition checked on m_catalogIsLoaded; the second delivers
			// Catalog once that holds.
			return this.WaitPredicate(() => m_catalogIsLoaded, () => callback((ProductsCatalog)Catalog));
		}

		[System.Diagnostics.DebuggerHidden]

		private IEnumerator LoadCatalogAsync()
		{
			var url = Logs.Fmt("{0}/{1}", ServerPath, CatalogFile);
			Debug.Log(Logs.Fmt("Load products catalog: [{0}]", url));

			var req = new RequestBase(url);
			var opResponse = req.GetResponse(new RequestAsyncState());

			yield return opResponse.Wait(this);

			var response = opResponse.Result;

			if(!response.IsError)
			{
				var data = (CatalogEntry[])opResponse.Result.GetTextUTF8().DeserializeFromString(typeof(CatalogEntry[]));
                Catalog = new DevCatalog(isFake:false);
                Catalog.LoadedProducts = FUtils.Map(data, entry => new DevProduct(entry));

				foreach(var product in Catalog.LoadedProducts)
				{
					// Products without a matching PlatformProducts entry keep an empty in-game
					// code.
					var pme = PlatformProducts.Find(entry => entry.PlatformCode == product.PlatformCode);

					if(pme != null)
					{
						product.SetInGameCode(pme.InGameCode);
					}
				}

			}
			else
			{
				// Failure still yields a non-null catalog with zero products, so callers and
				// restoration can iterate it safely.
				Catalog = new DevCatalog(isFake:true) { LoadedProducts = new DevProduct[0] };
                Debug.LogWarning(Logs.Fmt("Fail to downalod products catalog: [{0}]", response.Error));
			}

			m_catalogIsLoaded = true;
			// Clearing this lets a later GetCatalog start a new download when the catalog is fake.
			m_loadRoutine = null;
		}

		List<PurchaseManager.PlatformProductEntry> IPurchaseApi.GetSupportedProducts()
		{
			return PlatformProducts;
		}

		void IPurchaseApi.PurchaseProduct(string productCode)
		{
			var api = (IPurchaseManagerApi)Singleton<PurchaseManager>.Instance;
			var purchasePage = Logs.Fmt("{0}/{1}", ServerPath, PurchasePage);
			// The product code and escaped callback page go in the query string; an empty result
			// is treated as a failed or cancelled purchase.
			var webAuthResult = WebAuthentication.Authenticate(Logs.Fmt("{0}?product={1}&callback={2}", purchasePage, productCode, WWW.EscapeURL(CallbackPage)), CallbackPage);
          
            if(string.IsNullOrEmpty(webAuthResult))
			{
				api.ProcessError(productCode);
				return;
			}
				
			// Expects exactly one '#', e.g. "…/blank.html#purchase=success" splits into two parts;
			// any other count is rejected.
			var urlAndParameters = webAuthResult.Split('#');

			if(urlAndParameters.Length != 2)
			{
				Debug.LogWarning(Logs.Fmt("Invalid answer: [{0}]", webAuthResult));
				api.ProcessError(productCode);
				return;
			}

			var parameters = WebUtils.ParseGetParameters(urlAndParameters[1]);

			string purchaseResult;

			// Only purchase=success counts as bought; any other purchase value fails, and a
			// missing one falls through to the error parameter.
			if(parameters.TryGetValue("purchase", out purchaseResult))
			{
				if(purchaseResult == "success")
				{
					// With TestValidation on, the purchase is confirmed only after the validation
					// round trip succeeds.
					if(TestValidation)
					{
						ValidateTransaction(productCode, isValid => {
							Debug.Log("OKAY");

							if(isValid)
							{
								api.ProcessPurchase(productCode, () => {});
							}
							else
							{
								api.ProcessError(productCode);
							}
						});

					}
					else
					{
						api.ProcessPurchase(productCode, () => Debug.Log(Logs.Fmt("Dev mode products's ({0}) purchase is finalized", productCode)));
					}

				}
				else 
				{
					api.ProcessError(productCode);
				}
			}
			else
			{
				string error;

				if(!parameters.TryGetValue("error", out error))
				{
					error = string.Empty;
				}
				
				Debug.Log(Logs.Fmt("Error: [{0}]", error));
				api.ProcessError(productCode);
			}
		}

		bool IPurchaseApi.PurchaseSupported
		{ 
			get {
				// This backend always reports purchasing and restoration as available.
				return true;
			}
		}

		bool IPurchaseApi.CanRestoreTansactions
		{ 
			get {
				return true;
			}
		}

		void IPurchaseApi.RestoreTransactions()
		{
			StartCoroutine(RestoreTransactions_Routine());		
		}

		private static byte[] GetRandomBytes(int size)
		{
			// Uses the cryptographic generator, since these bytes become the session key.
			var rngCsp = System.Security.Cryptography.RandomNumberGenerator.Create(); 
			var bytes = new byte[size];
			rngCsp.GetBytes(bytes); 

			return bytes;
		}

		private Coroutine ValidateTransaction(string productId, Action<bool> result)
		{
			return StartCoroutine(ValidateTransaction_Routine(productId, result));
		}

		private IEnumerator ValidateTransaction_Routine(string productId, Action<bool> result)
		{
			var postData = new WWWForm();
			// A fresh 32-byte session key is sent encrypted with the pre-shared key, and the reply
			// is decrypted with that session key and the same IV.
			var sessionKey = GetRandomBytes(32);

			using(var aesOut = new AESHelper(ServerPSK, IV))
			{
				postData.AddField("r", aesOut.EncryptStringToBase64String(TestReceiptBase64));     
				postData.AddField("k", aesOut.EncryptToBase64String(sessionKey));    
			}

			var www = new WWW(ValidationScript, postData);

			yield return www;

			if(string.IsNullOrEmpty(www.error))
			{
				using(var aesIn = new AESHelper(sessionKey, AESHelper.HexStr2Bytes(IV)))
				{
					var responseString = aesIn.DecryptStringFromBase64String(www.text);

					Debug.Log(Logs.Fmt("Server response = [{0}]", responseString));
					
					var response = JsonSerializer.DeserializeFromString<ValidationResponse>(responseString);

					// Status s of 0 means valid; any other value is logged and reported as
					// invalid.
					if(response.s == 0)
					{
						result(true);
					}
					else
					{
						Debug.LogWarning(Logs.Fmt("Transaction validation return an error: {0}", response.s));
						result(false);
					}
				}
			}
			else
			{
				Debug.LogWarning(Logs.Fmt("Validation script's request error: [{0}]", www.error));
				result(false);
			}
		}

		[System.Diagnostics.DebuggerHidden]
		private IEnumerator RestoreTransactions_Routine()
		{
			Debug.Log("Emulate transaction restoration - just get products catalog and return success for existing products");
			ProductsCatalog catalog = null;
			// If the catalog is cached, GetCatalog runs the callback at once and returns null, so
			// catalog is set in either case before it is checked.
			yield return ((IPurchaseApi)this).GetCatalog(c => catalog = c);
			var managerApi = (IPurchaseManagerApi)Singleton<PurchaseManager>.Instance;

			if(catalog != null)
			{
				var restored = new List<string>();
				foreach(var product in catalog.Products)
				{
					var owned = false;
					// Yielding makes validations run one at a time, and the callback sets owned
					// before the loop resumes.
					yield return ValidateTransaction(product.PlatformCode, isValid => owned = isValid);
					if(!owned) continue;
					restored.Add(product.PlatformCode);
					managerApi.ProcessPurchase(product.PlatformCode, () => Debug.Log(Logs.Fmt("Dev mode restored product's ({0}) transaction is finalized", product.PlatformCode)));
				}

				// Reports the platform codes that validated; a fake catalog has no products, so
				// this reports an empty array.
				managerApi.ProcessFinishRestoreTransactions(restored.ToArray());
			}
			else
			{
				Debug.LogWarning("Products catalog isn't obtained - nothing to restore !");
				managerApi.ProcessFinishRestoreTransactions(new string[0]);
			}
		}

		#region [Serializable classes]

		[Serializable]
		private class ValidationResponse
		{
			/// <summary>
			/// Only s is read by ValidateTransaction_Routine; the other fields mirror the rest of
			/// the response JSON.
			/// </summary>
			public int r;
			public int s;
			public string d = string.Empty;
			public string t = string.Empty;
			public string p = string.Empty;
		}
		#endregion
	}


}
