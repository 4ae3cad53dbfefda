using Vellatix.TrialXtreme;
using System;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	[RequireComponent(typeof(AssetResource))]
	public abstract class AbstractVideoAdsProvider : MonoBehaviour
	{
        public static event Action<VideoAdsProviderInfo> adRequested;
        public static event Action AdFailed;

        public virtual void InitProvider()
		{
		}

		public virtual void Show(Action<bool> onFinish)
		{
		}

		public virtual void Preload()
		{
		}

        public virtual bool IsReady()
        {
            return false;
        }

        protected void FireAdFailed()
        {
            if (AdFailed != null)
                AdFailed();
        }

        protected void AdRequested()
        {
            // The AssetResource is guaranteed by RequireComponent; its asset is cast with "as", so
            // listeners get null if it is not a VideoAdsProviderInfo.
            var res = GetComponent<AssetResource>();
            if (adRequested != null)
				adRequested(res.asset as VideoAdsProviderInfo);
        }
	}
}
