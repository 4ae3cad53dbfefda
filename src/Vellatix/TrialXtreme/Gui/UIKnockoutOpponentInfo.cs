/*
 * A friend row in opponent selection. UpdateItem shows the friend's avatar, flag and name and
 * remembers the selecting frame, and a click asks that frame to create a duel against this friend.
 * UpdateItem must run before any click, because OnClick uses the stored frame and friend.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // variable assigned but not used.
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIKnockoutOpponentInfo : UIChooseListItem
	{
		[SerializeField]
		private UITexture _avatar;
		[SerializeField]
		private UITexture _flag;
		[SerializeField]
		private UILabel _userNameLabel;
		private LeaderboardItem _friend;
		private UIKnockoutOpponentSelect _selectFrame;

		public void UpdateItem(LeaderboardItem friend, UIKnockoutOpponentSelect selectFrame)
		{
			_friend = friend;
			_selectFrame = selectFrame;
			SocialManager.GetAvatar(friend.playerIds, (Texture2D tex)=> UIUtils.SetTexture(_avatar, tex));
			Texture2D flag = CountryDetection.instance.LoadFlag(friend.country);
			// A missing flag hides the flag texture instead of showing an empty one.
			if(flag)
			{
				UIUtils.SetTexture(_flag, flag);
				_flag.gameObject.SetActive(true);
			}
			else
			{
				_flag.gameObject.SetActive(false);
			}
			_userNameLabel.text = friend.userName;
		}

		private void OnClick()
		{
			_selectFrame.CreateKnockout(_friend);
		}
	}
}
