// Stand-in for the AppLovin SDK: interstitials load and show without failing, events go to the log, with no network.
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
	public static void SetUnityAdListener(string gameObjectName)
	{
	}

	public static void InitializeSdk()
	{
	}

	public static void PreloadInterstitial(string placement)
	{
	}

	public static void ShowInterstitial()
	{
	}

	public static void ShowInterstitial(string placement)
	{
	}

	public static void TrackEvent(string eventName, IDictionary<string, string> parameters)
	{
		var text = eventName;
		foreach (var pair in parameters)
		{
			text += " " + pair.Key + "=" + pair.Value;
		}
		Debug.Log("AppLovin event: " + text);
	}
}
