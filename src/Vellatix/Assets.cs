/*
 * Registry of assets: one Assets object, loaded from Resources on first access, lists resource
 * paths that are each loaded once and indexed by asset name. Type queries and singleton lookups
 * are built from that index and kept in static caches, so each type is scanned only once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix
{
	public class Assets : Asset
	{
		public List<string> items;

		public Texture defaultTexture;
		public Texture defaultAvatar;

		public Object mainScene;

		private static Assets _instance;
		/// <summary>
		/// Keyed by each asset's name, not its path; two items with the same name make Add throw
		/// while loading.
		/// </summary>
		private Dictionary<string, Asset> _itemsCash;

		public static Assets instance
		{
			get
			{
				// Unity's bool conversion also treats a destroyed instance as missing, so it is
				// reloaded.
				if(!_instance)
				{
					_instance = (Assets)Resources.Load("Assets", typeof(Assets));
					_instance._itemsCash = new Dictionary<string, Asset>(_instance.items.Count);
					foreach(string path in _instance.items)
					{
						Asset asset = Resources.Load<Asset>(path);
						_instance._itemsCash.Add(asset.name, asset);
					}
				}
				return _instance;
			}
		}

		private static Dictionary<System.Type, Asset> _singletons = new Dictionary<System.Type, Asset>();
		private static Dictionary<System.Type, List<Asset>> _typesCache = new Dictionary<System.Type, List<Asset>>(100);

		public static IEnumerable<T> GetItems<T>()where T : Asset
		{
			List<Asset> result;
			// The first call for a type scans every indexed asset; later calls reuse the cached
			// list.
			if(!_typesCache.TryGetValue(typeof(T), out result))
			{
				result = new List<Asset>();
				foreach(Asset item in instance._itemsCash.Values)
				{
					T itemByType = item as T;
					if(itemByType != null)
					{
						result.Add(itemByType);
					}
				}
				_typesCache.Add(typeof(T), result);
			}
			return ClrUnityUtils.Cast<T>(result);
		}

		public static T GetSingleton<T>() where T : Asset
		{
			Asset singleton;
			if(!_singletons.TryGetValue(typeof(T), out singleton))
			{
				// The first asset of type T in the index becomes T's singleton and is cached.
				singleton = ClrUnityUtils.First<T>(GetItems<T>());
				_singletons.Add(typeof(T), singleton);
			}
			return (T)singleton;
		}

		public static Texture defaultIcon
		{
			get
			{
				return instance.defaultTexture;
			}
		}

		public static T GetItem<T>(string name) where T : Asset
		{
			if(string.IsNullOrEmpty(name))
			{
				return null;
			}

			// Surrounding whitespace is ignored, so " Sword " finds "Sword".
			name = name.Trim();

			Asset asset;
			if(instance._itemsCash.TryGetValue(name, out asset))
			{
				// A name that exists under a different type still gives null.
				T byType = asset as T;
				if(byType != null)
				{
					return byType;
				}
			}
			return null;
		}

		private static Asset getAsset(Asset asset)
		{
			while(asset is AssetReference)
			{
				asset = ((AssetReference)asset).target;
			}
			return asset;
		}

		public static int lod = 1;
	}
}
