// Stand-in for the Google Mobile Ads (AdMob) SDK: ads load and show at once, with no network.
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
			_loaded = true;
		}

		public bool IsLoaded()
		{
			return _loaded;
		}

		public void Show()
		{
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
			if (OnAdLoaded != null)
			{
				OnAdLoaded(this, EventArgs.Empty);
			}
		}

		public void Show()
		{
		}

		public void Hide()
		{
		}

		public void Destroy()
		{
		}
	}
}
