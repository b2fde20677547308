/*
 * Defines the abstract product and catalog types that a purchase backend fills in. A catalog
 * exposes its products as an array and looks them up by in-game code or by platform code. A failed
 * lookup throws, and the message lists every product's code pair.
 */
using System;
using UnityEngine;

namespace Tornevio.Purchase
{
	[Serializable]
	public abstract class Product
	{
		public abstract string PlatformCode { get; }
		public abstract string Description { get; }
		public abstract string FormattedPrice { get; }

		/// <summary>
		/// Stays empty until a subclass calls SetInGameCode; being public and serializable, it can
		/// also be set from outside.
		/// </summary>
		public string m_inGameCode = string.Empty;

		protected Product()
		{}

		protected void SetInGameCode(string code)
		{
			m_inGameCode = code;
		}

		public string InGameCode
		{
			get {
				return m_inGameCode;
			}
		}
	}

	public abstract class ProductsCatalog
	{
		public abstract Product[] Products { get; }

		protected ProductsCatalog()
		{}

		public Product FindProductByInGameCode(string code)
		{
			// Array.Find returns the first product whose code is equal, or null, so with duplicate
			// codes the earliest product in the array wins.
			return Array.Find(Products, p => p.InGameCode == code);
		}

		public Product GetProductByInGameCode(string code)
		{
			var product = FindProductByInGameCode(code);

			if(product == null)
			{
				// Builds the diagnostic list as "inGame|platform" pairs joined by ';', e.g.
				// "gems|com.x.gems;coins|com.x.coins".
				var availableProducts = String.Join(";", FUtils.Map(Products, pp => Logs.Fmt("{0}|{1}", pp.InGameCode, pp.PlatformCode)));
				throw new Exception(Logs.Fmt("In-Game product [{0}] not found. Available products: [{1}]", code, availableProducts));
			}

			return product;
		}

		public Product GetProductByPlatformCode(string code)
		{
			var product = Array.Find(Products, p => p.PlatformCode == code);

			if(product == null)
			{
				// The pair order is reversed here, platform code first, to match the code being
				// searched.
				var availableProducts = String.Join(";", FUtils.Map(Products, pp => Logs.Fmt("{0}|{1}", pp.PlatformCode, pp.InGameCode)));
				throw new Exception(Logs.Fmt("Platform product [{0}] not found. Available products: [{1}]", code, availableProducts));
			}

			return product;
		}


	}

}
