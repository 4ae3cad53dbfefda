// Stand-in for Prime31's Facebook plugin (FacebookCombo, Facebook graph helper): login opens a session for the local user, the graph answers "me" and "me/friends" from that user and the friends listed here, dialogs and posts succeed at once, with no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET, POST, PUT, DELETE }

	public static class FacebookCombo
	{
		static bool _sessionValid;

		public static void init()
		{
		}

		public static bool isSessionValid()
		{
			return _sessionValid;
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			_sessionValid = true;
			FacebookManager.SessionOpened();
		}

		public static void logout()
		{
			_sessionValid = false;
		}

		public static void showDialog(string dialogType, Dictionary<string, string> options)
		{
			Debug.Log("Facebook dialog " + dialogType + ": " + string.Join(", ", options));
		}

		public static void showFacebookShareDialog(Dictionary<string, object> parameters)
		{
			Debug.Log("Facebook share: " + string.Join(", ", parameters));
			FacebookManager.ShareDialogSucceeded(Guid.NewGuid().ToString("N"));
		}

		public static void logEvent(string eventName, Dictionary<string, object> parameters)
		{
			Debug.Log("Facebook event " + eventName);
		}

		public static void logEvent(string eventName, double valueToSum, Dictionary<string, object> parameters)
		{
			Debug.Log("Facebook event " + eventName + " " + valueToSum);
		}
	}

	public class Facebook
	{
		public static readonly List<string> friendIds = new List<string>();

		public static Facebook instance { get; } = new Facebook();

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			if (!FacebookCombo.isSessionValid())
			{
				completionHandler("no session", null);
			}
			else if (graphPath == "me")
			{
				completionHandler(null, new Dictionary<string, object> { { "id", Environment.UserName }, { "name", Environment.UserName } });
			}
			else
			{
				// Any path other than "me" gets the friend list, whatever it asks for; the real
				// helper sends each path to the Facebook Graph API.
				var data = friendIds.ConvertAll(id => (object)new Dictionary<string, object> { { "id", id } });
				completionHandler(null, new Dictionary<string, object> { { "data", data } });
			}
		}

		public void postImage(byte[] image, string message, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook photo (" + image.Length + " bytes): " + message);
			completionHandler(image.Length == 0 ? "empty image" : null, new Dictionary<string, object> { { "id", Guid.NewGuid().ToString("N") } });
		}

		public void fetchProfileImageForUserId(string userId, Action<Texture2D> completionHandler)
		{
			// Hands back a blank 50 by 50 texture named after the id, where the real plugin
			// downloads the user's profile picture.
			completionHandler(new Texture2D(50, 50) { name = userId });
		}
	}
}
