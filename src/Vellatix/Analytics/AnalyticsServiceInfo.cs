/*
 * Asset that states which platforms an analytics service supports and creates that service from
 * its prefab on first use.
 */
using UnityEngine;

namespace Vellatix.Analytics
{
	public class AnalyticsServiceInfo : Asset
	{
		[SerializeField]
		bool _editorSupported;
		
		[SerializeField]
		bool _allSupported;
		
		[SerializeField]
		RuntimePlatform[] _supportedPlatforms;
		
		AbstractAnalyticsService _service;

		public bool isSupported
		{
			get
			{
				// True when every platform is allowed or the running platform is in the list.
				if(_allSupported)return true;
				if(_supportedPlatforms.Contains(Application.platform))return true;
				return false;
			}
		}
		
		public AbstractAnalyticsService service
		{
			get
			{
				// The first read clones the prefab; later reads return the cached clone.
				if(_service == null)
				{
					var prefab = Load<AbstractAnalyticsService>("prefab");
					_service = ComponentUtils.Clone(prefab);
				}
				return _service;
			}
		}
	}
}
