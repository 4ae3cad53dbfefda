/*
 * Fills one contest score row with the place counted from 1 (a stored 0 shows 1), the player name,
 * the formatted time and the country flag, then sets the avatar once SocialManager delivers it.
 */
using UnityEngine;
using Vellatix.Gui;
using Vellatix.Social;

namespace Vellatix.TrialXtreme.Gui
{
	[UIListItemType(typeof(ContestScore))]
	public class UIContestScoreItem : UIListItem
	{
		[SerializeField]
		private UILabel _place;

		[SerializeField]
		private UILabel _userName;

		[SerializeField]
		private UILabel _time;

		[SerializeField]
		private UITexture _avatar;

		[SerializeField]
		private UITexture _flag;

		void UpdateItem()
		{
			var score = (ContestScore)item;
			_place.text = (score.place + 1).ToString();
			_userName.text = score.playerName;
			_time.text = StringUtils.SecondsToString(score.time);
			UIUtils.SetTexture(_flag, CountryDetection.instance.LoadFlag(score.country));
			SocialManager.GetAvatar(score.playerIds, tex =>
			{
				// The row may be destroyed before the avatar arrives.
				if (this)
				{
					UIUtils.SetTexture(_avatar, tex);
				}
			});
		}
	}
}
