/*
 * Shows the result of a leaderboard duel against a ghost. OnShow caches the ride, its data and the
 * ghost, plays the victory or defeat sound, blanks every label and indicator, and subscribes to
 * the LeaderboardRide result. When the result arrives, a coroutine fills in the opponent's time
 * and rank, then counts up the player's time, the difference to the best time and finally the
 * position change. The avatar widget gets the ghost opponent's name, flag and league, and later
 * its fetched picture; it is hidden when there is no ghost. Next and Back both go back on the
 * _Main scene.
 */
using System.Collections;
using Vellatix;
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UILeaderboardDuelFinish : MonoBehaviour
    {
        [SerializeField] AudioClip[] _goods;
        [SerializeField] AudioClip[] _bads;

        [SerializeField] UILabel _timeLabel;
        [SerializeField] UILabel _timeDiffLabel;

		[SerializeField] UIButton restart;
		[SerializeField] GameObject restartIcon;
		[SerializeField] GameObject restartCounterWidgets;
		[SerializeField] UILabel restartCounter;

        [SerializeField] UILabel _opponentTime;
        [SerializeField] UILabel _opponentPosition;

        [SerializeField] UIPlayerAvatar _playerAvatar;

        [SerializeField] UILabel _positionLabel;
        [SerializeField] GameObject _positionUp;
        [SerializeField] GameObject _positionDown;

        [SerializeField] GameObject _timeDiffPlus;
        [SerializeField] GameObject _timeDiffMinus;

        [SerializeField] UITweener _positionTweener;

        /// <summary>
        /// These three are cached in OnShow and read by the result coroutine, so OnShow must run
        /// before the result callback fires.
        /// </summary>
        Ride _ride;
        RideData _rideData;
        IGhost _ghost;

        public void OnShow()
        {
            EveryplayController.Stop();
            Time.timeScale = 1;
            _ride = Ride.instance;
            _rideData = _ride.GetData();
            _ghost = Ride.concreteRide.ghost;
            updateState();
            // Labels and arrows start blank so nothing shows until C_RidepositionReceived fills
            // them.
            _positionLabel.text = string.Empty;

            _timeLabel.text = string.Empty;
            _timeDiffLabel.text = string.Empty;
            _opponentTime.text = string.Empty;
            _opponentPosition.text = string.Empty;

            _positionUp.SetActive(false);
            _positionDown.SetActive(false);
            _timeDiffPlus.SetActive(false);
            _timeDiffMinus.SetActive(false);
            _positionTweener.enabled = false;

            var leaderboardRide = Ride.concreteRide as LeaderboardRide;
            if (leaderboardRide != null)
            {
                leaderboardRide.SubscribeResult(RidePositionReceived);
            }
            else
            {
                Debug.LogError("Error. No duel ride on UILeaderboardDuelFinish.");
            }

            if (_ghost != null)
            {
                var flag = CountryDetection.instance.LoadFlag(_ghost.country);
                _playerAvatar.Init(_rideData.opponentName, flag, leaderboardRide.ghost.league, null);
                SocialManager.GetAvatar(_rideData.opponentIds, (tex) =>
                {
                    // The avatar can arrive after this object is destroyed; Unity's == null check
                    // returns early then.
                    if (this == null) return;
                    _playerAvatar.UpdateAvatar(tex);
                });
            }
            else
            {
                _playerAvatar.gameObject.SetActive(false);
            }

            restart.gameObject.SetActive(false);

            UIHelper.CheckSuggestUnlockLevel((unlocked)=>
            {
            });
        }

        private void RidePositionReceived(RideResult rideResult)
        {
            if (this == null) return;
            UIHelper.instance.HandleRacesCount(null);
            StartCoroutine(C_RidepositionReceived(rideResult));
        }

        private IEnumerator C_RidepositionReceived(RideResult rideResult)
        {
            Debug.Log("Ride result received");

            if (_ghost != null)
            {
                _opponentTime.text = StringUtils.SecondsToRaceTimeString(_ghost.time);
                // Positions are zero-based, so 1 is added for display: an opponentPosition of 0
                // shows as #1.
                _opponentPosition.text = string.Format("#{0}", StringUtils.FormatPrice(rideResult.opponentPosition+1));
            }

            // Each animation is awaited with yield return StartCoroutine, so time, diff and
            // position appear one after another with 0.3 s pauses between them.
            yield return StartCoroutine(UIRideFinish.AnimateLabelValue(_timeLabel, StringUtils.SecondsToRaceTimeString, 0, _ride.distanceTime, 1, 0));
            yield return new WaitForSeconds(.3f);

            // Exactly one sign is active. Plus shows when the best time is lower than this run:
            // with best 41.2 s and run 42.0 s, plus shows and the diff counts from 0 to 0.8. A tie
            // or a faster run shows minus.
            _timeDiffPlus.SetActive(rideResult.bestTime < _ride.distanceTime);
            _timeDiffMinus.SetActive(!_timeDiffPlus.activeSelf);

            yield return StartCoroutine(UIRideFinish.AnimateLabelValue(_timeDiffLabel, StringUtils.SecondsToRaceDiffString, 0, _ride.distanceTime-rideResult.bestTime, 1, 0));
            yield return new WaitForSeconds(.3f);

            // A negative positionOld means there is no earlier position, so no arrow shows and the
            // new rank is printed directly. Otherwise a lower index is an improvement: old 9, new
            // 4 shows the up arrow and animates #10 to #5. Equal indices show neither arrow.
            if (rideResult.positionOld >= 0)
            {
                _positionUp.SetActive(rideResult.position < rideResult.positionOld);
                _positionDown.SetActive(rideResult.position > rideResult.positionOld);
            }

            if(rideResult.positionOld >= 0)
            {
                _positionTweener.enabled = true;
                yield return StartCoroutine(UIRideFinish.AnimateLabelValue(_positionLabel, "#{0:N0}", rideResult.positionOld + 1, rideResult.position + 1, 1, 0));
            }
            else
            {
                _positionLabel.text = string.Format("#{0:N0}", rideResult.position + 1);
            }
        }

        private void updateState()
        {
            // Only Victory and Defeat play a sound; any other state logs an error and stays
            // silent.
            var state = _ride.state;
            if (state == Ride.State.Victory)
            {
                Sfx.PlayClipAtPoint(_goods, Camera.main.transform.position);
            }
            else if (state == Ride.State.Defeat)
            {
                Sfx.PlayClipAtPoint(_bads, Camera.main.transform.position);
            }
            else
            {
                Debug.LogError("No victory state in duel...");
            }
        }

		public void Restart()
		{
			UIHelper.instance.RestartLevel();
		}

		public void PressNext()
        {
            UI.instance.currentFrame.BackOnScene("_Main");
        }

        public void PressBack()
        {
            UI.instance.currentFrame.BackOnScene("_Main");
        }
    }
}
