using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	/// <summary>
	/// Row of the contests screen; a click opens the contest's scores.
	/// </summary>
	[UIListItemType(typeof(Contest))]
	public class UIContestItem : UIListItem
	{
		[SerializeField]
		private UILabel _title;
		[SerializeField]
		private UILabel _bet;
		[SerializeField]
		private UIFrameInfo _scores;

		private void UpdateItem()
		{
			var contest = (Contest)item;
			_title.text = contest.title;
			_bet.text = StringUtils.FormatPrice(contest.bet);
		}

		private void OnClick()
		{
			_scores.Show(item);
		}
	}
}
