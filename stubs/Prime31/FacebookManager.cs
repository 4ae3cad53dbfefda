// Stand-in for Prime31's Facebook plugin manager: the session, login and share-dialog events that the game listens to, raised by the FacebookCombo stand-in.
using System;

namespace Prime31
{
	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<string> shareDialogSucceededEvent;

		internal static void SessionOpened()
		{
			sessionOpenedEvent?.Invoke();
		}

		internal static void ShareDialogSucceeded(string postId)
		{
			shareDialogSucceededEvent?.Invoke(postId);
		}
	}
}
