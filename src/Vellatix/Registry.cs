/*
 * Settings stored as one JSON string under the PlayerPrefs key "Registry". They are loaded on
 * first access, with an empty hash when the stored text is not a JSON object, and written back
 * only when Save is called.
 */
using UnityEngine;
using Vellatix.Json;

namespace Vellatix
{
	public static class Registry
	{
		const string _prefsKey = "Registry";
		static JsonHash _settings;

		public static JsonHash settings
		{
			get { return _settings ?? (_settings = JsonHash.FromString(PlayerPrefs.GetString(_prefsKey, "{}")) ?? new JsonHash()); }
		}

		public static void Save()
		{
			PlayerPrefs.SetString(_prefsKey, settings.ToString());
			PlayerPrefs.Save();
		}
	}
}
