/*
 * Forwards named design events to GA_Wrapper, with or without a float value.
 */
namespace GameAnalyticsSDK.Events
{
	using GameAnalyticsSDK.Wrapper;

	public static class GA_Design
	{	
		public static void NewEvent(string eventName, float eventValue)
		{
			CreateNewEvent(eventName, eventValue);
		}
		
		public static void NewEvent(string eventName)
		{
			CreateNewEvent(eventName);
		}
		
		/// <summary>
		/// Null, passed only by the name-only overload, selects the unvalued wrapper call.
		/// </summary>
		private static void CreateNewEvent(string eventName, float? eventValue = null)
		{	
			if(eventValue != null)
			{
				GA_Wrapper.AddDesignEvent(eventName, (float)eventValue);
			}
			else
			{
				GA_Wrapper.AddDesignEvent(eventName);
			}
		}
	}
}
