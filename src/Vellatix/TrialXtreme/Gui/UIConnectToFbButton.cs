/*
 * Every instance adds itself to a static list in Awake, so Activate can show or hide all
 * add-friends buttons at once.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIConnectToFbButton : MonoBehaviour
	{
		[SerializeField]
		private GameObject _addFriendsButton;
		
		[SerializeField]
		private UILabel _rewardLabel;
		
		private static readonly System.Collections.Generic.List<UIConnectToFbButton> _instances = new System.Collections.Generic.List<UIConnectToFbButton>();
		
		private void Awake()
		{
			_instances.Add(this);
			
			_addFriendsButton.gameObject.SetActive(false);
		}
		
		public static void Activate(bool isActive)
		{
			foreach (UIConnectToFbButton instance in _instances)
			{
				// Destroyed instances stay in the list and are skipped by Unity's null check.
				if (instance)
				{
					instance._addFriendsButton.SetActive(isActive);
					if(instance._rewardLabel)
					{
						// The reward label's parent shows only while the facebookLogin profile
						// value is zero or less.
						instance._rewardLabel.transform.parent.gameObject.SetActive(Profile.GetInt("facebookLogin") <= 0);
					}
				}
			}
		}
	}
}
