namespace Vellatix
{
	using System;

	/// <summary>
	/// Turns prompt results into static events that any class can subscribe to.
	/// </summary>
	public class VellatixCommonEvents : UnityEngine.MonoBehaviour 
	{
		// --------------------------------------------------------------------
		// -- P U B L I C
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------

		// --------------------------------------------------------------------
		// -- Events 
		// --------------------------------------------------------------------

		public static event Action<string> PromptFinishedWithText;
		/// <summary>
		/// Raised with no text when the prompt is dismissed through its negative path.
		/// </summary>
		public static event Action PromptCancelled;

		
		// --------------------------------------------------------------------	
		// -- E V E N T     H A N D L E R S
		// --------------------------------------------------------------------

		private void promptFinishedWithText(string text)
		{
			// The null check drops a prompt result when nobody is subscribed, instead of throwing.
			if(VellatixCommonEvents.PromptFinishedWithText != null)
			{
				VellatixCommonEvents.PromptFinishedWithText(text);
			}
		}

		private void promptCancelled()
		{
			if(VellatixCommonEvents.PromptCancelled != null)
			{
				VellatixCommonEvents.PromptCancelled();
			}
		}
	}
}
