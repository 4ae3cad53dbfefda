/*
 * Links a GameObject to an Asset and key; Create clones the GameObject loaded from that asset
 * under the key, or returns null for a null asset or empty key.
 */
using UnityEngine;

namespace Vellatix
{
	public class AssetResource : MonoBehaviour
	{
		public Asset asset;
		public string key;

		public static GameObject Create(Asset asset, string key)
		{
			if (asset == null || string.IsNullOrEmpty(key))
			{
				return null;
			}
			GameObject result = ComponentUtils.Clone(asset.Load<GameObject>(key));
			return result;
		}
	}
}
