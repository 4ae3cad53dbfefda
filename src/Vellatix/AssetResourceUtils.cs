/*
 * Extension methods that return the Asset held by an AssetResource on the same GameObject, cast to
 * T; an asset of another type gives null.
 */
using UnityEngine;

namespace Vellatix
{
	public static class AssetResourceUtils {
		public static T GetAsset<T>(this GameObject obj) where T : Asset
		{
			var r = obj.GetComponent<AssetResource>();
			return r.asset as T;
		}

		public static T GetAsset<T>(this Component obj) where T : Asset
		{
			var r = obj.GetComponent<AssetResource>();
			return r.asset as T;
		}
	}
}
