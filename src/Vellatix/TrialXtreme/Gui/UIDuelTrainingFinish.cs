/*
 * Runs the results screen for a duel training ride. OnShow caches the ride, its data and its
 * ghost, hides every button and outcome label, and sets the header text and colour from the
 * outcome. It then subscribes to the DuelTrainingRide result, fills the opponent avatar, and calls
 * updateState last to reveal the controls for victory or defeat and play the matching sound. When
 * the result arrives, only the races count is updated, and no times or money are animated. G_Skip
 * asks for a reward for the current level through a rewarded video.
 */
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIDuelTrainingFinish : MonoBehaviour
    {
        [SerializeField] private AudioClip[] _goods;
        [SerializeField] private AudioClip[] _bads;
        [SerializeField] private UIButton _restartButton;
        [SerializeField] private UIButton _nextButton;
        [SerializeField] private UILabel _wonLabel;
        [SerializeField] private UILabel _lostLabel;
        [SerializeField] private UILabel _resultHeader;
        [SerializeField] private UIPlayerAvatar _playerAvatar;
        [SerializeField] private GameObject _skipButton;

        private Ride _ride;
        private RideData _rideData;
        private IGhost _ghost;

        public void OnShow()
        {
            EveryplayController.Stop();
            // Restores normal game speed when the finish screen opens.
            Time.timeScale = 1;

            _ride = Ride.instance;
            _rideData = _ride.GetData();
            _ghost = Ride.concreteRide.ghost;

            // Everything starts hidden so that updateState, which runs last, only has to switch on
            // the controls for the outcome.
            _skipButton.SetActive(false);
            _restartButton.gameObject.SetActive(false);
            _nextButton.gameObject.SetActive(false);
            _wonLabel.gameObject.SetActive(false);
            _lostLabel.gameObject.SetActive(false);

            _resultHeader.text = _ride.state == Ride.State.Victory
                ? LanguageUtils.Localize("DuelFinish_won")
                : LanguageUtils.Localize("DuelFinish_lost");
            // Green on victory, red for any other state, including the unexpected ones that
            // updateState logs as errors.
            _resultHeader.color = _ride.state == Ride.State.Victory ? Color.green : Color.red;

            // The training screen needs DuelTrainingRide; with any other ride type the avatar
            // initialisation below is skipped.
            var duelTrainingRide = Ride.concreteRide as DuelTrainingRide;

            if (duelTrainingRide != null)
            {
                duelTrainingRide.SubscribeResult(RidePositionReceived);
            }
            else
            {
                Debug.LogError("Error. No DuelTrainingRide on UIDuelTrainingFinish.");
            }

            var flag = CountryDetection.instance.LoadFlag(_ghost.country);
            if (duelTrainingRide != null)
            {
                _playerAvatar.Init(_rideData.opponentName, flag,duelTrainingRide.ghost.league,null);
            }
  
            Vellatix.Social.SocialManager.GetAvatar(_rideData.opponentIds, delegate(Texture2D tex)
            {
                // Unity's destroyed-object test keeps a late avatar download from touching a
                // destroyed screen.
                if (!this)
                {
                    return;
                }

                _playerAvatar.UpdateAvatar(tex);
            });

            // Has to follow the resets above, which would otherwise hide the controls it turns on.
            updateState();
        }

        /// <summary>
        /// Result callback from DuelTrainingRide: after the destroyed-object guard it only updates
        /// the races count.
        /// </summary>
        private void RidePositionReceived(RideResult rideResult)
        {
            if (!this)
            {
                return;
            }

            UIHelper.instance.HandleRacesCount(null);
        }

        private void updateState()
        {
            switch (_ride.state)
            {
                case Ride.State.Victory:
                    Sfx.PlayClipAtPoint(_goods, Camera.main.transform.position);
                    // Victory offers Next and the won label; defeat offers Restart instead.
                    _nextButton.gameObject.SetActive(true);
                    _wonLabel.gameObject.SetActive(true);
                    break;
                case Ride.State.Defeat:
                    Sfx.PlayClipAtPoint(_bads, Camera.main.transform.position);
                    _restartButton.gameObject.SetActive(true);
                    // The lost label appears only when the selected level requires completing the
                    // training.
                    _lostLabel.gameObject.SetActive(Ride.selectedLevel.needCompleteTraining);
                    // No next-level test here: skip depends only on the fail-streak check for this
                    // level and on a skip video being available.
                    _skipButton.SetActive(Config.GetLevelFailsStreak(_ride.level.name) && VideoAdsController.IsSkipLevelAvailable);
                    break;
                default:
                    Debug.LogError("No victory state in duel...");
                    break;
            }
        }

        public void Restart()
        {
            UIHelper.instance.RestartLevel();
        }

        public void PressNext()
        {
            UIHelper.instance.GoThroughLevels();
        }

        public void PressBack()
        {
            UI.instance.currentFrame.BackOnScene("_Main");
        }

        /// <summary>
        /// Claims the video reward for the current level's name and, when the server grants it,
        /// moves on with PressNext.
        /// </summary>
        private void G_Skip()
        {
            AdsHelper.DisableShowOnPauseTemporarily();

            Vellatix.Gui.UI.instance.ExecuteInFade(() =>
            {
                var response = new ServerResponse {done = false};

                VideoAdsController.ShowSkipLevelVideo(() =>
                {
                    GameServer.GetUnlimitedRewardForVideoAd(done =>
                    {
                        // The fade is released when the server answers, and play moves on only
                        // when it grants the reward.
                        response.done = true;
                        if (done)
                        {
                            PressNext();
                        }
                    }, _ride.level.name);
                }, () =>
                {
                    response.done = true;
                    Vellatix.Gui.UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("adsFailed"));
                });

                return response;
            });
        }
    }
}
