/*
 * Base asset: a ScriptableObject whose resourcePath and name prefix the keys of its Resources and
 * localization entries, with explicit conversions to and from its name.
 */
using UnityEngine;

namespace Vellatix
{
	public class Asset : ScriptableObject
	{
		public string resourcePath;

		public event System.Action<Asset> profileChanged;

		public T Load<T>(string key) where T : Object
		{
			// Resources are stored as path@key, so resourcePath "Items/Sword" with key "icon"
			// loads "Items/Sword@icon".
			var path = resourcePath + "@" + key;
			return (T)Resources.Load(path, typeof(T));
		}

		public T GetComponent<T>(string key) where T : Component
		{
			var path = resourcePath + "@" + key;
			GameObject obj = (GameObject)Resources.Load(path, typeof(GameObject));
			return obj.GetComponent<T>();
		}

		public string GetString(string key)
		{
			// Locale keys use the asset name rather than resourcePath, joined by an underscore.
			var locale = name + "_" + key;
			return locale.Localize();
		}

		public string Localize()
		{
			return name.Localize();
		}

		public string ComposedKey(string key)
		{
		 	return string.Format("{0}@{1}", name, key);
		}

		/// <summary>
		/// Raises profileChanged for this asset, or does nothing when nothing is subscribed.
		/// </summary>
		public void __FireProfileChanged()
		{
			if(profileChanged != null)
			{
				profileChanged(this);
			}
		}

		public static explicit operator string(Asset asset)
		{
			if(asset == null)
			{
				return null;
			}
			return asset.name;
		}

		public static explicit operator Asset (string str)
		{
			// Looks the name up in the Assets index, so an empty or unknown name gives null.
			return Assets.GetItem<Asset>(str);
		}
	}
}
