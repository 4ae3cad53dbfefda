/*
 * Builds the friend picker for starting a knockout. Friends come from the social layer and are
 * resolved through the game server, and each one becomes a cloned item in a paged grid. Loading
 * runs under either a ServerResponse handed in by the caller or one created here inside a fade.
 * That response's done flag is set once the grid is built or the component has been destroyed. The
 * page layout switches between 2x2 and 3x3 by friend count, and the empty-list buttons depend on
 * login state.
 */
using System.Collections.Generic;
using UnityEngine;
using Vellatix.Gui;
using Vellatix.Social;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIKnockoutOpponentSelect : MonoBehaviour
    {
        [SerializeField]
        private UIFrameInfo _knockoutCreator;
        [SerializeField]
        private UIPagedGrid _grid;
        [SerializeField]
        private UIKnockoutOpponentInfo _friendViewSource2x2;
        [SerializeField]
        private UIKnockoutOpponentInfo _friendViewSource3x3;
        /// <summary>
        /// Shared between the show handlers and the async callbacks in LoadScores and UpdateList,
        /// which set its done flag.
        /// </summary>
        private ServerResponse _serverResponse;


        #region Unity events
        /// <summary>
        /// The argument is cast, not type-checked; the caller passes the ServerResponse whose done
        /// flag ends its wait.
        /// </summary>
        private void OnShowArgs(object serverActionObject)
        {
            _serverResponse = serverActionObject as ServerResponse;
            LoadScores();
        }

        private void OnShow()
        {
            UI.instance.ExecuteInFade(() => 
            {
                _serverResponse = new ServerResponse() { done = false };
                LoadScores();
                return _serverResponse;
            });
        }

        #endregion

        private void LoadScores()
        {
            // Two chained async calls: the social friend list first, then the server lookup for
            // those friends; UpdateList runs only from the inner callback.
            SocialManager.GetFriends((friendList) =>
            {

                GameServer.GetFriends(friendList, (friends) =>
                {
                    // Unity's overloaded check is false once this component has been destroyed
                    // while the requests were pending; done is still set so the waiting response
                    // completes.
                    if (!this)
                    {
                        _serverResponse.done = true;
                        return; 
                    }
                    UpdateList(ClrUnityUtils.ToList(friends));
                });
            });
        }

        private void UpdateList(IEnumerable<LeaderboardItem> friends)
        {
            foreach (var item in _grid.GetComponentsInChildren<UIKnockoutOpponentInfo>())
            {
                // Removed immediately rather than at frame end, so the old items are no longer
                // children when the grid is repositioned.
                DestroyImmediate(item.gameObject);
            }
            
            #region Init grid params
            var source = _friendViewSource3x3;
            _grid.cellHeight = 160;
            _grid.cellWidth = 330;
            _grid.pageWidth = 3;
            _grid.pageHeight = 3;

            // Four or fewer friends fit one 2x2 page with larger 590 by 270 cells; five friends,
            // for example, keep the 3x3 layout with 330 by 160 cells.
            if (ClrUnityUtils.Count(friends) <= 4)
            {
                source = _friendViewSource2x2;
                _grid.cellHeight = 270;
                _grid.cellWidth = 590 ;
                _grid.pageWidth = 2;
                _grid.pageHeight = 2;
            }

            var group = _grid.GetComponent<UIChooseList>();
            var parent = _grid.transform;

            int i = 0;
            foreach (var friend in friends)
            {
                var item = ComponentUtils.Clone(source, parent);
                item.transform.localScale = Vector3.one;
                // Names run Score000, Score001 and so on, in list order.
                item.name = string.Format("Score{0:000}", i++);
                item.UpdateItem(friend, this);
                item.Init(group, friend);
            }

            _grid.Reposition();
            group.Init(_grid.arrangement, _grid.pageRealWidth, _grid.pageRealHeight);
            #endregion

            // Marked done only after the grid and choose list are initialised.
            _serverResponse.done = true;

            // The setting is written only in the tip's callback.
            if (!Registry.settings.GetBool("tutorial_knockokutsCreator_shown", false))
            {
                UI.instance.ShowTip("tutorialHintKnockoutsCreator", () => { Registry.settings.Set("tutorial_knockokutsCreator_shown", true); });
            }

            // With zero friends, login state decides between the connect button and the centered
            // add-friends call; with any friends, only the bottom add-friends call passes true.
            UIConnectToFbButton.Activate((ClrUnityUtils.Count(friends) <= 0 && !FacebookSocial.CheckLoggedIn()));
            UIAddFriends.Activate((ClrUnityUtils.Count(friends) <= 0 && FacebookSocial.CheckLoggedIn()), UIAnchor.Side.Center);
            UIAddFriends.Activate((ClrUnityUtils.Count(friends) > 0), UIAnchor.Side.Bottom);
        }

        /// <summary>
        /// Each item receives this through UpdateItem; opens the creator frame with the opponent as
        /// its argument.
        /// </summary>
        public void CreateKnockout(LeaderboardItem opponent)
        {
            _knockoutCreator.Show(opponent);
        }

        private void G_Random()
        {
            // Opens the creator with no opponent.
            UIHelper.instance.ShowKnockoutCreator(null);
        }

        private void G_FacebookConnect()
        {
            Debug.Log("G_FacebookConnect", this);
            UISocialShare.CheckFacebookLoginAndExecute(() =>
            {
                // Skips the reload if this component was destroyed during the login check.
                if(!this)
                    return;
                OnShow();
            }
            );
        }
    }
}
