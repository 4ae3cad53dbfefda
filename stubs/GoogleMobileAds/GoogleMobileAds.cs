// Stand-in for the Google Mobile Ads (AdMob) SDK: ads load and show at once, with no network; shows and hides are logged.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition
	{
		Top,
		Bottom,
		Center
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class InterstitialAd
	{
		bool _loaded;

		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			// Marks the ad ready at once and never raises OnAdFailedToLoad, whereas the real SDK
			// loads over the network and reports the result later.
			_loaded = true;
		}

		public bool IsLoaded()
		{
			return _loaded;
		}

		public void Show()
		{
			UnityEngine.Debug.Log("AdMob: interstitial shown");
			_loaded = false;
		}

		public void Destroy()
		{
			_loaded = false;
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request)
		{
			UnityEngine.Debug.Log("AdMob: banner loaded and shown");
			if (OnAdLoaded != null)
			{
				OnAdLoaded(this, EventArgs.Empty);
			}
		}

		public void Show()
		{
			UnityEngine.Debug.Log("AdMob: banner shown");
		}

		public void Hide()
		{
			UnityEngine.Debug.Log("AdMob: banner hidden");
		}

		public void Destroy()
		{
			UnityEngine.Debug.Log("AdMob: banner removed");
		}
	}
}
