/*
 * Fills the contest leaderboard screen: the top entry, the next four entries, the following five,
 * the player's own result, the entry price and a live time-left countdown. OnShowArgs hides the
 * price and shadow widgets, then, inside a UI fade, asks GameServer for the scores and fills
 * everything from the callback. UpdateSeconds refreshes the countdown, which also sets the
 * _canClick flag that G_Race checks. G_WatchTopShadow plays a video ad, then loads and shows the
 * top entry's ride from the _allScores list filled by OnShowArgs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vellatix.Gui;
using Vellatix.Social;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIContestScores : MonoBehaviour
    {
        [SerializeField]
        UIContestScoreItem _contestScoreViewSource;
        [SerializeField]
        UILabel _firstPrize;
        [SerializeField]
        UILabel _firstPrizeFame;
        [SerializeField]
        UILabel _firstTime;
        [SerializeField]
        UIPlayerAvatar _firstPlaceAvatar;
        [SerializeField]
        UITexture _firstGlag;
        [SerializeField]
        UIList _topScoresList;
        [SerializeField]
        UILabel _topPrize;
        [SerializeField]
        UILabel _topPrizeFame;
        [SerializeField]
        UIList _botScoresList;
        [SerializeField]
        UILabel _botPrize;
        [SerializeField]
        UILabel _botPrizeFame;
        [SerializeField]
        UILabel _myPrize;
        [SerializeField]
        UILabel _myPrizeFame;
        [SerializeField]
        UILabel _myPlace;
        [SerializeField]
        UILabel _myTime;
        [SerializeField]
        UILabel _raceCost;
        [SerializeField]
        GameObject _priceWidget;
        [SerializeField]
        UILabel _timeLeftLabel;
        [SerializeField]
        GameObject _coinsPrice;
        [SerializeField]
        GameObject _adsPrice;
        [SerializeField]
        Asset _contextNotificationConfirmViewRide;
        [SerializeField]
        GameObject _watchTopShadowButton;
        [SerializeField]
        GameObject _discount;


        Contest _contest;
        List<ContestScore> _allScores;
        ContestScore _myScore;
        /// <summary>
        /// Starts true and is changed only by UpdateTimeLeftLabel, so G_Race works until a
        /// countdown refresh finds remainTime at zero or below.
        /// </summary>
        private bool _canClick = true;


        void OnEnable()
        {
            // Unity stops coroutines when the object is disabled, so the countdown loop is started
            // again on every enable and runs until the next disable.
            StartCoroutine(UpdateSeconds());
        }

        void OnShowArgs(Contest contest)
        {
            _priceWidget.SetActive(false);
            _coinsPrice.SetActive(false);
            _adsPrice.SetActive(false);
            _watchTopShadowButton.SetActive(false);

            _contest = contest;
            // The delegate returns the response at once; the score callback sets response.done
            // later on both of its paths, including when the screen was destroyed first.
            UI.instance.ExecuteInFade(delegate
            {
                var response = new ServerResponse { done = false };
                GameServer.GetContestScores(
                    contest,
                    list =>
                    {
                        // Unity's overloaded bool is false for a destroyed component, so a reply
                        // that arrives after the screen is gone only completes the response and
                        // touches no widgets.
                        if (!this)
                        {
                            response.done = true;
                            return;
                        }

                        _allScores = list.ToList();
                        // Entry 0 fills the winner block with prize, fame award, time and avatar.
                        // With an empty list, only the flag texture is hidden.
                        if (_allScores.Count >= 1)
                        {
                            _firstPrize.text = StringUtils.FormatPrice(_allScores[0].award);
                            _firstPrizeFame.text = StringUtils.FormatPrice(_allScores[0].awardFame);
                            _firstTime.text = StringUtils.SecondsToString(_allScores[0].time);

                            Debug.Log("allScores[0].playerIds = " + string.Concat(_allScores[0].playerIds));

                            Texture2D countryTexture = CountryDetection.instance.LoadFlag(_allScores[0].country);
                            _firstPlaceAvatar.Init(_allScores[0].playerName, countryTexture, _allScores[0].league, _allScores[0].profileId);
                            // The avatar texture arrives asynchronously and is applied only if
                            // this component still exists.
                            SocialManager.GetAvatar(_allScores[0].playerIds, delegate(Texture2D texture)
                            {
                                if (!this)
                                {
                                    return;
                                }
                                _firstPlaceAvatar.UpdateAvatar(texture);
                            });
                        }
                        else
                        {
                            _firstGlag.gameObject.SetActive(false);
                        }

                        if (_allScores.Count > 1)
                        {
                            _topPrize.text = StringUtils.FormatPrice(_allScores[1].award);
                            _topPrizeFame.text = StringUtils.FormatPrice(_allScores[1].awardFame);
                            // Entries 1 to 4 go to the top list. With 3 scores, Mathf.Min(4, 2)
                            // takes 2 items: entries 1 and 2.
                            _topScoresList.UpdateList(_allScores.GetRange(1, Mathf.Min(4, _allScores.Count - 1)));
                        }

                        if (_allScores.Count > 5)
                        {
                            _botPrize.text = StringUtils.FormatPrice(_allScores[5].award);
                            _botPrizeFame.text = StringUtils.FormatPrice(_allScores[5].awardFame);
                            // Entries 5 to 9 go to the bottom list, and its prize labels show
                            // entry 5's award. With 7 scores, Mathf.Min(5, 2) takes entries 5 and
                            // 6.
                            _botScoresList.UpdateList(_allScores.GetRange(5, Mathf.Min(5, _allScores.Count - 5)));
                        }

                        // These defaults remain when the player has no entry in the list.
                        _myPrize.text = "-";
                        _myPlace.text = "-";
                        _myTime.text = string.Empty;
                        _myScore = _allScores.Find(score => score.profileId == GameServer.profileId);
                        if (_myScore != null)
                        {
                            string txt1 = StringUtils.FormatPrice(_myScore.award);
                            string txt2 = StringUtils.FormatPrice(_myScore.awardFame);
                            // An empty formatted award is shown as 0.
                            _myPrize.text = string.IsNullOrEmpty(txt1) ? "0" : txt1;
                            _myPrizeFame.text = string.IsNullOrEmpty(txt2) ? "0" : txt2;
                            // One is added before display, so a place of 0 is shown as 1.
                            _myPlace.text = (_myScore.place + 1).ToString();
                            _myTime.text = StringUtils.SecondsToString(_myScore.time);

                            // For a player who already has an entry, a positive secondBet replaces
                            // bet on the shared Contest object. The cost label, the discount check
                            // and the money check in G_Race then all use the new value.
                            if(_contest.secondBet > 0)
                            _contest.bet = _contest.secondBet;
                        }

                        _raceCost.text = StringUtils.FormatPrice(contest.bet);
                        if (contest.bet > 0)
                        {
                            _priceWidget.SetActive(true);
                            _coinsPrice.SetActive(contest.bet > 0);
                        }

                        // The discount badge shows whenever bet equals secondBet and is above 1,
                        // for example bet 50 after secondBet 50 replaced it above.
                        _discount.SetActive(_contest.bet == _contest.secondBet && _contest.bet > 1);

                        UpdateTimeLeftLabel();
                        // The shadow button needs at least one entry because G_WatchTopShadow
                        // reads _allScores[0].
                        _watchTopShadowButton.SetActive(_allScores.Count > 0);

                        UICurrentFrameLabel.changeTitle(contest.title);

                        response.done = true;
                    });
                return response;
            });
        }



        void G_Race()
        {
            // A closed contest shows a message instead of starting; the check uses the flag from
            // the latest countdown refresh.
            if (!_canClick)
            {
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("Contest_contestClosedMessage"));
                return;
            }
            // The steps run in order, each inside the previous callback: a money check for the
            // current bet, then TakeContest with whether the player already has a score, then
            // PlayContest.
            UIHelper.instance.CheckMoney(_contest.bet, delegate
            {
                UIHelper.instance.TakeContest(_contest, false, _myScore != null, delegate
                {
                    UIHelper.instance.PlayContest(_contest, false, null);
                });
            });
        }

        IEnumerator UpdateSeconds()
        {
            while (true)
            {
                // Nothing is refreshed until OnShowArgs has set _contest, because
                // UpdateTimeLeftLabel reads it.
                if (_contest != null)
                {
                    UpdateTimeLeftLabel();
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// Requires _contest to be set. _canClick is true while remainTime is above zero and false
        /// once it reaches zero.
        /// </summary>
        void UpdateTimeLeftLabel()
        {
            if (_contest.remainTime > 0)
            {
                _timeLeftLabel.text = StringUtils.MillisecondsToCountdown(_contest.remainTime);
                _canClick = true;
            }
            else
            {
                _timeLeftLabel.text = LanguageUtils.Localize("closed");
                _canClick = false;
            }
        }

        public void G_WatchTopShadow()
        {
            AdsHelper.DisableShowOnPauseTemporarily();
            UI.instance.ExecuteInFade(delegate
            {
                var response = new ServerResponse { done = false };
                VideoAdsController.ShowWatchRideVideo(() =>
                {
                    // Runs only after the ad succeeded. It fetches the full score of entry 0, sets
                    // done, then opens that ride.
                    GameServer.GetContestScore(_contest, _allScores[0],
                        score =>
                        {
                            response.done = true;
                            UIHelper.instance.ViewContestShadow(_contest, score);
                        });
                },
                () =>
                {
                    // If the ad fails, the response is completed and an error message is shown.
                    response.done = true;
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("adsFailed"));
                });
                return response;
            });
        }
    }
}
