// Stand-in for the StartApp SDK's Unity wrapper: a load is received at once and a show does nothing, with no network.
namespace StartApp
{
	public static class StartAppWrapper
	{
		public interface AdEventListener
		{
			void onReceiveAd();
			void onFailedToReceiveAd();
		}

		public static void loadAd(AdEventListener listener)
		{
			listener.onReceiveAd();
		}

		public static void showAd()
		{
		}
	}
}
