// Stand-in for the Facebook Audience Network SDK: an interstitial loads at once and shows, with no network.
using System;
using UnityEngine;

namespace AudienceNetwork
{
	public class InterstitialAd
	{
		public Action InterstitialAdDidLoad;
		public Action<string> InterstitialAdDidFailWithError;

		public InterstitialAd(string placementId)
		{
		}

		public void Register(GameObject gameObject)
		{
		}

		public void LoadAd()
		{
			if (InterstitialAdDidLoad != null)
			{
				InterstitialAdDidLoad();
			}
		}

		public bool Show()
		{
			return true;
		}
	}
}
