/*
 * Passes a resource flow event straight to GA_Wrapper with its currency, amount and item details.
 */
namespace GameAnalyticsSDK.Events
{
	using GameAnalyticsSDK.Wrapper;

	public static class GA_Resource
	{
		public static void NewEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			GA_Wrapper.AddResourceEvent(flowType, currency, amount, itemType, itemId);
		}
	}
}
