/*
 * Knockouts leaderboard screen: it shows the player's league and the next one, fills a list with
 * leaderboard items fetched from the game server inside a fade, and shows a one-time help tip.
 * OpenLeaderboard fetches first and passes the items to the frame's Show, and OnShowArgs expects
 * that argument to be the item sequence, while OnShow fetches after the screen appears. Next opens
 * knockouts only after three races.
 */
using System;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIKnockoutsLeaderboard : MonoBehaviour
    {
        [SerializeField] private UIList _uiList;
        [SerializeField] private UILeagueIcon _myLeagueIcon;
        [SerializeField] private UILeagueIcon _nextLeagueIcon;
        [SerializeField] private UILabel _nextLeagueRatingLabel;
        [SerializeField] private UILabel _levelCups;
        [SerializeField] private UILabel _nextLeagueName;
        [SerializeField] private string _friendsArg;
        [SerializeField] private GameObject _leaderboardListGameObject;
        [SerializeField] private UIFrameInfo _knockouts;
        [SerializeField] private UIFrameInfo _knockoutOpponentSelect;
        [SerializeField] private UIFrameInfo _knockoutCreator;
            
        /// <summary>
        /// Static so the scores can be loaded before any instance exists; the frame is shown only
        /// after the server answers.
        /// </summary>
        public static void OpenLeaderboard(UIFrameInfo knockoutsLeaderboard)
        {
            loadScores(knockoutsLeaderboard.Show);
        }

        private void OnShowArgs(object items)
        {
            Init();
            InitLeaderboard((IEnumerable<LeaderboardKnockoutsItem>) items);
        }

        private void OnShow()
        {
            Init();
            loadScores(items =>
            {
                // The answer can arrive after this component is destroyed; Unity's bool check
                // skips the update then.
                if (!this)
                {
                    return;
                }

                InitLeaderboard(items);
            });
        }

        private void Init()
        {
            UpdateLeagueGui(Config.league);
            UIAddFriends.Activate(false, UIAnchor.Side.Bottom);
        }

        private void InitLeaderboard(IEnumerable<LeaderboardKnockoutsItem> items)
        {
            _uiList.UpdateList(items);
            // The tip shows on every fill until the callback given to ShowTip stores the flag.
            if (!Registry.settings.GetBool("tutorial_LeaderboardKnockoutsLocal",false))
            {
                 UI.instance.ShowTip("LeaderboardKnockouts_help", ()=>
                 {
                     Registry.settings.Set("tutorial_LeaderboardKnockoutsLocal", true);
                 }); 
            }
        }
        
        private static void loadScores(System.Action<IEnumerable<LeaderboardKnockoutsItem>> complete)
        {
            Vellatix.Gui.UI.instance.ExecuteInFade(() =>
            {
                // The response starts not done and is marked done in the server callback, just
                // before the items are passed on.
                ServerResponse task = new ServerResponse {done = false};
                GameServer.GetLeaderboardKnockouts(items =>
                {
                    task.done = true;
                    complete(items);
                });
                return task;
            });
        }
        
        private void UpdateLeagueGui(LeagueInfo league)
        {
            // Both icons are given the league's own rating and levelCups, the second for the
            // league that follows the current one.
            _myLeagueIcon.Init(league, 0, league.rating, league.levelCups);
            var newLeague = Assets.GetSingleton<Leagues>().NextLeague(league);
            _nextLeagueIcon.Init(newLeague, 0, newLeague.rating, newLeague.levelCups);
        }

        private void G_Next()
        {
            ShowKnockouts();
        }

        private void ShowKnockouts()
        {
            // Three races are required, and the message states how many remain: with 1 race done,
            // 2 remain and the plural key is used, while with 2 done the singular key is used.
            if (Config.racesCount < 3)
            {
                UI.instance.ShowUnifiedMessage(
                    LanguageUtils.Localize(
                        3 - Config.racesCount > 1
                            ? "tutorialCantPlayKnockout"
                            : "tutorialCantPlayKnockoutSingular",
                        3 - Config.racesCount), () => {});
            }
            else
            {
                _knockouts.Show();
            }
        }
        
        private void PressBack()
        {
            UIController.instance.ShowMainMenuLight();
        }
    }
}
