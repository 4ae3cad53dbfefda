// Stand-in for the Unity Ads SDK: once initialised every placement is ready and a video plays to the end, with no network.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string gameId)
		{
			isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized;
		}

		public static void Show(string placementId)
		{
			Show(placementId, null);
		}

		public static void Show(string placementId, ShowOptions options)
		{
			if (options != null && options.resultCallback != null)
			{
				options.resultCallback(isInitialized ? ShowResult.Finished : ShowResult.Failed);
			}
		}
	}
}
