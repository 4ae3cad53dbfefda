using Vellatix;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    /// <summary>
    /// Contest finish screen (missing from the sources; written for this project): the ride's
    /// time, then the place and prize that the contest report returns.
    /// </summary>
    public class UIContestFinish : MonoBehaviour
    {
        [SerializeField] UILabel _timeLabel;
        [SerializeField] UILabel _placeLabel;
        [SerializeField] UILabel _prizeLabel;

        public void OnShow()
        {
            EveryplayController.Stop();
            Time.timeScale = 1;
            _timeLabel.text = StringUtils.SecondsToString(Ride.instance.distanceTime);
            _placeLabel.text = string.Empty;
            _prizeLabel.text = string.Empty;
            (Ride.concreteRide as TournamentRide).SubscribeResult(ResultReceived);
        }

        private void ResultReceived(int position, int prize, int prizeFame, float bestTime)
        {
            // The report can arrive after this screen is gone.
            if (!this) return;
            _placeLabel.text = (position + 1).ToString();
            _prizeLabel.text = StringUtils.FormatPrice(prize);
        }

        public void PressNext()
        {
            UIHelper.instance.ExitToContests();
        }
    }
}
