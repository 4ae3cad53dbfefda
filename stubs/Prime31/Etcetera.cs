// Stand-in for Prime31's Etcetera Android plugin: no notification arrives by itself; a test's own call to notificationReceived delivers one, as the plugin's native side would.
using System;

public static class EtceteraAndroid
{
	public static void checkForNotifications()
	{
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> notificationReceivedEvent;

	public static void notificationReceived(string json)
	{
		notificationReceivedEvent?.Invoke(json);
	}
}
