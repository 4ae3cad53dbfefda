/*
 * Shows a world cup bracket. Enabling fetches the cup from the server inside a UI fade. InitUI
 * then rebuilds the country views for the 16, 8, 4 and 2 rows and the winner flag, and starts the
 * countdown. It also checks whether the player has a current contest, which shows or hides the
 * show-contest button. Server callbacks check !this so replies that arrive after the component is
 * destroyed do nothing. Bracket taps call ShowContest(stage, contest), which maps the pair to a
 * contest id and opens the scores frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIWorldCup : MonoBehaviour
    {
        [SerializeField]
        private UIWorldCupCountry _countryView = null;
        [SerializeField]
        private List<Transform> _top16Transforms = null;
        [SerializeField]
        private List<Transform> _top8Transforms = null;
        [SerializeField]
        private List<Transform> _top4Transforms = null;
        [SerializeField]
        private List<Transform> _top2Transforms = null;
        [SerializeField]
        private GameObject _winnerGameObject = null;
        [SerializeField]
        private UITexture _winnerFlag = null;
        [SerializeField]
        private GameObject _finishedGameObject = null;
        [SerializeField]
        private GameObject _timeLeftGameObject = null;
        [SerializeField]
        private UILabel _timeLeftValueLabel = null;
        [SerializeField]
        private GameObject _showContest = null;
        [SerializeField]
        private UIFrameInfo _countryVsCountryScoresFrame = null;
        [SerializeField]
        private UILabel _timeLeftLabel = null;

        /// <summary>
        /// Last cup received from the server; null until the first reply, and read by the timer and
        /// the contest lookups.
        /// </summary>
        private WorldCup _cup;

        /// <summary>
        /// The player's current contest in this cup, or null, which keeps the show-contest button
        /// hidden.
        /// </summary>
        private Contest _myContest;

        private void OnEnable()
        {
            UpdateCup();
        }

        public void UpdateCup()
        {
            UI.instance.ExecuteInFade(() =>
            {
                // Returned at once and marked done only after the cup has arrived and the UI is
                // built.
                var result = new ServerResponse { done = false };

                GameServer.GetWorldCup((cup) =>
                {
                    // Unity's overloaded equality makes !this true once the component is
                    // destroyed.
                    if (!this)
                    {
                        return;
                    }

                    _cup = cup;
                    InitUI();

                    result.done = true;
                });

                return result;
            });
        }

        private void InitUI()
        {
            // Guards a destroyed component or a cup that has not loaded yet.
            if (!this || _cup == null)
            {
                return;
            }

            // Stops any earlier timer so repeated refreshes never run two countdowns writing the
            // same labels.
            StopAllCoroutines();
            StartCoroutine(UpdateTimer());
            _showContest.SetActive(false);
            UICurrentFrameLabel.changeTitle(_cup.title);
            // Removes views cloned by a previous build, including inactive ones, before new clones
            // are made.
            foreach (var view in GetComponentsInChildren<UIWorldCupCountry>(true))
            {
                Destroy(view.gameObject);
            }

            int i = 0;
            // The top-16 row is built only when the cup lists at least 16 countries; otherwise
            // that row gets no views.
            if (_cup.countries16.Count >= 16)
            {
                foreach (var top16Transform in _top16Transforms)
                {
                    UpdateCoutntryView(top16Transform, i++, _cup.countries16, 16);

                }
            }

            // The top-8 row is filled from countries8, but it is built only when countries16 has
            // at least eight entries.
            if (_cup.countries16.Count >= 8) {
                i = 0;
                foreach (var top8Transform in _top8Transforms) {
                    UpdateCoutntryView(top8Transform, i++, _cup.countries8, 8);

                }
            }

            // The top-4 and top-2 rows are always built; slots without a country become blank
            // views.
            i = 0;
            foreach (var top4Transform in _top4Transforms)
            {
                UpdateCoutntryView(top4Transform, i++, _cup.countries4, 4);

            }

            i = 0;
            foreach (var top2Transform in _top2Transforms)
            {
                UpdateCoutntryView(top2Transform, i++, _cup.countries2, 2);

            }

            if (!string.IsNullOrEmpty(_cup.winner))
            {
                _winnerGameObject.SetActive(true);
                // If no flag loads, the error is logged and the winner object stays active without
                // a new texture.
                var flagTexture = CountryDetection.instance.LoadFlag(_cup.winner);
                if (flagTexture)
                {
                    _winnerFlag.SetTexture(flagTexture);
                }
                else
                {
                    Debug.LogError("Flag not found for: " + _cup.winner);
                }
            }
            else
            {
                _winnerGameObject.SetActive(false);
            }

            // Fetched asynchronously; the button appears only if GetMyCurrentContest finds the
            // player's contest among the results.
            GameServer.GetContests((IEnumerable<Contest> contests) =>
            {
                if (!this || _cup == null || contests == null)
                {
                    return;
                }

                _myContest = _cup.GetMyCurrentContest(contests);
                _showContest.SetActive(_myContest != null);
            });
        }

        /// <summary>
        /// Clones the template under viewPoint and calls ResetPRS on it. Slots in the first half of
        /// the row get true. For example, with transformsCount 4, slots 0 and 1 pass true. With a
        /// three-entry list, slot 3 becomes InitBlank(false).
        /// </summary>
        private void UpdateCoutntryView(Transform viewPoint, int i, IList<string> countrues, int transformsCount)
        {
            var view = _countryView.Clone(viewPoint);
            view.transform.ResetPRS();
            if (i >= countrues.Count)
            {
                view.InitBlank(i < transformsCount / 2);
                return;
            }
            var country = countrues[i];

            view.Init(country, i < transformsCount / 2);
        }

        /// <summary>
        /// The countdown has two phases and refreshes every 0.1 s. First it shows the time until
        /// the round ends, from remainTime. Then, if no finals id exists yet, it shows the time
        /// until the next round, from timeToNextRound. Both phases stop early if a winner is set.
        /// </summary>
        private IEnumerator UpdateTimer()
        {
            _timeLeftGameObject.SetActive(true);
            _finishedGameObject.SetActive(false);
            while (_cup != null && string.IsNullOrEmpty(_cup.winner) && _cup.remainTime > 0f)
            {
                _timeLeftLabel.text = LanguageUtils.Localize("worldCup_roundEndsIn");
                _timeLeftValueLabel.text = StringUtils.MillisecondsToCountdown(_cup.remainTime);
                yield return new WaitForSeconds(0.1f);
            }

            while (_cup != null && string.IsNullOrEmpty(_cup.winner) && _cup.timeToNextRound > 0f && string.IsNullOrEmpty(_cup.finals))
            {
                _timeLeftLabel.text = LanguageUtils.Localize("worldCup_nextRoundIn");
                _timeLeftValueLabel.text = StringUtils.MillisecondsToCountdown(_cup.timeToNextRound);
                yield return new WaitForSeconds(0.1f);
            }

            // After both phases the timer is hidden, and the finished object is shown only if a
            // winner exists. The show-contest button is hidden even if GetContests had turned it
            // on.
            _timeLeftGameObject.SetActive(false);
            _finishedGameObject.SetActive(_cup != null && !string.IsNullOrEmpty(_cup.winner));
            _showContest.SetActive(false);
        }

        private void PressBack()
        {
            UI.instance.Back();
        }

        private void G_ShowContest()
        {
            var showInfo = new Dictionary<string, object>();
            // The scores frame receives the cup title and contest under the keys "title" and
            // "contest".
            showInfo["title"] = _cup.title;
            showInfo["contest"] = _myContest;
            _countryVsCountryScoresFrame.Show(showInfo);
        }

        /// <summary>
        /// Does nothing when the stage and slot have no contest id yet.
        /// </summary>
        public void ShowContest(int stage, int contest)
        {
            Debug.Log(GetContestId(stage, contest));
            if (!string.IsNullOrEmpty(GetContestId(stage, contest)))
            {
                GameServer.GetContestById(GetContestId(stage, contest), (c) =>
                {
                    // Read-only unless the fetched contest has the same id as the player's current
                    // contest; it is also read-only when the player has none.
                    c.isReadonly = _myContest == null || _myContest.id != c.id;
                    var showInfo = new Dictionary<string, object>();
                    showInfo["title"] = _cup.title;
                    showInfo["contest"] = c;
                    _countryVsCountryScoresFrame.Show(showInfo);
                });
            }
        }

        /// <summary>
        /// Stage 0 maps to contests8 (needs 8 ids), 1 to contests4 (needs 4), 2 to contests2 (needs
        /// 2) and 3 to finals; any other stage gives null. Example: stage 1, contest 2 returns
        /// contests4[2] once four ids exist, or null with only three. _cup must already be loaded,
        /// and contestNum must be within the list.
        /// </summary>
        private string GetContestId(int stageNum, int contestNum)
        {
            if (stageNum == 3)
            {
                if (string.IsNullOrEmpty(_cup.finals))
                {
                    return null;
                }

                return _cup.finals;
            }
            else if (stageNum == 2)
            {
                if (_cup.contests2 == null || _cup.contests2.Count < 2)
                {
                    return null;
                }

                return _cup.contests2[contestNum];
            }
            else if (stageNum == 1)
            {
                if (_cup.contests4 == null || _cup.contests4.Count < 4)
                {
                    return null;
                }

                return _cup.contests4[contestNum];
            }
            else if (stageNum == 0)
            {
                if (_cup.contests8 == null || _cup.contests8.Count < 8)
                {
                    return null;
                }

                return _cup.contests8[contestNum];
            }

            return null;
        }
    }
}
