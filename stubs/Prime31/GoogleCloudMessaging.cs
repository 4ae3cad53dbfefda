// Stand-in for Prime31's Google Cloud Messaging plugin: no push service, so registration never answers and no notification arrives.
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
		}
	}

	public static class GoogleCloudMessagingManager
	{
		public static event Action<string> registrationSucceededEvent;
	}
}
