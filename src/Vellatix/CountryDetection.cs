using System.Collections;
using System.Globalization;
using UnityEngine;

namespace Vellatix
{
	/// <summary>
	/// The player's country, from the code saved earlier or else the system region; flags are the
	/// "Flags/code" textures.
	/// </summary>
	public class CountryDetection
	{
		static CountryDetection _instance;

		public static CountryDetection instance { get { return _instance ?? (_instance = new CountryDetection()); } }

		public bool saveCountryCode;

		public string countryCode { get; private set; }

		public IEnumerator Locate()
		{
			countryCode = Registry.settings.GetString("countryCode", RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLower());
			if (saveCountryCode)
			{
				Registry.settings.Set("countryCode", countryCode);
				Registry.Save();
			}
			yield break;
		}

		public Texture2D LoadFlag(string code)
		{
			return Resources.Load<Texture2D>("Flags/" + code);
		}
	}
}
