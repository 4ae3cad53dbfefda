// Stand-in for the Ogury (Presage) SDK: an ad request is found, displayed and closed at once, with no network.
public static class WPresage
{
	public interface IADHandler
	{
		void OnAdError(int code);
		void OnAdDisplayed();
		void OnAdNotFound();
		void OnAdFound();
		void OnAdClosed();
	}

	public static void Initialize()
	{
	}

	public static void AdToServe(string type, IADHandler handler)
	{
		handler.OnAdFound();
		handler.OnAdDisplayed();
		handler.OnAdClosed();
	}
}
