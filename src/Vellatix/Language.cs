/*
 * Builds a shared localization table: GetLocales fills it on first use from the English JSON file,
 * then overlays the system language's file, so untranslated keys keep their English text. Reset
 * clears it and fires languageChanged, and the next GetLocales rebuilds it. Loading the system
 * language also points each registered font reference at that language's font.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vellatix.Json;

namespace Vellatix
{
	public class Language : Asset
	{
		public const SystemLanguage defaultLanguage = SystemLanguage.English;

		public static Action languageChanged;

		public FontInfo font;

		public static Dictionary<string, string> locales;

		public static void Reset()
		{
			// The next GetLocales reloads the table.
			locales = null;
			if(languageChanged != null)
			{
				languageChanged();
			}
		}

		private static void load(SystemLanguage lang, bool needCheckFont)
		{
			// Language assets are found by the enum's name, such as English.
			Language langInfo = Assets.GetItem<Language>(lang.ToString());
			if(langInfo == null)
			{
				Debug.LogError("No Language File: " + lang);
				return;
			}

			if(needCheckFont)
			{
				CheckFont(langInfo);
			}

			TextAsset json = langInfo.Load<TextAsset>("text");

			var localesList = MiniJSON.jsonDecode(json.text) as IDictionary;
			// A file that is not a JSON object yields an empty table instead of failing.
			Hashtable locales = localesList != null ? new Hashtable(localesList) : new Hashtable();

			foreach (var key in locales.Keys)
			{
				// Indexed assignment lets the second load overwrite entries from the first.
				Language.locales[(string)key] = (string)locales[key];
			}
		}

		private static void CheckFont(Language langInfo)
		{
			var fontsInfo = Assets.GetItems<FontReferenceInfo>();
			foreach(var fontInfo in fontsInfo)
			{
				// Looks for the referenced font's name first, then the key "font"; if neither
				// exists it logs an error and leaves the remaining references unchanged.
				var font = langInfo.font.Load<UIFont>(fontInfo.font.name);
				if(font == null)
				{
					font = langInfo.font.Load<UIFont>("font");
					if(font == null)
					{
						Debug.LogError("No Font File: " + langInfo.name);
						return;
					}
				}
				fontInfo.font.replacement = font;
			}
		}

		public static Dictionary<string, string> GetLocales()
		{
			if (locales == null)
			{
				locales = new Dictionary<string, string>(1000);
				load(defaultLanguage, false);
				// The default language loads first so the system language can override it; only
				// this second load updates fonts.
				load(Application.systemLanguage, true);
			}
			return locales;
		}
	}
}
