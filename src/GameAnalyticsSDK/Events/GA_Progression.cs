/*
 * Turns progression events of one to three levels, with or without an integer score, into
 * GA_Wrapper calls. Every public overload funnels into one private method, which pads unused
 * levels with null and picks the scored or unscored wrapper call.
 */
namespace GameAnalyticsSDK.Events
{
	using GameAnalyticsSDK.Wrapper;

	public static class GA_Progression
	{
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01)
		{
			CreateEvent(progressionStatus, progression01);
		}
		
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			CreateEvent(progressionStatus, progression01, progression02);
		}
		
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
		{
			CreateEvent(progressionStatus, progression01, progression02, progression03);
		}
	
		/// <summary>
		/// Passes null for the unused second and third levels so the score lands in its positional
		/// slot.
		/// </summary>
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, int score)
		{
			CreateEvent(progressionStatus, progression01, null, null, score);
		}
		
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
		{
			CreateEvent(progressionStatus, progression01, progression02, null, score);
		}
		
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
		{	
			CreateEvent(progressionStatus, progression01, progression02, progression03, score);
		}
		
		
		/// <summary>
		/// Score is nullable so that an absent score can be told apart from a real score of zero.
		/// </summary>
		private static void CreateEvent(GAProgressionStatus progressionStatus, string progression01, string progression02 = null, string progression03 = null, int? score = null)
		{	
			// Example: NewEvent(status, "w1", 0) gives a score of 0, not null, so the scored call
			// is made.
			if(score != null)
			{	
				GA_Wrapper.AddProgressionEventWithScore(progressionStatus, progression01, progression02, progression03, (int)score);
			}
			else
			{
				GA_Wrapper.AddProgressionEvent(progressionStatus, progression01, progression02, progression03);
			}
		}
	}
}
