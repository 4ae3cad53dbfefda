/*
 * Drives the results screen shown after a duel ride. OnShow caches the current Ride, its data and
 * its ghost, then plays the win or loss sound through updateState, clears the labels and
 * subscribes RidePositionReceived to the DuelRide result. When that result arrives, a coroutine
 * reveals the prize money, task progress, a possible cup notification, the player's time, the best
 * time and the opponent's time, one after another. The opponent avatar is set up first with name,
 * flag and league, and gets its texture later from an asynchronous fetch. Restart, PressNext and
 * PressBack hand navigation to UIHelper or the current frame, and G_Skip offers a rewarded video
 * to move past a failed level.
 */
using System.Collections;
using System.Linq;
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIDuelFinish : MonoBehaviour
    {
        /// <summary>
        /// Sound sets passed to Sfx.PlayClipAtPoint by updateState: _goods on victory, _bads on
        /// defeat.
        /// </summary>
        [SerializeField] private AudioClip[] _goods;
        [SerializeField] private AudioClip[] _bads;
        [SerializeField] private UILabel _timeLabel;
        [SerializeField] private UILabel _bestTimeLabel;
        [SerializeField] private UILabel _bestTimeHeader;
        [SerializeField] private UILabel _opponentTime;
        [SerializeField] private GameObject _prizeSection;
        [SerializeField] private UILabel _moneyLabel;
        [SerializeField] private UISocialShare _socialShare;
        [SerializeField] private UIButton _becomeFriends;
        [SerializeField] private UITexture _opponentAvatar;
        [SerializeField] private UILabel _moneyHeader;
        [SerializeField] private UIFrameInfo _bikeShop;
        [SerializeField] private UIFrameInfo _bikeChange;
        [SerializeField] private GameObject _timeUp;
        [SerializeField] private GameObject _timeDown;
        [SerializeField] private UIList _tasks;
        [SerializeField] private UIButton restart;
        [SerializeField] private GameObject restartIcon;
        [SerializeField] private GameObject restartCounterWidgets;
        [SerializeField] private UILabel restartCounter;
        [SerializeField] private UIPlayerAvatar _playerAvatar;
        [SerializeField] private GameObject _skipButton;

        /// <summary>
        /// Filled in OnShow and read later by the result coroutine and G_Skip, so OnShow has to run
        /// before a result or a skip press arrives.
        /// </summary>
        private Ride _ride;
        private RideData _rideData;
        private IGhost _ghost;

        public void OnShow()
        {
            EveryplayController.Stop();
            _skipButton.SetActive(false);
            // WaitForSeconds counts scaled time, so a time scale of zero would stall the result
            // coroutine's delays and a smaller one would stretch them.
            Time.timeScale = 1;

            _ride = Ride.instance;
            _rideData = _ride.GetData();
            _ghost = Ride.concreteRide.ghost;

            updateState();

            // These labels are emptied here and written only by the result coroutine, so nothing
            // from an earlier ride shows while the result is pending.
            _bestTimeLabel.text = string.Empty;
            _moneyLabel.text = string.Empty;

            // The prize section shows only for a positive bet, and the coroutine uses the same
            // test before it animates the money.
            _prizeSection.SetActive(_ghost.bet > 0);
            _moneyHeader.text = _ride.state == Ride.State.Victory
                ? LanguageUtils.Localize("DuelFinish_won:")
                : LanguageUtils.Localize("DuelFinish_lost:");

            _timeLabel.text = string.Empty;
            _opponentTime.text = string.Empty;
            _timeUp.SetActive(false);
            _timeDown.SetActive(false);

            // Results reach this screen only when the ride is a DuelRide; with any other ride
            // nothing subscribes and the labels stay empty.
            var duelTrainingRide = Ride.concreteRide as DuelRide;

            if (duelTrainingRide != null)
            {
                duelTrainingRide.SubscribeResult(RidePositionReceived);
            }
            else
            {
                Debug.LogError("Error. No duel ride on UIDuelFinish.");
            }

            var flag = CountryDetection.instance.LoadFlag(_ghost.country);
            _playerAvatar.Init(_rideData.opponentName, flag,duelTrainingRide.ghost.league,null);
  
            Vellatix.Social.SocialManager.GetAvatar(_rideData.opponentIds, delegate(Texture2D tex)
            {
                // Unity's destroyed-object test: if the screen was destroyed before the avatar
                // download finished, the callback leaves the widget alone.
                if (!this)
                {
                    return;
                }

                _playerAvatar.UpdateAvatar(tex);
            });

            restart.gameObject.SetActive(false);

            UIHelper.CheckSuggestUnlockLevel(unlocked =>
            {
            });

            InitStars();
        }

        /// <summary>
        /// Result callback from DuelRide, where gotCup decides whether the cup notification
        /// appears. It uses the same destroyed-object guard, updates the races count and then
        /// starts the reveal coroutine.
        /// </summary>
        private void RidePositionReceived(RideResult rideResult, bool gotCup)
        {
            if (!this)
            {
                return;
            }

            UIHelper.instance.HandleRacesCount(null);
            StartCoroutine(C_RidepositionReceived(rideResult, gotCup));
        }

        /// <summary>
        /// Each step waits for the previous animation or delay, so the order is fixed: money,
        /// tasks, cup, own time, up or down arrow, best time, opponent time.
        /// </summary>
        private IEnumerator C_RidepositionReceived(RideResult rideResult, bool gotCup)
        {
            Debug.Log("Ride result received");

            if (_ghost.bet > 0)
            {
                // Counts from 0 to the coins won on victory, or to the bet lost otherwise, over
                // 0.3 s with digit grouping; for example 12500 shows as "12,500" under an English
                // culture.
                yield return StartCoroutine(UIRideFinish.AnimateLabelValue(
                    _moneyLabel,
                    "{0:#,##0}",
                    0,
                    _ride.state == Ride.State.Victory ? rideResult.coinsForDuel : _ghost.bet,
                    0.3f)
                );

                yield return new WaitForSeconds(0.2f);
            }

            yield return StartCoroutine(UIRideFinish.C_UpdateTasks(_tasks));

            if (gotCup)
            {
                yield return new WaitForSeconds(0.5f);
                UI.instance.ShowLevelCupsNotification(null, false);
            }

            yield return StartCoroutine(UIRideFinish.AnimateLabelValue(
                _timeLabel,
                StringUtils.SecondsToString,
                0,
                _ride.distanceTime,
                0.5f)
            );

            // _timeUp shows only when the ride is more than 0.01 s slower than the best time: with
            // a best of 41.20 and a ride of 41.25 the difference is -0.05, below -0.01. A faster
            // ride, or one within 0.01 s of the best, shows _timeDown.
            _timeUp.SetActive(rideResult.bestTime - _ride.distanceTime < -0.01f);
            _timeDown.SetActive(!_timeUp.activeSelf);

            yield return new WaitForSeconds(0.3f);

            yield return StartCoroutine(UIRideFinish.AnimateLabelValue(
                _bestTimeLabel,
                StringUtils.SecondsToString,
                0,
                rideResult.bestTime,
                0.5f)
            );

            yield return new WaitForSeconds(0.3f);

            yield return StartCoroutine(UIRideFinish.AnimateLabelValue(
                _opponentTime,
                StringUtils.SecondsToString,
                0,
                _ghost.time,
                0.5f)
            );
        }

        private void updateState()
        {
            // Unity null test: the friends button may be unassigned, so it is hidden only when
            // present.
            if (_becomeFriends)
            {
                _becomeFriends.gameObject.SetActive(false);
            }

            switch (_ride.state)
            {
                case Ride.State.Victory:
                    Sfx.PlayClipAtPoint(_goods, Camera.main.transform.position);
                    break;
                case Ride.State.Defeat:
                    Sfx.PlayClipAtPoint(_bads, Camera.main.transform.position);
                    // Skip is offered only after a defeat, and only when a next level exists in
                    // the PrevNotBeaten state, the fail-streak check for this level passes and a
                    // skip video is available.
                    _skipButton.SetActive(_ride.level.nextLevel != null && _ride.level.nextLevel.playState == LevelPlayState.PrevNotBeaten && Config.GetLevelFailsStreak(_ride.level.name) && VideoAdsController.IsSkipLevelAvailable);
                    break;
                default:
                    Debug.LogError("No victory state in duel...");
                    break;
            }
        }

        /// <summary>
        /// Shows _becomeFriends only when Facebook is logged in, the ghost's ids yield a Facebook
        /// id, and that id is missing from the fetched friend list. Otherwise it returns and leaves
        /// the button as updateState set it.
        /// </summary>
        private void enableFriendButton()
        {
            string opponentFbId;

            if (FacebookSocial.CheckLoggedIn() && SocialManager.CheckFacebookId(_ghost.playerIds, out opponentFbId))
            {
            }
            else
            {
                return;
            }

            SocialManager.GetFriends(friends =>
            {
                foreach (var friend in friends)
                {
                    print(friend);
                }

                // The log prints the wrapped form of the id, while the Contains test uses the id
                // exactly as CheckFacebookId returned it.
                print("opponent = " + FacebookSocial.PureIdToWrapped(opponentFbId));
                _becomeFriends.gameObject.SetActive(!friends.Contains(opponentFbId));
            });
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
        /// Pairs UITask children with the selected level's starsAndStyle by position: the i-th
        /// child in hierarchy order gets the i-th task and is initialised with it.
        /// </summary>
        private void InitStars()
        {
            var i = 0;

            foreach (var uiTask in _tasks.GetComponentsInChildren<UITask>())
            {
                Task task = Ride.selectedLevel.starsAndStyle[i++];
                uiTask.item = task;
                uiTask.Init();
            }
        }

        private void G_Skip()
        {
            // The reward request below names the next level, so there is nothing to claim when
            // none exists.
            if (_ride.level.nextLevel == null)
            {
                return;
            }

            AdsHelper.DisableShowOnPauseTemporarily();

            Vellatix.Gui.UI.instance.ExecuteInFade(() =>
            {
                // The fade lambda returns this object at once, and either callback sets done
                // later, on the server's answer or when the video fails.
                var response = new ServerResponse {done = false};

                VideoAdsController.ShowSkipLevelVideo(() =>
                {
                    // The reward is claimed for the next level; navigation happens only when the
                    // server grants it.
                    GameServer.GetUnlimitedRewardForVideoAd(done =>
                    {
                        response.done = true;
                        if (done)
                        {
                            PressNext();
                        }
                    }, _ride.level.nextLevel.name);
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
