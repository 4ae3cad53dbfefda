// Stand-in for Prime31's Twitter plugin: login succeeds as the local user and is kept on the device (PlayerPrefs) until logout, as the plugin keeps its session; a request answers on the next frame and a post at once, with no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class TwitterCombo
	{
		const string SessionKey = "Prime31.TwitterSession";

		public static void init(string consumerKey, string consumerSecret)
		{
		}

		public static bool isLoggedIn()
		{
			return PlayerPrefs.HasKey(SessionKey);
		}

		public static void showLoginDialog()
		{
			PlayerPrefs.SetString(SessionKey, Environment.UserName);
			PlayerPrefs.Save();
			TwitterManager.LoggedIn(Environment.UserName);
		}

		public static void logout()
		{
			PlayerPrefs.DeleteKey(SessionKey);
			PlayerPrefs.Save();
		}

		public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
		{
			EngineLoop.Schedule(0f, () => TwitterManager.RequestFinished(new Dictionary<string, object> { { "id_str", Environment.UserName }, { "name", Environment.UserName } }));
		}

		public static void postStatusUpdate(string status)
		{
			postStatusUpdate(status, null);
		}

		public static void postStatusUpdate(string status, string pathToImage)
		{
			TwitterManager.RequestFinished(new Dictionary<string, object> { { "text", status } });
		}
	}

	public static class TwitterManager
	{
		public static event Action<string> loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;

		internal static void LoggedIn(string screenName)
		{
			loginSucceededEvent?.Invoke(screenName);
		}

		internal static void RequestFinished(object result)
		{
			requestDidFinishEvent?.Invoke(result);
		}
	}
}
