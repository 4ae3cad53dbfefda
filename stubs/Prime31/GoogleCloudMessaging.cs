// Stand-in for Prime31's Google Cloud Messaging plugin: no push service; a registration is answered with a token made on this machine, and no notification arrives.
using System;

namespace Prime31
{
	public static class GoogleCloudMessaging
	{
		public static void checkForNotifications()
		{
		}

		public static void register(string gcmSenderId)
		{
			GoogleCloudMessagingManager.registrationSucceeded("local-" + Guid.NewGuid().ToString("N"));
		}
	}

	public static class GoogleCloudMessagingManager
	{
		public static event Action<string> registrationSucceededEvent;

		internal static void registrationSucceeded(string registrationId)
		{
			registrationSucceededEvent?.Invoke(registrationId);
		}
	}
}
