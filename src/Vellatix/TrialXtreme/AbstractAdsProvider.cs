/*
 * Base class for ad providers, which must sit on an object that also has an AssetResource. Every
 * show and preload method does nothing unless a subclass overrides it. Subclasses raise the shared
 * static events through FireAdFailed and AdRequested.
 */
using System;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	[RequireComponent(typeof(AssetResource))]
	public abstract class AbstractAdsProvider : MonoBehaviour
	{
		public static event Action<AdsProviderInfo> adRequested;
		public static event Action AdFailed;

		public virtual void InitProvider()
		{
		}

		public virtual void PreloadFullscreen()
		{
		}

		public virtual void ShowFullscreen(Action callBack)
		{
		}

		public void ShowFullscreen()
		{
			ShowFullscreen(null);
		}

		/// <summary>
		/// By default the placement is ignored and the call goes to the callback overload.
		/// </summary>
		public virtual void ShowFullscreenPlacement(string placement, Action callBack)
		{
			ShowFullscreen(callBack);
		}

		public virtual void WaitCachedAndShow()
		{
		}

		public virtual void ShowOfferwall()
		{
		}

		protected void FireAdFailed()
		{
			if (AdFailed != null)
			{
				AdFailed();
			}
		}

		protected void AdRequested()
		{
			if (adRequested != null)
			{
				// Because of the as cast, the payload is null when the sibling AssetResource's
				// asset is not an AdsProviderInfo.
				adRequested(GetComponent<AssetResource>().asset as AdsProviderInfo);
			}
		}
	}
}
