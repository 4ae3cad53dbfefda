/*
 * String extensions over the shared locale table: a key without a translation comes back
 * unchanged, and escaped \n sequences in translations become real newlines.
 */
using System;

namespace Vellatix
{
	public static class LanguageUtils
	{
		public static bool HasLocale(this string str)
		{
			string localized;
			if(Language.GetLocales().TryGetValue(str, out localized))
			{
				return true;
			}
			return false;
		}

		public static string Localize(this string str)
		{
			string localized;
			if(Language.GetLocales().TryGetValue(str, out localized))
			{
				return localized.Replace("\\n", "\n");
			}
			return str;
		}

		public static string Localize(this string str, object arg)
		{
			// The key is translated before formatting, so placeholders come from the localized
			// text.
			return string.Format(Localize(str), arg);
		}

		public static string Localize(this string str, params object[] args)
		{
			return string.Format(Localize(str), args);
		}
	}
}
