/*
 * A singleton loaded from the Sys/Texts resource prefab that holds UI strings for each locale.
 * Texts looks up the DefaultLocale entry again on every access.
 */
using System;
using System.Collections.Generic;

[SingletonResourcePrefab("Sys/Texts")]
public class TextMessages : Singleton<TextMessages> {

	public string DefaultLocale = "ru";

	public List<LocaleEntry> Locales = new List<LocaleEntry>();

	public TextsData GetTexts() {
		// When names are duplicated, the first entry wins. When no entry matches, this throws
		// instead of returning null.
		var ent = Locales.Find(l=>l.Name==DefaultLocale);
		if (ent == null) {
			throw new Exception(Logs.Fmt("No locale ({0})", this.DefaultLocale));
		}
		return ent.Texts;
	}

	public static TextsData Texts {
		get { return Singleton<TextMessages>.Instance.GetTexts();}
	}

	[System.Serializable]
	public sealed class LocaleEntry {
		/// <summary>
		/// This default matches DefaultLocale, so a newly added entry is selected unless the name
		/// is changed.
		/// </summary>
		public string Name = "ru";
		public TextsData Texts;
	}

	[System.Serializable]
	public sealed class TextsData {
		public string NoStoreConnection = string.Empty;
		public string NoAvailableProducts = string.Empty;
		public string PurchaseError = string.Empty;
		public string PurchaseValidationError = string.Empty;
		public string NoProductsToRestore = string.Empty;
		public string Information = string.Empty;
		public string Ok = string.Empty;
	}
}
