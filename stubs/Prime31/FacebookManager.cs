// Stand-in for Prime31's Facebook plugin manager: the share-dialog event that the game listens to; nothing raises it here.
using System;

namespace Prime31
{
	public static class FacebookManager
	{
		public static event Action<string> shareDialogSucceededEvent;
	}
}
