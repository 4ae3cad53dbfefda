/*
 * Describes a video ad provider asset: its server name, the platforms it supports, and a provider
 * instance created on demand from the asset's prefab.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class VideoAdsProviderInfo : Asset
	{
		public string serverName;

		[SerializeField]
		RuntimePlatform[] supportedPlatforms;

        public bool isCurrentPlatformSupported
        {
            get
            {
                // An empty platform list means no platform is supported.
                foreach (RuntimePlatform platform in supportedPlatforms)
                {
                    if (Application.platform == platform)
                        return true;
                }
                return false;
            }
        }

        private AbstractVideoAdsProvider _ads;

        public AbstractVideoAdsProvider provider
        {
            get
            {
				if (isCurrentPlatformSupported)
				{
					// The provider is cloned, initialized once and cached. When the prefab is
					// missing, the error is logged and _ads stays null, so the next access tries
					// again.
					if (_ads == null)
					{
						AbstractVideoAdsProvider prefab = Load<AbstractVideoAdsProvider>("prefab");
						if (prefab == null)
						{
							Debug.LogError("ADS prefab is null");
							return null;
						}
						_ads = prefab.Clone();
					    _ads.InitProvider();
					}
                    return _ads;
                }
                return null;
            }
        }
    }
}
