/*
 * Renders one row of the knockout archive list: opponent avatar and flag, friend or revenge
 * markers, the fund and a win or lose badge. UpdateItem fills the row from a Knockout and keeps it
 * for the other two handlers. PlayKnockout uses it to open the details frame, and G_Revenge uses
 * it to start a revenge through UIHelper with an empty callback.
 */
using Vellatix.Gui;
using Vellatix.Social;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIKnockoutArchiveItem: UIChooseListItem
	{
        [SerializeField]
        UILabel _fund;
		[SerializeField]
		UILabel _ratingIncrement;
		[SerializeField]
		UILabel _positionIncrement;
		[SerializeField]
        UIFrameInfo _knockoutDetails;
		[SerializeField]
		GameObject _uWin;
		[SerializeField]
		GameObject _uLose;
        [SerializeField]
        UIPlayerAvatar _playerAvatar;
		[SerializeField]
        GameObject _friendIndicator;
		[SerializeField]
        GameObject _revengeIndicator;
        [SerializeField]
        GameObject _revengeButton;


		Knockout _knockout;
		
		public void UpdateItem(Knockout knockout)
		{
            // Both badges are hidden first and exactly one is shown below, depending on mine, so
            // refilling the row never leaves both visible.
            _uWin.SetActive(false);
            _uLose.SetActive(false);

            _knockout = knockout;

            _friendIndicator.SetActive(knockout.knockoutType == KnockoutType.Friend);
            _revengeIndicator.SetActive(knockout.knockoutType == KnockoutType.Revenge);
            // The revenge button needs both the knockout's canRevenge and
            // Config.abRevengeAvailable.
            _revengeButton.SetActive(knockout.canRevenge && Config.abRevengeAvailable);

            Texture2D opponentCountry = CountryDetection.instance.LoadFlag(_knockout.opponentCountry);
            _playerAvatar.Init(knockout.opponentName, opponentCountry, 0);
         
            // The avatar texture is applied asynchronously and skipped if the row was destroyed
            // before it arrived.
            SocialManager.GetAvatar(knockout.opponentIds, delegate(Texture2D texture)
            {
                if (!this)
                {
                    return;
                }
                _playerAvatar.UpdateAvatar(texture);
            });

            _fund.text = StringUtils.FormatPrice(_knockout.actualFund);
			if (!_knockout.mine) 
			{
                _uLose.SetActive(true);
			}
			else
			{
                _uWin.SetActive(true);
			}
		}

		protected void PlayKnockout()
		{
            _knockoutDetails.Show(_knockout);
		}

        public void G_Revenge()
        {
            UIHelper.RevengeKnockout(_knockout,delegate() { });
        }
	}
}
