/*
 * One level tile in the levels chooser. UpdateItem reads the tile's item as a LevelInfo and stores
 * it with its index and the owning UILevels. It sets the completed, open or locked look, the lock
 * reason, the skip buttons, the number and the stars, and it must run before UpdateLevelFriends,
 * which reads the stored level. Select hands the level to UIHelper. Skipping a locked level goes
 * through an ad or a coin purchase, and each success redraws the whole list through
 * UILevels.UpdateLevels.
 */
using System;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UILevelInfo : UIChooseListItem
    {
        private const string tutorialKey = "hintKeyLevels";
        /// <summary>
        /// Persisted in the settings registry with a default of true; the setter saves PlayerPrefs
        /// at once so a cleared flag is written straight away.
        /// </summary>
        private static bool _showTutorial
        {
            get { return Registry.settings.GetBool(tutorialKey, true); }
            set
            {
                Registry.settings.Set(tutorialKey, value);
                PlayerPrefs.Save();
            }
        }

        [SerializeField] private GameObject _locked;
        [SerializeField] private GameObject _unlocked;
        [SerializeField] private GameObject _completed;
        /// <summary>
        /// Needs one entry per non-null task in the level's stars.
        /// </summary>
        [SerializeField] private GameObject[] _stars;
        [SerializeField] private UILabel _number;
        [SerializeField] private List<GameObject> _friends;
        [SerializeField] private List<GameObject> _noFriends;

        /// <summary>
        /// _friendsFrame and _friendsTex need at least three entries, since avatar slots 0 to 2 are
        /// indexed directly.
        /// </summary>
        [SerializeField] private UISprite[] _friendsFrame;
        [SerializeField] private UITexture[] _friendsTex;
        [SerializeField] private List<GameObject> _duelIndication;
        [SerializeField] private List<UILabel> _friendsLeadersTitles;
        [SerializeField] private Animation _isFirstIndication;
        [SerializeField] private GameObject _packageNotBought;
        [SerializeField] private GameObject _prevLevelNotPass;
        [SerializeField] private GameObject _allDone;
        [SerializeField] private List<UISprite> _stylePointSprites;
        [SerializeField] private GameObject _lockedText;
        [SerializeField] private GameObject _unlockButton;
        [SerializeField] private GameObject _unlockForCoinsButton;
        [SerializeField] private Asset _contextNotificationUnlockLevel;
        private UILevels _levelsUi;
        public bool isFirst { get; set; }
        
        private int _index;
        private LevelInfo _level;

        public int index
        {
            get { return _index; }
        }

        public void UpdateLevelFriends(ScoresLiteCollection coll)
        {
            var l = (LevelInfo) item;
            int n = 0;
            var scores = coll.GetScores(l);
            // A list holding only the player's own score counts as no friends.
            if (scores.Count() == 1 && scores.First().profileId == GameServer.profileId)
            {
                scores = new List<ScoreLite>();
            }
            foreach (var score in scores)
            {
                // Copies n so each avatar callback fills the slot it was started for, not the
                // value n holds when the texture arrives.
                var i = n;
                Vellatix.Social.SocialManager.GetAvatar(score.ids,
                    tex =>
                    {
                        // The avatar can arrive after the tile is destroyed; Unity's bool check
                        // stops the update then.
                        if (!this)
                        {
                            return;
                        }
                        _friendsTex[i].SetTexture(tex);
                        _friendsFrame[i].gameObject.SetActive(true);
                        _friendsTex[i].gameObject.SetActive(true);
                    });
                n++;
                if (n == 3)
                {
                    break;
                }
            }
            // Hides the unused slots: with two scores, slots 0 and 1 wait for their avatars and
            // slot 2 is hidden.
            for (int n1 = n; n1 < 3; n1++)
            {
                _friendsFrame[n1].gameObject.SetActive(false);
                _friendsTex[n1].gameObject.SetActive(false);
            }
            // The friends list shows when any score was found, and the leaders titles show only
            // when the level can be played.
            HandleFriends(n > 0,_level.playState == LevelPlayState.CanPlay);
        }

        private void HandleFriends(bool showList, bool showHeader)
        {
            _friends.ForEach(friend => friend.SetActive(showList));
            _noFriends.ForEach(notFriend => notFriend.SetActive(!showList));
            _friendsLeadersTitles.ForEach(friendsLeadersTitle => friendsLeadersTitle.gameObject.SetActive(showHeader));
        }
    
        public void UpdateItem(int index, UILevels levelsUi)
        {
            // Starts with friends hidden and duel marks off; UpdateLevelFriends can show them
            // later.
            HandleFriends(false, false);
       
            _duelIndication.ForEach(duelIndication => duelIndication.SetActive(false));
            _index = index;
            _levelsUi = levelsUi;
            _level = (LevelInfo) item;
            _friendsLeadersTitles.ForEach(friendsLeadersTitle=> friendsLeadersTitle.gameObject.SetActive(_level.playState == LevelPlayState.CanPlay));
            _number.gameObject.SetActive(true);
            // Completed takes precedence over CanPlay, and any other state falls to the locked
            // look.
            if (_level.isCompleted)
            {
                _completed.SetActive(true);
                _unlocked.SetActive(false);
                _locked.SetActive(false);
            }
            else if (_level.playState == LevelPlayState.CanPlay)
            {
                _completed.SetActive(false);
                _unlocked.SetActive(true);
                _locked.SetActive(false);
            }
            else
            {
                _completed.SetActive(false);
                _unlocked.SetActive(false);
                _locked.SetActive(true);
                // Optional objects are checked before use; both unlock buttons start hidden, and
                // only the PrevNotBeaten case can show one.
                if (_lockedText)
                {
                    _lockedText.SetActive(true);   
                }
                if (_unlockButton != null)
                {
                    _unlockButton.SetActive(false);   
                }

                if (_unlockForCoinsButton != null)
                {
                    _unlockForCoinsButton.SetActive(false);
                }

                if (_level.playState == LevelPlayState.ConditionNotAchieved)
                {
                    _prevLevelNotPass.SetActive(true);
                    _packageNotBought.SetActive(false);
                }
                else if (_level.playState == LevelPlayState.PrevNotBeaten)
                {
                    _prevLevelNotPass.SetActive(true);
                    _packageNotBought.SetActive(false);

                    // A skip is offered only when the level's package is unlocked and the previous
                    // level exists and can be played.
                    bool showSkipButton = _level.package.isUnlocked &&
                                          _level.prevLevel != null &&
                                          _level.prevLevel.playState == LevelPlayState.CanPlay &&
                                          _level.playState == LevelPlayState.PrevNotBeaten;
                    if (_unlockButton != null)
                    {
                        // Config.enableUnlockLevelForAds picks which of the two skip buttons
                        // shows, so at most one is visible.
                        _unlockButton.SetActive(showSkipButton && Config.enableUnlockLevelForAds);   
                    }

                    if (_unlockForCoinsButton != null)
                    {
                        _unlockForCoinsButton.SetActive(showSkipButton && !Config.enableUnlockLevelForAds);
                    }
                }
                else
                {
                    // Any other lock state is shown as the package not being bought.
                    _prevLevelNotPass.SetActive(false);
                    _packageNotBought.SetActive(true);
                }
                // Locked tiles hide the number, though its text is still set below.
                _number.gameObject.SetActive(false);
            }
            // The number is shown one-based, so index 0 displays as 1.
            _number.text = (index + 1).ToString();
            foreach (var star in _stars)
            {
                star.SetActive(false);
            }

            int cnt = 0;
            // cnt advances only for non-null tasks: with tasks [done, null, open], star slot 0
            // shows, the null task takes no slot, and slot 1 stays hidden for the open task.
            foreach (Task task in _level.stars)
            {
                if (task)
                {
                    _stars[cnt++].SetActive(task.isCompleted);
                }
            }
   
            if (isFirst)
            {
                _isFirstIndication.Play();
            }
        }

        public override void Select()
        {
            // Selecting any level clears the levels hint flag for good.
            _showTutorial = false;
            UIHelper.instance.SelectLevel(_level);
        }

        public void G_Skip()
        {
            // The callback's flag picks the path: true unlocks for coins and false goes to the ad.
            UI.instance.ShowCustomNotification((forCoins) =>
                    {
                        if (forCoins)
                        {
                            UnlockForCoins();
                        }
                        else
                        {
                            SkipForAds();
                        }
                       
                    }, _contextNotificationUnlockLevel, false, _level.unlockPrice);
        }

        private void SkipForAds()
        {
            AnalyticsHelper.instance.UIClick("SkipLevelForAds");
            AdsHelper.DisableShowOnPauseTemporarily();
            UI.instance.ExecuteInFade(() =>
            {
                // done is set on both outcomes: after the server grants the reward, or at once
                // when the video fails.
                var task = new ServerResponse() {done = false};
                VideoAdsController.ShowSkipLevelVideo(() =>
                {
                    GameServer.GetUnlimitedRewardForVideoAd(done =>
                    {
                        // The reward call is given the level name; on its answer the watch time is
                        // recorded and the list is redrawn through UpdateLevels.
                        Config.lastTimeAdsWatched = DateTime.Now;
                        _levelsUi.UpdateLevels();
                        task.done = true;
                    }, _level.name);

                }, () =>
                {
                    task.done = true;
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("adsFailed"), null);
       
                });
                return task;
            });
        }

        public void G_SkipForCoins()
        {
            // Only a yes answer unlocks; a no leaves the level locked and does nothing else.
            UI.instance.AskUnifiedQuestion(
                LanguageUtils.Localize("UnlockLevel_body", _level.unlockPrice),
                (forCoins) =>
                {
                    if (forCoins)
                    {
                        UnlockForCoins();
                    }
                }, false);

        }

        private void UnlockForCoins()
        {
            AnalyticsHelper.instance.UIClick("SkipLevelForCoins");
            // CheckMoney gets the price and three callbacks; only the first one runs the unlock,
            // and the other two do nothing.
            UIHelper.instance.CheckMoney(_level.unlockPrice, () =>
                                           {
                                               UI.instance.ExecuteInFade(() =>
                                               {
                                                   var task = new ServerResponse() {done = false};
                                                   GameServer.LevelUnlock(_level, false, () =>
                                                   {
                                                       AnalyticsHelper.instance.CurrencyFlowSink(_level.unlockPrice, "UnlockLevel", _level.name);
                                                       // After the server confirms, the spend is logged,
                                                       // this level becomes the selected ride level and the
                                                       // list is refreshed before done is set.
                                                       Ride.selectedLevel = _level;
                                                       _levelsUi.UpdateLevels();
                                                       task.done = true;
                                                   });
                                                   return task;
                                               });
                                           }, () => { }, () => { });
        }
    }
}
