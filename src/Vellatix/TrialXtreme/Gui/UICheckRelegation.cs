/*
 * Shows the relegation notification when the profile's relegation flag is true, both on enable and
 * whenever that key changes, and consumes the flag on the server once the notification is
 * answered.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UICheckRelegation : MonoBehaviour
	{
		[SerializeField]
		private Asset _relegationNotification;
		
		private void OnEnable()
		{
			HandleRelegationChange(Profile.GetBool("relegation"));
			
			Profile.keyChanged += profileKeyChanged;	
		}
		
		private void OnDisable()
		{
			Profile.keyChanged -= profileKeyChanged;	
		}
		
		private void profileKeyChanged(string key, object value)
		{
			if (key == "relegation")
			{
				HandleRelegationChange((bool)value);
			}
		}
		
		private void HandleRelegationChange(bool changed)
		{
			if (!changed)
			{
				return;
			}
			
			Vellatix.Gui.UI.instance.ShowCustomNotification(
				(bool ok) =>
				{
					// Runs for either answer; a failed consume is only logged.
					GameServer.ConsumeRelegation((bool done) =>
					{
						if (!done)
						{
							Debug.LogError("ConsumeRelegation failed!");
						}
					});
				},
				_relegationNotification
			);
		}
	}
}
