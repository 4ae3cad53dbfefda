/*
 * Asset that loads its prefab GameObject, clones it, names the clone after the asset, activates it
 * and returns it.
 */
using UnityEngine;

namespace Vellatix.Analytics
{
	public class AnalyticsLoader : Asset
	{
		GameObject _analytics;
		
		public GameObject LoadAnalytics()
		{
			var go = Load<GameObject>("prefab");
			_analytics = ComponentUtils.Clone(go);
			_analytics.name = name;
			_analytics.SetActive(true);
			return _analytics;
		}
				
	}
}
