/*
 * Lists the player's unfinished knockouts in a paged grid and routes the create, archive and back
 * actions to other frames. Lists are fetched from the game server inside a fade, with a
 * ServerResponse whose done flag is set when the grid is filled or the component is gone. The
 * unfinished count from the last fetch caps new knockouts at MaxKnockouts. A static refresh action
 * lets other code, and resuming the app, re-check the server. Each enabled instance then reloads
 * its list, or opens opponent selection when the server reports no knockouts.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    using System;
    using System.Collections.Generic;
    using Vellatix.Gui;
    using Vellatix.Social;

    public class UIKnockouts : MonoBehaviour
    {
        /// <summary>
        /// Upper bound on unfinished knockouts; with 99 already open, CreateKnockout shows the
        /// limit message instead.
        /// </summary>
        public const int MaxKnockouts = 99;

        /// <summary>
        /// Starts as an empty delegate, so invoking it never hits null even with no instance
        /// enabled.
        /// </summary>
        public static Action refresh = () => { };

        [SerializeField]
        private UIPagedGrid _knockoutGrid;
        [SerializeField]
        private UIFrameInfo _opponentSelect;
        [SerializeField]
        private UIFrameInfo _knockoutCreator;
        [SerializeField]
        private UIFrameInfo _knockoutsArchive;
        [SerializeField]
        private UIFrameInfo _mainMenu;
        [SerializeField]
        private UIKnockoutItem _knockoutViewSource;

        [SerializeField]
        private GameObject _twoButtons;
        [SerializeField]
        private GameObject _oneArchiveButton;
        [SerializeField]
        private GameObject _bigCreateButton;

        private ServerResponse _serverAction;
        /// <summary>
        /// Set by RefreshList from the filtered list; stays zero until the first fetch finishes.
        /// </summary>
        private int _currentKnockoutCount;

        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps only enabled instances
            // attached to the static action.
            refresh += OnRefresh;
        }

        private void OnDisable()
        {
            refresh -= OnRefresh;
        }

        private void OnShowArgs(object serverActionObject)
        {
            _serverAction = serverActionObject as ServerResponse;
            RefreshList();
        }

        private void OnShow()
        {
            Vellatix.Gui.UI.instance.ExecuteInFade(() =>
            {
                _serverAction = new ServerResponse() { done = false };
                RefreshList();
                return _serverAction;
            });
        }

        private void CheckTutorial()
        {
            // Shows only when the about-hint has not been seen and a knockout race has been
            // completed; the shown flag is written when the message closes, and the results tip
            // follows.
            if (!Registry.settings.GetBool("tutorial_knockokuts_shown", false) && Registry.settings.GetBool("tutorial_oneKnockoutRaceDone", false))
            {
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("tutorialHintKnockoutsAbout"),
                    () =>
                    {
                        Registry.settings.Set("tutorial_knockokuts_shown", true);
                        UI.instance.ShowTip("tutorialHintKnockoutsResults", () => { });
                    });
            }
        }

        protected void CreateKnockout()
        {
            // Compared against the count from the last fetch, not a fresh server count.
            if (_currentKnockoutCount < MaxKnockouts)
            {
                Vellatix.Gui.UI.instance.ExecuteInFade(() =>
                {
                    ServerResponse serverResponse = new ServerResponse() { done = false };
                    SocialManager.GetFriends((friendList) =>
                    {
                        GameServer.GetFriends(friendList, (friends) =>
                        {
                            if (!this)
                            {
                                serverResponse.done = true;
                                return;
                            }
                            
                            // Tests the social friend list, not the server-resolved result; with
                            // no friends the response is completed here and the creator opens with
                            // no opponent.
                            if (friendList.Length > 0)
                            {
                                // The pending response is passed on to the opponent select frame
                                // instead of being marked done here.
                                _opponentSelect.Show(serverResponse);
                            }
                            else
                            {
                                serverResponse.done = true;
                                _knockoutCreator.Show(null);
                            }
                        });
                    });
                    return serverResponse;
                });
            }
            else
            {
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("Knockouts_TooMuchKnockoutsMessage", MaxKnockouts), null);
            }
        }

        protected void ShowArchive()
        {
            _knockoutsArchive.Show(null);
        }

        protected void RefreshList()
        {
            GameServer.FetchKnockouts((knockouts) =>
            {
                if (!this)
                {
                    _serverAction.done = true;
                    return;
                }

                // Finished knockouts are filtered out before counting and display; they appear in
                // the archive frame instead.
                knockouts = ClrUnityUtils.Where(knockouts, (knockout) => knockout.state != KnockoutState.Finished);

                _currentKnockoutCount = ClrUnityUtils.Count(knockouts);

                FillGrid(knockouts);
                // Completed after the grid is filled; the tutorial check follows.
                _serverAction.done = true;

                CheckTutorial();
            }, true);
        }

        private void FillGrid(IEnumerable<Knockout> knockouts)
        {
            // DestroyImmediate removes the old items from the hierarchy before Reposition runs.
            foreach (var item in _knockoutGrid.GetComponentsInChildren<UIKnockoutItem>())
            {
                DestroyImmediate(item.gameObject);
            }

            var group = _knockoutGrid.GetComponent<UIChooseList>();
            var parent = _knockoutGrid.transform;

            int i = 0;
            foreach (var knockout in knockouts)
            {
                var item = ComponentUtils.Clone(_knockoutViewSource, parent);
                item.transform.localScale = Vector3.one;
                // Names run Knkockuot000, Knkockuot001 and so on.
                item.name = string.Format("Knkockuot{0:000}", i++);
                item.Init(group, knockout);
                item.UpdateItem(knockout);
            }

            _knockoutGrid.Reposition();
            group.Init(_knockoutGrid.arrangement, _knockoutGrid.pageRealWidth, _knockoutGrid.pageRealHeight);

            // Any knockout shows the two-button bar; an empty list shows the big create button and
            // the archive button instead.
            _twoButtons.SetActive(ClrUnityUtils.Count(knockouts) > 0);
            _bigCreateButton.SetActive(ClrUnityUtils.Count(knockouts) <= 0);
            _oneArchiveButton.SetActive(ClrUnityUtils.Count(knockouts) <= 0);
        }

        private void PressBack()
        {
            UI.instance.Show(_mainMenu);
        }

        private void OnRefresh()
        {
            Vellatix.Gui.UI.instance.ExecuteInFade(() =>
            {
                ServerResponse serverResponse = new ServerResponse() { done = false };
                GameServer.CountKnockout((knockoutsCount) =>
                {
                    if(!this)
                    {
                        serverResponse.done = true;
                        return;
                    }
                    // A positive count reloads this list under the same response; zero opens
                    // opponent selection with it.
                    if(knockoutsCount > 0)
                    {
                        OnShowArgs(serverResponse);
                    }
                    else
                    {
                        _opponentSelect.Show(serverResponse);
                    }
                }, false);
                return serverResponse;
            });
        }

        private void OnApplicationPause(bool pause)
        {
            // On resume, with pause false, every enabled instance refreshes through the static
            // action.
            if(!pause)
            {
                refresh();
            }
        }
    }
}
