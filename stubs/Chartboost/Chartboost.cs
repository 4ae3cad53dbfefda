// Stand-in for the Chartboost SDK: interstitials and more-apps show at once (logged) and never fail, with no network.
using System;

namespace ChartboostSDK
{
	public class CBLocation
	{
		readonly string _name;

		CBLocation(string name)
		{
			_name = name;
		}

		public static CBLocation locationFromName(string name)
		{
			return new CBLocation(name);
		}

		public override string ToString()
		{
			return _name;
		}
	}

	public enum CBImpressionError
	{
	}

	public static class Chartboost
	{
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		public static void setAutoCacheAds(bool autoCacheAds)
		{
		}

		public static bool isInitialized()
		{
			return true;
		}

		public static void showInterstitial(CBLocation location)
		{
			UnityEngine.Debug.Log("Chartboost: interstitial shown at " + location);
		}

		public static void showMoreApps(CBLocation location)
		{
			UnityEngine.Debug.Log("Chartboost: more apps shown at " + location);
		}
	}
}
