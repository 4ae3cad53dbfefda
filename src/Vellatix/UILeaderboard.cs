/*
 * Drives the leaderboard screen: filter tabs pick a board, the server returns rows and a reset
 * time, and the list, tab highlight, friend prompts and countdown are refreshed under a screen
 * fade. OnShow clears every tab highlight, waits for the friend list before loading the tab chosen
 * by Config.leaderboardToShow, runs the one-time help tips and sets the service leaderboard
 * buttons. loadScores stores its tab in _curretTab so a Facebook login can reload it, and each
 * load scrolls the list toward the local player. On resume the countdown stops, OnShow runs again
 * and the platform leaderboard can reopen when showServiceLeaderboard is set.
 */
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        namespace Gui
        {
            public class UILeaderboard : MonoBehaviour
            {
                [SerializeField]
                UIList _uiList;
                [SerializeField]
                UITab[] _filters;
                [SerializeField]
                UILabel _timeLeftLabel;
                [SerializeField]
                UILabel _timeLeftTitleLabel;
                [SerializeField]
                GameObject _timeLeftObject;

                /// <summary>
                /// Milliseconds until the board resets; set by each load and lowered by one second
                /// per countdown tick, never below zero.
                /// </summary>
                long _timeLeftMS = 0;
                UITab _curretTab;
                
                [SerializeField]
                string _friendsArg;

                [SerializeField]
                GameObject _usersGameObject;

                [SerializeField]
                GameObject _gpgsLeaderboardButton;
                [SerializeField]
                GameObject _gameCenterLeaderboardButton;

                /// <summary>
                /// Static, so every instance shares it; it is checked when the app resumes.
                /// </summary>
                static public bool showServiceLeaderboard = false;

                void OnShow()
                {
                    Analytics.AnalyticsHelper.instance.UIClick("Leaderboard");

                    ClrUnityUtils.ForEach(_filters, b => b.tabActive = false);

                    // Scores load only inside the friends callback, so the friend list is fetched
                    // before any board request.
                    Social.SocialManager.GetFriends(
                        friends => // loading data
                        {
                            loadScores(_filters[Config.leaderboardToShow]);
                        });

                    // The tips chain: the decrease tip is offered only from the first tip's
                    // callback, and each flag is stored only when its own callback runs, so a tip
                    // whose callback never ran is offered again on the next OnShow.
                    if (!Registry.settings.GetBool("tutorial_Leaderboard", false))
                    {
                        TipController.CleanupTips(GetComponent<UIFrame>().info, 10);
                        UI.instance.ShowTip("leaderboard_help", 
                            () =>
                            {
                                Registry.settings.Set("tutorial_Leaderboard", true);
                                
                                if (!Registry.settings.GetBool("tutorial_LeaderboardDecrease", false))
                                {
                                    UI.instance.ShowTip("leaderboard_decrease", 
                                        () =>
                                        {
                                            Registry.settings.Set("tutorial_LeaderboardDecrease", true);
                                        });
                                }
                            });
                    }
                    
                    UIAddFriends.Activate(false, UIAnchor.Side.Bottom);
                    // Both service buttons start hidden; only the Google one is shown again here,
                    // and only for a logged-in user.
                    _gpgsLeaderboardButton.SetActive(false);
                    _gameCenterLeaderboardButton.SetActive(false);
					if (GoogleSocial.CheckLoggedIn())
                    {
						_gpgsLeaderboardButton.SetActive(true);
                    }
                }
                
                void loadScores(UITab active)
                {
                    _curretTab = active;
                    UI.instance.ExecuteInFade(
                        () => // fade callback
                        {
                            // This object goes back to the fade at once and is set to done later
                            // from the server callback, on both the normal path and the destroyed
                            // path.
                            ServerResponse response = new ServerResponse {done = false};

                            GameServer.GetLeaderboard(
                                active.arg,
                                (items, resetTime) =>
                                {

                                    if (!this)
                                    {
                                        // to break loop in fade
                                        response.done = true;
                                        return;
                                    }

                                    // A list copy of the rows lets the scroll targets be picked by
                                    // index and counted.
                                    var ordered = new System.Collections.Generic.List<LeaderboardItem>(items);
                                    
                                    UIAddFriends.Activate(active.arg == _friendsArg, UIAnchor.Side.Bottom);
                                    // An empty friends board hides the rows and offers the
                                    // Facebook connect button if the user is not logged in; any
                                    // other result shows the rows and hides that button.
                                    if (active.arg == _friendsArg && ClrUnityUtils.Count(items) == 0)
                                    {
                                        _usersGameObject.SetActive(false);
                                        UIConnectToFbButton.Activate(!FacebookSocial.CheckLoggedIn());
                                    }
                                    else
                                    {
                                        _usersGameObject.SetActive(true);
                                        UIConnectToFbButton.Activate(false);
                                    }

                                    _timeLeftMS = resetTime;
                                    _uiList.UpdateList(items);
                                    _uiList.ResetPosition();
                                    ClrUnityUtils.ForEach(_filters, b => b.tabActive = b == active);
                                    // Stopping by name first leaves a single countdown running
                                    // after a reload; the string form matches the string-started
                                    // coroutine.
                                    StopCoroutine("updateSeconds");
                                    StartCoroutine("updateSeconds");
                                    
                                    // Scroll targets are the local player's row, the third row and
                                    // the third row from the end, e.g. indices 2 and 7 of ten
                                    // rows; with two rows or fewer the bounds are null and no
                                    // scroll happens.
                                    ScrollToScore(ClrUnityUtils.FirstOrDefault(ClrUnityUtils.Where(ordered, item => item.profileId == GameServer.profileId)),
                                        ordered.Count > 2 ? ordered[2] : null, ordered.Count > 2 ? ordered[ordered.Count-3] : null);

                                    response.done = true;
                                });

                            return response;
                        });
                }

                void ScrollToScore(LeaderboardItem selectedScore, LeaderboardItem topScore, LeaderboardItem bottomScore)
                {
                    // Returns when the player is not on the board or the board has fewer than
                    // three rows.
                    if (selectedScore == null || topScore == null || bottomScore == null)
                    {
                        return;
                    }

                    // scroll
                    SpringPanel spring = _uiList.GetComponent<SpringPanel>();
                    if (spring == null)
                    {
                        spring = _uiList.gameObject.AddComponent<SpringPanel>();
                    }

                    // Offsets come from negated row y positions; the player's offset is clamped
                    // between the third row plus 30 and the third-from-last row minus 30. Example:
                    // rows at y 0, -100 down to -900 give bounds 230 and 670, so index 0 scrolls
                    // to 230, index 5 to 500, index 9 to 670. When the bounds cross on a short
                    // list, Mathf.Max lets the lower bound win.
                    float selectedPos = -_uiList.GetListItem(selectedScore).transform.localPosition.y;
                    float topPos = -_uiList.GetListItem(bottomScore).transform.localPosition.y - 30;
                    float bottomPos = -_uiList.GetListItem(topScore).transform.localPosition.y + 30;
                    spring.target = new Vector3(_uiList.transform.localPosition.x, Mathf.Max(Mathf.Min(selectedPos, topPos), bottomPos), _uiList.transform.localPosition.z);

                    spring.enabled = true;
                }

                void TabClicked(UITab sender)
                {
                    loadScores(sender);
                    _uiList.GetParentComponent<UIScrollView>().Drag();
                }

                System.Collections.IEnumerator updateSeconds()
                {
                    while (true)
                    {
                        UpdateTimer();
                        yield return new WaitForSeconds(1f);
                    }
                }

                void UpdateTimer()
                {
                    // Each tick subtracts before formatting, so the first display already shows
                    // one second less than the server value; e.g. 2500 shows 1500, then 500, then
                    // 0, when the timer object hides.
                    _timeLeftMS -= 1000;
                    _timeLeftMS = _timeLeftMS > 0 ? _timeLeftMS : 0;
                    _timeLeftLabel.text = StringUtils.MillisecondsToLeaderboardCountdown(_timeLeftMS);

                    if (_timeLeftMS <= 0)
                    {
                    	_timeLeftObject.SetActive(false);
                    }
                    else
                    {
                    	_timeLeftObject.SetActive(true);
                    }
                }
                
                void G_Leaderboard()
                {
		            AdsHelper.DisableShowOnPauseTemporarily();

                    Leaderboard.OpenLeaderboard();
                }

                void G_ShowHint()
                {
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("leaderboard_help"), () => { });
                }

                void OnApplicationPause(bool pause)
                {
                    Debug.LogError("PAUSE: " + pause);
                    // Only resume is handled: all coroutines stop, the countdown included, and
                    // OnShow reloads the tab from the start.
                    if (!pause)
                    {
                        StopAllCoroutines();
                        OnShow();
                        if (showServiceLeaderboard)
                        {
                            G_Leaderboard();
                        }
                    }
                }

                void G_FacebookConnect()
                {
                    Debug.Log("G_FacebookConnect", this);
                    UISocialShare.CheckFacebookLoginAndExecute(() =>
                    {
                        if (!this)
                        {
                            return;
                        }

                        UIConnectToFbButton.Activate(false);
                        // Reloads whichever tab was loaded last.
                        loadScores(_curretTab);
                    });
                }
            }
        }
    }
}
