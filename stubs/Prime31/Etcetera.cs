// Stand-in for Prime31's Etcetera Android plugin: no notification arrives, so checkForNotifications finds none.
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
}
