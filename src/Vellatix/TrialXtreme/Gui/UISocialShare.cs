/*
 * Shares a victory, tournament or duel reward, or profile statistics, to Facebook, Twitter or
 * Google, depending on a ShareType set in the inspector. A caller first uses the Init overload
 * that matches that type, then the button handlers dispatch on it. Each share runs behind a login
 * check that can sign in to the network and then to GameServer before continuing. Twitter and
 * Google failures ask the player whether to retry by calling the same share again. Reward items
 * are claimed after a successful Facebook share dialog or a successful tournament share on
 * Twitter.
 */
using System;
using Vellatix.Social;
using Prime31;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui {
    public class UISocialShare : MonoBehaviour {
        [SerializeField] private Animation _showShareButtonsAnimation;
        [SerializeField] private ShareType _shareType;
        [SerializeField] private GameObject _hideButton;

        /// <summary>
        /// Built only by the Init overload that takes a frame, and used by the statistics shares on
        /// all three networks.
        /// </summary>
        private string _shareMessage;
        /// <summary>
        /// Set by Init(IGhost) and read by the Victory shares. It must be set before a Victory
        /// share runs, because its fields are read without a null check.
        /// </summary>
        private IGhost _opponent;
        /// <summary>
        /// Set by Init(ServerEvent) and read by the VictoryTournament shares. The event type
        /// chooses between the tournament, duel and plain victory texts.
        /// </summary>
        private ServerEvent _serverEvent;

        private Vellatix.Gui.UIFrameInfo _currentFrame;

        public enum ShareType {
            Victory,
            Statistics,
            VictoryTournament
        }

        public void Init(Vellatix.Gui.UIFrameInfo currentFrame) {
            // Clearing the message first keeps a second call to this Init from adding the same
            // profile lines twice.
            _shareMessage = String.Empty;

            // Each call adds one line, and only for keys the profile holds, so a new profile can
            // leave the message empty.
            _shareMessage = AddProfileField(_shareMessage, "levelsReported", "Profile_levelsReported", "{0}");
            _shareMessage = AddProfileField(_shareMessage, "moneyEarned", "Profile_moneyEarned", "{0:#,##0}");
            _shareMessage = AddProfileField(_shareMessage, "duelsWin", "Profile_duelsWon", "{0:0}");
            _shareMessage = AddProfileField(_shareMessage, "knockoutsWon", "Profile_knockoutsWon", "{0:0}");
            _shareMessage = AddProfileField(_shareMessage, "contestWonCount", "Profile_prizesInContests", "{0:#,##0}");

            _currentFrame = currentFrame;
        }

        public void Init(IGhost opponent) {
            _opponent = opponent;
        }

        public void Init(ServerEvent serverEvent) {
            _serverEvent = serverEvent;
        }

        /// <summary>
        /// Appends string.Format("{0} {1}; \n") of the localized label and the value formatted with
        /// the given pattern. For a label L and a formatted value V, the line added is "L V; \n".
        /// If profileKey is missing, stats comes back unchanged.
        /// </summary>
        private string AddProfileField(string stats, string profileKey, string labelString, string format) {
            return stats + (Profile.Get().ContainsKey(profileKey)
                       ? string.Format("{0} {1}; \n", LanguageUtils.Localize(labelString),
                                       StringUtils.Fmt(format, Profile.GetObject(profileKey)))
                       : string.Empty);
        }
        
        /// <summary>
        /// Runs onLoggedIn right away when Facebook is already logged in. Otherwise it runs the
        /// login inside ExecuteInFade: on success it enables autologin, logs in to GameServer, and
        /// only then calls onLoggedIn. A failed Facebook login instead checks the internet
        /// connection.
        /// </summary>
        public static void CheckFacebookLoginAndExecute(Action onLoggedIn) {
            if( !FacebookSocial.CheckLoggedIn() ) {
                // The same response object is returned to ExecuteInFade. done is set on the
                // success path and on the failure path, after the connection check.
                ServerResponse response = new ServerResponse { done = false };
                Vellatix.Gui.UI.instance.ExecuteInFade(() => {
                    SocialManager.FacebookLogin(() => {
                        FacebookSocial.autologin = true;
                        GameServer.Login(() => {
                            response.done = true;
                            onLoggedIn();
                        });
                    },
                                                 () => {
                        Vellatix.Gui.UI.instance.StartCoroutine(GameServer.C_CheckInternetConnection(connected => {
                            response.done = true;
                            if( !connected ) {
                                // Only when the connection check fails is offline mode offered.
                                // Its callback starts the whole check again with the same
                                // onLoggedIn, so the player can retry as many times as they like.
                                UIHelper.instance.SuggestOfflineMode(() => {
                                    CheckFacebookLoginAndExecute(onLoggedIn);
                                });
                            }
                        }     ));
                    });

                    return response;
                });
            }
            else {
                onLoggedIn();
            }
        }

        private void Start() {
            if (_hideButton != null) {
                _hideButton.SetActive(false);
            }
        }

        /// <summary>
        /// The share-buttons panel starts hidden each time this component is enabled, so the first
        /// G_ShowSharingOptions call opens it.
        /// </summary>
        private void OnEnable() {
            if (_showShareButtonsAnimation) {
                _showShareButtonsAnimation.gameObject.SetActive(false);
            }

            // Subscribed on enable and removed on disable, so the handler is attached once while
            // enabled and detached when the screen is disabled.
            FacebookManager.shareDialogSucceededEvent += ShareDialogSucceeded;
        }

        private void OnDisable() {
            FacebookManager.shareDialogSucceededEvent -= ShareDialogSucceeded;
        }

        /// <summary>
        /// Toggles the share-buttons panel. The hide button follows the panel's new active state,
        /// and the animation plays on each toggle. Share handlers call this after a share to close
        /// a panel that is open.
        /// </summary>
        private void G_ShowSharingOptions() {
            Debug.Log("G_ShowSharingOptions");
            if (!_showShareButtonsAnimation) {
                return;
            }

            _showShareButtonsAnimation.gameObject.SetActive(!_showShareButtonsAnimation.gameObject.activeInHierarchy);
            _hideButton.SetActive(_showShareButtonsAnimation.gameObject.activeInHierarchy);
            _showShareButtonsAnimation.Play();
        }

        private void G_ShareFacebook() {
            switch (_shareType) {
            case ShareType.Victory:
                CheckFacebookLoginAndExecute(() => {
                    // The callback can arrive after login and a fade, when this component may
                    // already be destroyed. Unity's object comparison then treats it as false, and
                    // the share is skipped.
                    if (this == false) {
                        return;
                    }

                    ShareFbVictory();
                });
                break;

            case ShareType.Statistics:
                CheckFacebookLoginAndExecute(() => {
                    if( this == false ) {
                        return;
                    }
                    // Closes the sharing panel before the statistics share starts.
                    G_ShowSharingOptions();
                    SocialManager.facebookSocial.ShareStats(_shareMessage); });
                break;

            case ShareType.VictoryTournament:
                CheckFacebookLoginAndExecute(() => {
                    if (this == false) {
                        return;
                    }
                    ShareFbVictoryFromEvent();
                });
                break;

            default:
                Debug.LogError(string.Format("{0} sharing not implemented for Facebook", _shareType));
                break;
            }
        }

        /// <summary>
        /// Dispatches on _shareType like the Facebook handler. Only the VictoryTournament path
        /// passes an extra action that claims the active reward item after the tweet succeeds.
        /// </summary>
        private void G_ShareTwitter() {
            switch (_shareType) {
            case ShareType.Victory:
                CheckLoginAndShareTwitter(ShareTwitterVictory);
                break;

            case ShareType.Statistics:
                CheckLoginAndShareTwitter(() => {
                    G_ShowSharingOptions();
                    ShareTwitterStats();
                });
                break;

            case ShareType.VictoryTournament:
                CheckLoginAndShareTwitter(() => {
                    ShareTwitterVictoryFromEvent(() => {
                        // Claims the active reward with the same arguments the Facebook
                        // share-dialog event uses.
                        UIRewardItem.ProcessActiveItem(true, true);
                    });
                });
                break;

            default:
                Debug.LogError(string.Format("{0} sharing not implemented for Twitter", _shareType));
                break;
            }
        }

        /// <summary>
        /// Only Statistics is handled for Google. Any other type just logs an error.
        /// </summary>
        private void G_ShareGpgs() {
            switch (_shareType) {
            case ShareType.Victory:
                Debug.LogError("Victory sharing not implemented for Google");
                break;

            case ShareType.Statistics:
                CheckLoginAndShareGPGS(() => {
                    G_ShowSharingOptions();
                    ShareGPGSStats();
                });
                break;

            default:
                Debug.LogError(string.Format("{0} sharing not implemented for Google", _shareType));
                break;
            }
        }

        #region Facebook

        private void ShareFbVictory() {
            string id;
            // Resolves a Facebook id from the opponent's player ids, then shares the victory with
            // the opponent's name and bet.
            SocialManager.CheckFacebookId(_opponent.playerIds, out id);
            SocialManager.facebookSocial.ShareVictory(id, _opponent.playerName, _opponent.bet);
            G_ShowSharingOptions();
        }

        private static void DialogCompletedWithUrlEvent(string urlResult) {
            Debug.Log(" ==== urlResult == " + urlResult);
            if( urlResult.Contains("post_id") ) {
                UIRewardItem.ProcessActiveItem(true, true);
            }
        }

        /// <summary>
        /// Static handler for FacebookManager's share-dialog event. A successful Facebook share of
        /// any kind processes the active reward item.
        /// </summary>
        private static void ShareDialogSucceeded(string postId) {
            UIRewardItem.ProcessActiveItem(true, true);
        }

        private void ShareFbVictoryFromEvent() {
            GAInGameMessages ga = new GAInGameMessages {
                label = "Click claim and share FB"
            };

            if( _serverEvent.type == ServerEventType.ContestReward ) {
                ga.action = GAInGameMessages.ActionType.Tournaments;
            }
            else if( _serverEvent.type == ServerEventType.KnockoutReward ) {
                ga.action = GAInGameMessages.ActionType.DuelWon;
            }

            // The type decides the post. ContestReward posts the place and reward. KnockoutReward
            // posts the sender and the title of the level found by _serverEvent.level. Any other
            // type falls back to a plain victory with the sender and reward.
            switch( _serverEvent.type ) {
            case ServerEventType.ContestReward:
                SocialManager.facebookSocial.ShareTournamentVictory(_serverEvent.position, _serverEvent.reward);
                break;

            case ServerEventType.KnockoutReward: {
                string id;
                SocialManager.CheckFacebookId(_serverEvent.senderIds, out id);
                SocialManager.facebookSocial.ShareDuelVictory(id, _serverEvent.senderName, Assets.GetItem<LevelInfo>(_serverEvent.level).title);
            }
                break;

            default: {
                string id;
                SocialManager.CheckFacebookId(_serverEvent.senderIds, out id);
                SocialManager.facebookSocial.ShareVictory(id, _serverEvent.senderName, _serverEvent.reward);
                break;
            }
            }
        }

        #endregion

        #region Twitter

        /// <summary>
        /// Mirrors the Facebook check, but it runs as a coroutine on this component. A failed
        /// Twitter login returns silently, with no message and no retry.
        /// </summary>
        private void CheckLoginAndShareTwitter(Action onLoggedIn) {
            if( !TwitterSocial.CheckLoggedIn() ) {
                StartCoroutine(SocialManager.C_TwitterLogin(success => {
                    if( !success ) {
                        return;
                    }

                    TwitterSocial.autologin = true;
                    GameServer.Login(() => {
                        // GameServer login completes later. The Unity null comparison skips the
                        // share if the component was destroyed in the meantime.
                        if( this == null ) {
                            return;
                        }

                        onLoggedIn();
                    });
                }));
            }
            else {
                onLoggedIn();
            }
        }

        /// <summary>
        /// Shares with the opponent's name and bet. The success message or retry question is chosen
        /// as ShareType.Victory, and a retry calls this method again.
        /// </summary>
        private void ShareTwitterVictory() {
            SocialManager.twitterSocial.ShareVictory(_opponent.playerName, _opponent.bet, success => {
                HandleTwitterShareSuccess(success, ShareType.Victory);
            }, error => { HandleTwitterShareFail(error, ShareType.Victory, ShareTwitterVictory); });
            G_ShowSharingOptions();
        }

        private void ShareTwitterVictoryFromEvent(Action onSuccess) {
            GAInGameMessages ga = new GAInGameMessages {
                label = "Click claim and share Twitter"
            };
            if( _serverEvent.type == ServerEventType.ContestReward ) {
                ga.action = GAInGameMessages.ActionType.Tournaments;
            }
            else if( _serverEvent.type == ServerEventType.KnockoutReward ) {
                ga.action = GAInGameMessages.ActionType.DuelWon;
            }

            // Success first shows the message for the event type, then runs the caller's
            // onSuccess, which on the Twitter path claims the reward.
            Action<object> onShareSuccess = resut => {
                HandleTwitterShareFinishSuccess(resut, _serverEvent.type);
                onSuccess();
            };
            // A retry calls this method again with the same onSuccess, so the reward is still
            // claimed if a later attempt succeeds.
            Action<string> onShareFail = error => {
                HandleTwitterShareFinishFail(error, _serverEvent.type, () => {
                    ShareTwitterVictoryFromEvent(onSuccess);
                });
            };

            switch( _serverEvent.type ) {
            case ServerEventType.ContestReward:
                SocialManager.twitterSocial.ShareTournamentVictory(_serverEvent.position, _serverEvent.reward, onShareSuccess, onShareFail);
                break;

            case ServerEventType.KnockoutReward:
                SocialManager.twitterSocial.ShareDuelVictory(_serverEvent.senderName, Assets.GetItem<LevelInfo>(_serverEvent.level).title, onShareSuccess, onShareFail);
                break;

            default:
                SocialManager.twitterSocial.ShareVictory(_serverEvent.senderName, _serverEvent.reward, onShareSuccess, onShareFail);
                break;
            }
        }

        private void ShareTwitterStats() {
            SocialManager.twitterSocial.ShareStatus(_shareMessage, success => {
                HandleTwitterShareSuccess(success, ShareType.Statistics);
            }, error => { HandleTwitterShareFail(error, ShareType.Statistics, ShareTwitterStats); });
        }

        /// <summary>
        /// result is not read. Statistics gets the status-shared text, and every other type gets
        /// the victory text, both localized with the Twitter network name.
        /// </summary>
        private static void HandleTwitterShareSuccess(object result, ShareType type) {
            switch (type) {
            case ShareType.Statistics:
                Vellatix.Gui.UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("ShareStatusToSuccess", LanguageUtils.Localize("socialName_twitter")));
                break;

            default:
                Vellatix.Gui.UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("ShareVictoryToSuccess", LanguageUtils.Localize("socialName_twitter")));
                break;
            }
        }

        /// <summary>
        /// Picks the success text by server event type: tournament, duel, or plain victory for any
        /// other type.
        /// </summary>
        private void HandleTwitterShareFinishSuccess(object result, ServerEventType type) {
            switch( type ) {
            case ServerEventType.ContestReward:
                Vellatix.Gui.UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("ShareTournamentVictoryToSuccess", LanguageUtils.Localize("socialName_twitter")));
                break;

            case ServerEventType.KnockoutReward:
                Vellatix.Gui.UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("ShareDuelVictoryToSuccess", LanguageUtils.Localize("socialName_twitter")));
                break;

            default:
                Vellatix.Gui.UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("ShareVictoryToSuccess", LanguageUtils.Localize("socialName_twitter")));
                break;
            }
        }

        /// <summary>
        /// Logs the error, then asks the player whether to try again. Only a yes answer runs
        /// onTryAgain, so a no ends the share with nothing more.
        /// </summary>
        private void HandleTwitterShareFail(string error, ShareType type, Action onTryAgain) {
            Debug.LogError(" === Share victory to twitter failed: " + error);
            Action<bool> onUserDecision = tryAgain => {
                if( tryAgain ) {
                    onTryAgain();
                }
            };
            switch( type ) {
            case ShareType.Statistics:
                Vellatix.Gui.UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("ShareStatusToFailedTryAgain", LanguageUtils.Localize("socialName_twitter")), onUserDecision);
                break;

            default:
                Vellatix.Gui.UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("ShareVictoryToFailedTryAgain", LanguageUtils.Localize("socialName_twitter")), onUserDecision);
                break;
            }
        }

        private void HandleTwitterShareFinishFail(string error, ServerEventType type, Action onTryAgain) {
            Debug.LogError(" === Share victory to twitter failed: " + error);
            Action<bool> onUserDecision = tryAgain => {
                if (tryAgain) {
                    onTryAgain();
                }
            };
            // The question text is chosen from _serverEvent.type, with the same three cases as the
            // success handler.
            switch( _serverEvent.type ) {
            case ServerEventType.ContestReward:
                Vellatix.Gui.UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("ShareTournamentVictoryToFailedTryAgain", LanguageUtils.Localize("socialName_twitter")), onUserDecision);
                break;

            case ServerEventType.KnockoutReward:
                Vellatix.Gui.UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("ShareDuelVictoryToFailedTryAgain", LanguageUtils.Localize("socialName_twitter")), onUserDecision);
                break;

            default:
                Vellatix.Gui.UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("ShareVictoryToFailedTryAgain", LanguageUtils.Localize("socialName_twitter")), onUserDecision);
                break;
            }
        }

        #endregion

        #region GPGS

        private void ShareGPGSStats() {
            // Prefixes the statistics message with a localized heading and shares it with a store
            // page link. The callback receives an error string and routes it to the retry
            // question.
            SocialManager.googleSocial.Share(string.Format("{0}\n{1}", LanguageUtils.Localize("Share_myStatisticsName"), _shareMessage), "https://play.google.com/store/apps/details?id=com.example.trialgame", error => {
                HandleGPGSShare(error, ShareType.Statistics, ShareGPGSStats);
            });
        }

        private void HandleGPGSShare(string error, ShareType type, Action onTryAgain) {
            Debug.LogError(" === Share " + type + " to GPGS failed: " + error);
            Action<bool> onUserDecision = tryAgain => {
                if( tryAgain ) {
                    onTryAgain();
                }
            };
            // Only Statistics has a retry question. For other types the failure is only logged.
            switch( type ) {
            case ShareType.Statistics:
                Vellatix.Gui.UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("ShareStatusToFailedTryAgain", LanguageUtils.Localize("socialName_gpgs")), onUserDecision);
                break;
            }
        }

        /// <summary>
        /// Same flow as the Twitter login check, but for Google: a failed login returns silently,
        /// and a successful one logs in to GameServer before sharing if this component still
        /// exists.
        /// </summary>
        private void CheckLoginAndShareGPGS(Action onLoggedIn) {
            if( !GoogleSocial.CheckLoggedIn() ) {
                StartCoroutine(SocialManager.C_GoogleLogin(success => {
                    if( !success ) {
                        return;
                    }
                    GoogleSocial.autologin = true;
                    GameServer.Login(() => {
                        if( this == null ) {
                            return;
                        }
                        onLoggedIn();
                    });
                }));
            }
            else {
                onLoggedIn();
            }
        }

        #endregion
    }
}
