// Stand-in for the Appnext SDK: an interstitial loads at once and shows, with no network.
using System;

namespace appnext
{
	public class Ad
	{
	}

	public class Interstitial : Ad
	{
		public event Action<Ad> onAdLoadedDelegate;
		public event Action<Ad, string> onAdErrorDelegate;

		public Interstitial(string placementId)
		{
		}

		public void loadAd()
		{
			if (onAdLoadedDelegate != null)
			{
				onAdLoadedDelegate(this);
			}
		}

		public void showAd()
		{
		}
	}
}
