/*
 * Shows a contest between two countries. OnShowArgs takes the Contest from its arguments and,
 * inside a UI fade, requests the country scores and the world cup at the same time. It fills the
 * flags, cost, score list, progress markers and labels from those replies. A coroutine started on
 * enable refreshes the countdown every 0.2 seconds, and once time runs out the play button hides
 * and G_Race shows a closed message instead of starting. G_Race chains a money check, taking the
 * contest and playing it, each step running from the previous step's callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;



using Vellatix.Gui;

using UnityEngine;


namespace Vellatix.TrialXtreme.Gui
{
    public class UIContestCountryVsCountry : MonoBehaviour
    {
        [SerializeField]
        UIContestCountryVsCountryScoreItem _contestScoreViewSource;
        [SerializeField]
        UITexture _leftFlag;
        [SerializeField]
        UITexture _RightFlag;
        [SerializeField]
        UIList _scoresList;
        [SerializeField]
        UILabel _raceCost;
        [SerializeField]
        GameObject _priceWidget;
        [SerializeField]
        UILabel _timeLeftLabel;

        [SerializeField] 
        GameObject _progressLeft;

        [SerializeField] 
        GameObject _progressRight;

        [SerializeField]
        UILabel _leftScoreWinning;
        [SerializeField]
        UILabel _leftScoreLosing;
        [SerializeField]
        UILabel _rightScoreWinning;
        [SerializeField]
        UILabel _rightScoreLosing;
        [SerializeField]
        GameObject _worldCupButton;
        [SerializeField]
        GameObject _playButton;
        [SerializeField]
        UIFrameInfo _worldCup;

        /// <summary>
        /// This is half the horizontal travel of the progress marker, so its local x ranges from
        /// -260 to 260.
        /// </summary>
        const float MaxShift = 260f;

        Contest _contest;
        WorldCup _cup;
        /// <summary>
        /// UpdateTimeLeftLabel keeps this in step with whether the contest still has time left.
        /// </summary>
        bool _canClick = true;

        void OnEnable()
        {
            // Each enable starts a new polling loop. The loop ends only when its coroutines are
            // stopped, for example when the game object is deactivated.
            StartCoroutine(UpdateSeconds());
        }

        private void OnShowArgs(Dictionary<string, object> args)
        {
            // The "contest" key must be present and hold a Contest. A missing key throws
            // KeyNotFoundException and a wrong type throws InvalidCastException.
            var contest = (Contest)args["contest"];
            // The price widget and cup button stay hidden until the replies decide whether they
            // should show.
            _priceWidget.SetActive(false);
            _worldCupButton.SetActive(false);
            _contest = contest;

            UI.instance.ExecuteInFade(() =>
                {
                    // This object is returned to ExecuteInFade. Its done flag turns true once both
                    // requests have answered, or at once if this component has been destroyed.
                    var result = new ServerResponse {done = false};

                    // Both lambdas capture these flags, so whichever reply arrives second sets
                    // done, in either order.
                    bool scoresGotten = false;
                    bool cupGotten = false;

                    GameServer.GetContestCourtriesScores(contest, (IEnumerable<ContestScore> list, int firstTop, int secondTop) => 
                    {
                            // The check is true once this component has been destroyed, so the
                            // destroyed widgets are never touched.
                            if (!this)
                            {
                                result.done = true;
                                return;
                            }
                            
                            var scores = list.ToList();
                            
                            _leftFlag.SetTexture(CountryDetection.instance.LoadFlag(contest.countries[0]));
                            _RightFlag.SetTexture(CountryDetection.instance.LoadFlag(contest.countries[1]));

                            _raceCost.text = StringUtils.FormatPrice(contest.bet);
                            if (contest.bet > 0)
                            {
                                _priceWidget.SetActive(true);
                            }
                            _scoresList.UpdateList(scores);
                            
                            // Ties go to the left country: equal counts show the left marker.
                            _progressLeft.SetActive(firstTop >= secondTop);
                            _progressRight.SetActive(firstTop < secondTop);

                            // The x is reset to zero, keeping y and z, so the shift below does not
                            // build up over repeated shows.
                            _progressLeft.transform.localPosition = Vector3.Scale(new Vector3(0f, 1f, 1f), _progressLeft.transform.localPosition);
                            _progressRight.transform.localPosition = Vector3.Scale(new Vector3(0f, 1f, 1f), _progressRight.transform.localPosition);

                            if (firstTop + secondTop > 0)
                            {
                                // With firstTop 3 and secondTop 1, the shift is 260*(2*3/4-1) =
                                // 130. With firstTop 0 it is -260. The guard skips the shift when
                                // both are 0, which avoids dividing by zero and leaves the markers
                                // at x 0.
                                _progressLeft.transform.localPosition += Vector3.right * (MaxShift * (2f * firstTop / (firstTop + secondTop) - 1f));
                                _progressRight.transform.localPosition += Vector3.right * (MaxShift * (2f * firstTop / (firstTop + secondTop) - 1f));
                            }

                            // Both the winning and losing variants get the same text, so either
                            // one reads correctly when shown.
                            _leftScoreWinning.text = _leftScoreLosing.text = string.Format("{0} of top {1}", firstTop, contest.topScoresCount);
                            _rightScoreWinning.text = _rightScoreLosing.text = string.Format("{0} of top {1}", secondTop, contest.topScoresCount);
                            // This refreshes the countdown at once instead of waiting up to 0.2 s
                            // for the coroutine.
                            UpdateTimeLeftLabel();
                            UICurrentFrameLabel.changeTitle(contest.title);

                            scoresGotten = true;
                            result.done = scoresGotten && cupGotten;
                        });

                    GameServer.GetWorldCup((WorldCup cup) =>
                        {
                            if(!this)
                            {
                                result.done = true;
                                return;
                            }

                            _cup = cup;
                            // The cup button shows only when the cup's current contest, chosen
                            // from this single contest, is this contest.
                            _worldCupButton.SetActive(_cup.GetMyCurrentContest(new[] { contest }) == contest);

                            cupGotten = true;
                            result.done = scoresGotten && cupGotten;
                        });

                    return result;
                });
        }

        void G_Race()
        {
            // _canClick turns false once remainTime reaches zero.
            if(!_canClick)
            {
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("Contest_contestClosedMessage"), null);
                return;
            }
            // Each nested step runs only if the step before it calls back.
            UIHelper.instance.CheckMoney(_contest.bet, () =>
                {
                    UIHelper.instance.TakeContest(_contest, false, false, () =>
                        {
                            UIHelper.instance.PlayContest(_contest, false, null);
                        }); 
                });
            
        }

        IEnumerator UpdateSeconds()
        {
            while (true)
            {
                // UpdateTimeLeftLabel dereferences _contest, so polling waits until OnShowArgs has
                // set it.
                if (_contest != null)
                {
                   UpdateTimeLeftLabel();
                }
               
               yield return new WaitForSeconds(0.2f);
            }
        }

        void UpdateTimeLeftLabel()
        {
           // The remaining time is in milliseconds. When it reaches zero, entry closes and the
           // play button is hidden.
           if (_contest.remainTime > 0f)
           {
               _timeLeftLabel.text = StringUtils.MillisecondsToCountdown(_contest.remainTime);
               _canClick = true;
               _playButton.SetActive(true);
           }
           else
           {
               _timeLeftLabel.text = LanguageUtils.Localize("closed");
               // With _canClick false, G_Race shows the closed message instead of starting a race.
               _canClick = false;
               _playButton.SetActive(false);
           }
        }

        void G_ShowWorldCup()
        {
            _worldCup.Show();
        }
    }
}
