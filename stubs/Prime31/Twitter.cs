// Stand-in for Prime31's Twitter plugin: login succeeds as the local user, requests and posts answer at once, with no network.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class TwitterCombo
	{
		static bool _loggedIn;

		public static void init(string consumerKey, string consumerSecret)
		{
		}

		public static bool isLoggedIn()
		{
			return _loggedIn;
		}

		public static void showLoginDialog()
		{
			_loggedIn = true;
			TwitterManager.LoggedIn(Environment.UserName);
		}

		public static void logout()
		{
			_loggedIn = false;
		}

		public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
		{
			TwitterManager.RequestFinished(new Dictionary<string, object> { { "id_str", Environment.UserName }, { "name", Environment.UserName } });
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
