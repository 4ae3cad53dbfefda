// Stand-in for the Display.io SDK component: ads show at once and are always found, with no network.
using System;
using UnityEngine;

public class DisplaySdk : MonoBehaviour
{
	public class AdEvent
	{
		public string evName;
	}

	public event Action<AdEvent> adEvent;

	public static void InitDioSdk()
	{
	}

	public void ShowAd(string placementId)
	{
	}
}
