/*
 * Shortcuts for an asset's conventional resource keys: icon, prefab and named materials.
 */
using UnityEngine;

namespace Vellatix
{
	public static class AssetUtils
	{
		public static Texture GetIcon(this Asset asset)
		{
			// A null asset or a missing icon resource falls back to the shared default texture.
			if(asset)
			{
				Texture icon = asset.Load<Texture>("icon");
				if(icon)
				{
					return icon;
				}
			}
			return Assets.defaultIcon;
		}

		public static GameObject GetPrefab(this Asset asset)
		{
			// A null asset gives null instead of throwing.
			return asset != null ? asset.Load<GameObject>("prefab") : null;
		}

		public static Material GetMaterial(this Asset asset, string key)
		{
			return asset != null ? asset.Load<Material>(key) : null;
		}
	}
}
