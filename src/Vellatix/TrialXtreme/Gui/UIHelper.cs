/*
 * Moves the game between ride scenes and the "_Main" menu scene, and starts every kind of ride:
 * duel, training, leaderboard, tournament, knockout, test and offline. Starting a ride follows one
 * pattern: set the shared static state (Ride.concreteRide, Ride.selectedLevel,
 * Config.testDriveMoto, RestartCount), clear checkpoints, then call UI.instance.LoadScene, often
 * with a step that returns a ServerResponse. Each async callback sets that response's done flag,
 * on success and failure alike, so whatever waits on it is released. Exits undo the pause state
 * (Time.timeScale, AudioListener.pause) before loading "_Main" with a target frame. Coin and fame
 * checks gate paid actions, and store purchases run a server connection check and then the billing
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Analytics;
using Vellatix.Gui;
using Vellatix.Social;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;
using System.IO;

namespace Vellatix.TrialXtreme.Gui
{
    /// <summary>
    /// Single persistent helper. The other static methods reach it through instance, so it must
    /// exist before they are called.
    /// </summary>
    public class UIHelper : MonoBehaviour
    {
        [SerializeField]
        private UIFrameInfo _playOptionsFrame;
        [SerializeField]
        private UIFrameInfo _uiRide;
        [SerializeField]
        private UIFrameInfo _uiRideOffline;
        [SerializeField]
        private UIFrameInfo _shop;
        /// <summary>
        /// Read-only access to the serialized bike shop and bike change frames. The second one is
        /// backed by _motoChange.
        /// </summary>
        public UIFrameInfo bikeShop { get { return _bikeShop; } }
        public UIFrameInfo bikeChange { get { return _motoChange; } }
        [SerializeField]
        private UIRideNote notePanelSource;
        [SerializeField]
        private UIFrameInfo _knockoutCreator;
        [SerializeField]
        private UIFrameInfo _contests;
        [SerializeField]
        private UIFrameInfo _dailyReward;
#pragma warning disable 414
        [SerializeField]
        private UIFrameInfo _knockouts;
        [SerializeField]
        private UIFrameInfo _knockout;
        [SerializeField]
        private UIFrameInfo _levelsFrame;
        [SerializeField]
        private UIFrameInfo _rateUs;
        [SerializeField]
        private UIFrameInfo _bikeShop;
        [SerializeField]
        private UIFrameInfo _motoChange;
        [SerializeField]
        private UIFrameInfo _packageShop;
        [SerializeField]
        private UIFrameInfo _takePhoto;
        [SerializeField]
        private UIFrameInfo _customization;
        [SerializeField]
        private UIFrameInfo _screenshot;
        [SerializeField]
        private UIFrameInfo _screenshotShare;
        [SerializeField]
        private UIFrameInfo _profileFrame;
        [SerializeField]
        private UIFrameInfo _gmgFrame;
        [SerializeField]
        private UIFrameInfo _packagesFrame;
        [SerializeField]
        private UIFrameInfo _packagesFrameOffline;
        [SerializeField]
        private UIFrameInfo _levelsFrameOffline;
        [SerializeField]
        private Asset _contextNotificationCoins;
        [SerializeField]
        private Asset _contextNotificationFame;
        [SerializeField]
        private Asset _contextNotificationUnlockLevel;
        [SerializeField]
        private UIFrameInfo _rideObserver;

        private UIFrame _currentFrame;

        /// <summary>
        /// GMG overlay instance. ShowGMG clones it from the prefab on first use and then reuses the
        /// same object.
        /// </summary>
        private UIFrame _gmgFrameObject;

        public static UIHelper instance { get; private set; }

        /// <summary>
        /// Restarts in the current ride run. Restarts add one to it, fresh starts set it to zero,
        /// and ActivateRestartCounter passes it to the ride's restart limits.
        /// </summary>
        public int RestartCount { get; set; }
        /// <summary>
        /// Set to true before the player is sent to the bike shop or the login frame on that scene.
        /// </summary>
        public bool NeedContinueRide { get; set; }

        public enum EventType
        {
            NoMoneyGoToShop
        }

        /// <summary>
        /// Frame navigation notifications. FireNext, FireBack and FireExit raise them, and the
        /// first two pass the current frame info.
        /// </summary>
        public static event Action<UIFrameInfo> pressNext;
        public static event Action<UIFrameInfo> pressBack;
        public static event Action pressExit;

        /// <summary>
        /// Keeps a single instance. A later copy destroys its own GameObject immediately, while the
        /// first copy is marked DontDestroyOnLoad so it survives scene loads.
        /// </summary>
        protected void Awake()
        {
            if (instance != null && instance != this) 
				DestroyImmediate(gameObject);
            else {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Reloads the same level from the start. The ride may be paused, so time scale and audio
        /// are restored first. Checkpoints and penalty are cleared so nothing carries over, and a
        /// duel logs a new progression Start. RestartCount goes up only after the load is
        /// requested.
        /// </summary>
        public void RestartLevel()
        {  
            Time.timeScale = 1;
            AudioListener.pause = false;
            Ride.CleanCheckpoints();
            Ride.instance.ResetPenalty();
            Ride.instance.gameObject.SetActive(false);
			if (Ride.concreteRide is DuelRide) {
				AnalyticsHelper.FireGameAnalyticsProgressionEvent(Ride.selectedLevel.package.name, Ride.selectedLevel.name, GameAnalyticsSDK.GAProgressionStatus.Start);
			}
            UI.instance.LoadScene(Ride.selectedLevel.name, null);
            RestartCount++;
        }

        /// <summary>
        /// Unlike RestartLevel, this keeps checkpoints and prepares the penalty instead of
        /// resetting it, so the reloaded scene resumes from the last checkpoint.
        /// </summary>
        public void ContinueFromCheckpoint()
        {
            Time.timeScale = 1;
            AudioListener.pause = false;
            Ride.instance.PreparePenalty();
			if (Ride.concreteRide is DuelRide) {
				AnalyticsHelper.FireGameAnalyticsProgressionEvent(Ride.selectedLevel.package.name, Ride.selectedLevel.name, GameAnalyticsSDK.GAProgressionStatus.Start);
			}
            UI.instance.LoadScene(Ride.selectedLevel.name, null);
        }

        /// <summary>
        /// Unpauses without reloading the scene and shows the HUD that fits the ride. Shadow
        /// viewing gets the observer frame; other rides get the online or offline ride frame,
        /// chosen by login state.
        /// </summary>
        public void Continue()
        {
            Time.timeScale = 1;
            AudioListener.pause = false;
            Ride.instance.ResetPenalty();

            if (Ride.concreteRide is ViewShadowRide)
            {
                _rideObserver.Show(null);
            }
            else if (GameServer.loggedIn)
            {
                UI.instance.Show(_uiRide);
            }
            else
            {
                UI.instance.Show(_uiRideOffline);
            }
        }

		/// <summary>
		/// Goes back to level selection. pressExit fires before the scene changes, and checkpoints
		/// are cleared so the next ride starts clean.
		/// </summary>
		public void ExitToPack()
		{
            FireExit();
            Time.timeScale = 1;
			AudioListener.pause = false;
			Ride.CleanCheckpoints();
            if (GameServer.loggedIn)
            {
                // A duel abandoned while logged in counts as a failed progression, and the player
                // is then offered the next level. If the player picks the shop in that offer,
                // onUnlocked is not called and no scene load happens here.
                if (Ride.concreteRide is DuelRide)
                {
                    AnalyticsHelper.FireGameAnalyticsProgressionEvent(Ride.selectedLevel.package.name, Ride.selectedLevel.name, GameAnalyticsSDK.GAProgressionStatus.Fail);
                    CheckSuggestUnlockLevel(delegate(bool unlocked)
                    {
                        if (unlocked)
                        {
                            UI.instance.LoadSceneAndShow("_Main", _levelsFrame);
                        }
                        else
                        {
                            UI.instance.LoadSceneAndShow("_Main", _playOptionsFrame);
                        }
                    });
                }
                else
                {
                    UI.instance.LoadSceneAndShow("_Main", _playOptionsFrame);
                }
            }
            else
            {
                UI.instance.LoadSceneAndShow("_Main", _levelsFrameOffline);
            }
			
		}

		/// <summary>
		/// The selected knockout is passed as the frame argument so the knockout frame opens on it.
		/// </summary>
		public void ExitToKnockout()
		{
            FireExit();
            Time.timeScale = 1;
			AudioListener.pause = false;
			Ride.CleanCheckpoints();
			UI.instance.LoadSceneAndShow("_Main", _knockout, Ride.selectedKnockout);
		}

		public void ExitToChangeMoto()
		{            
            FireExit();
            Time.timeScale = 1;
			AudioListener.pause = false;
			Ride.CleanCheckpoints();
			UI.instance.LoadSceneAndShow("_Main", _motoChange);
		}

		public void ExitToPackageShop()
		{            
            FireExit();
            Time.timeScale = 1;
			AudioListener.pause = false;
			Ride.CleanCheckpoints();
			UI.instance.LoadSceneAndShow("_Main", _packageShop);
		}

        /// <summary>
        /// Same cleanup as the other exits, but pressExit is not raised.
        /// </summary>
        public void ExitToGMG()
        {
            Time.timeScale = 1;
            AudioListener.pause = false;
            Ride.CleanCheckpoints();
            UI.instance.LoadSceneAndShow("_Main", _gmgFrame);
        }

        /// <summary>
        /// Holds back pause-triggered ads first. When ads are enabled, a fullscreen ad is shown
        /// with no callback and the GMG overlay is not opened here.
        /// </summary>
        public void HandleGmg()
        {
            AdsHelper.DisableShowOnPauseTemporarily();
            if(AdsHelper.adsEnabled)
            {
                AdsController.ShowFullscreen(null);
            } else
            {
                ShowGMG();
            }
        }

        /// <summary>
        /// Hides the current frame instead of replacing it, so HideGMG can bring it back. The
        /// overlay is parented under this persistent object and its transform reset before it is
        /// activated. DontRequireReceiver keeps SendMessage quiet when no OnShow handler exists.
        /// </summary>
        public void ShowGMG()
        {
            UI.instance.currentFrame.gameObject.SetActive(false);
            if(_gmgFrameObject == null)
            {
                _gmgFrameObject = _gmgFrame.Load<UIFrame>("prefab").Clone();
            }
            _gmgFrameObject.transform.PutTo(transform).ResetPRS();
            _gmgFrameObject.gameObject.SetActive(true);
            _gmgFrameObject.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Reverses ShowGMG. OnShow is sent again so the restored frame can refresh itself.
        /// </summary>
        public void HideGMG()
        {
            if(_gmgFrameObject != null)
            {
                _gmgFrameObject.gameObject.SetActive(false);
            }
            UI.instance.currentFrame.gameObject.SetActive(true);
            UI.instance.currentFrame.gameObject.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);
        }

		public void ExitToContests()
		{            
			FireExit();
			Time.timeScale = 1;
			AudioListener.pause = false;
			Ride.CleanCheckpoints();
			UI.instance.LoadSceneAndShow("_Main", _contests);
		}

		public void ExitToKnockouts()
		{            
			FireExit();
			Time.timeScale = 1;
			AudioListener.pause = false;
			Ride.CleanCheckpoints();
			UI.instance.LoadSceneAndShow("_Main", _knockouts);
		}

		/// <summary>
		/// Takes the contest again as a restart (restart true, replay false). On server success it
		/// plays the contest with the same opponent, and RestartCount goes up.
		/// </summary>
		public void RetakeContest(Contest contest, ContestScore2 opponent, bool forFree = false)
		{
			Time.timeScale = 1;
			AudioListener.pause = false;
			TakeContest(contest, true, false, () => PlayContest(contest, true, opponent), forFree);
		}

        /// <summary>
        /// Plays a video ad, then retakes the contest for free. The opponent comes from the current
        /// ride's context and is null when that context is not a ContestScore2. Both ad outcomes
        /// set done so the fade can end.
        /// </summary>
        public void RetakeContestForAds(Contest contest)
        {
            AdsHelper.DisableShowOnPauseTemporarily();
            UI.instance.ExecuteInFade(() => {
                var serverResponse = new ServerResponse { done = false };
                VideoAdsController.ShowRestartTournamentVideo(delegate {
                    serverResponse.done = true;
                    instance.RetakeContest(contest, Ride.concreteRide.context as ContestScore2, true);
                }, delegate {
                    serverResponse.done = true;
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("adsFailed"), null);
                });
                return serverResponse;
            });
        }

        /// <summary>
        /// After the ad, this takes the contest as a replay, not a restart. That skips the
        /// tournament counter in TakeContest, and a fresh opponent is drawn.
        /// </summary>
        public void TakeContestForAds(Contest contest)
        {
            AdsHelper.DisableShowOnPauseTemporarily();
            UI.instance.ExecuteInFade(() => {
                var serverResponse = new ServerResponse { done = false };
                VideoAdsController.ShowRestartTournamentVideo(delegate {
                    serverResponse.done = true;
                    instance.TakeContest(contest, false, true, () => instance.PlayContest(contest, false, null), false);
                }, delegate {
                    serverResponse.done = true;
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("adsFailed"), null);
                });
                return serverResponse;
            });
        }

		/// <summary>
		/// True for a Contest or a ContestScore2. Any other context, null included, gives false.
		/// </summary>
		public static bool ContextIsContest(IContext contest)
		{
			return contest is ContestScore2 || contest is Contest;
		}

		/// <summary>
		/// A Contest is returned as is, a ContestScore gives its own contest, and anything else
		/// gives null.
		/// </summary>
		public static Contest ContextAsContest(IContext context)
		{
			if (context is Contest) {
				return context as Contest;
			}
			if (context is ContestScore) {
				return (context as ContestScore).contest;
			}
			return null;
		}

		/// <summary>
		/// Wraps the server take in a fade. The ServerResponse created here is finished by the
		/// take's callback.
		/// </summary>
		public void TakeContest(Contest contest, bool restart, bool replay, Action onSuccess, bool forFree = false)
		{
			UI.instance.ExecuteInFade(() => {
			var serverResponse = new ServerResponse { done = false };
			TakeContest(contest, restart, replay, onSuccess, serverResponse, forFree);
			return serverResponse;
			});
		}

        /// <summary>
        /// Only a first take (neither restart nor replay) counts toward the tournaments total. The
        /// callback sets done whatever the result, but onSuccess runs only when the server accepts.
        /// A rejection is just logged.
        /// </summary>
        public void TakeContest(Contest contest, bool restart, bool replay, Action onSuccess, ServerResponse serverResponse, bool forFree = false)
        {
			if (!restart && !replay) {
				AnalyticsHelper.instance.IncrementTournamentsCount();
			}
            GameServer.TakeContest(
                contest, 
                restart, 
                success => {
                    serverResponse.done = true;
                    if (success)
                    {
                        onSuccess();
                    }
                    else
                    {
                        Debug.LogError("Server rejected participation in contest.");
                    }
                },
                forFree
            );
        }

        /// <summary>
        /// Sets up a tournament ride and loads its level. The ride first holds only the contest;
        /// during the load the server step swaps in a ride built from an opponent score.
        /// </summary>
        public void PlayContest(Contest contest, bool restart, ContestScore2 opponent)
        {
            Config.testDriveMoto = null;
            if (restart == true)
            {
                RestartCount++;
            }
            else
            {
                RestartCount = 0;
            }

            Ride.CleanCheckpoints();

            Ride.concreteRide = new TournamentRide(contest);
            Ride.selectedLevel = Assets.GetItem<LevelInfo>(contest.level);

			// Tournament play redeems the tournament bonus offer in analytics when one is active.
			SpecialOffer specialOffer = Shop.GetTournamentsBonusSpecialOffer();
			if (specialOffer != null) {
				AnalyticsHelper.instance.ProcessRedeemedSO(specialOffer);
			}

            UI.instance.LoadScene(
                contest.level,
                () => { },
                () => 
                {
                    var serverResponse = new ServerResponse { done = false };

                    // With a known opponent (from RetakeContest) no server call is needed, so done
                    // is set at once.
                    if (opponent != null)
                    {
                        Ride.concreteRide = new TournamentRide((ContestScore)opponent);
                        opponent.contest = contest;
                        serverResponse.done = true;
                        return serverResponse;
                    }

                    // With no opponent a random score is fetched. If it is null, the contest-only
                    // ride stays in place, and done is still set.
                    GameServer.GetRandomContestScore(contest, score2 => {
                        if (score2 != null)
                        {
                            Ride.concreteRide = new TournamentRide((ContestScore)score2);
                            score2.contest = contest;
                        }
                        serverResponse.done = true;
                    });
                    return serverResponse;
                }
            );
        }

        /// <summary>
        /// Starts a ride that replays an opponent's contest run. The opponent's contest is set
        /// here, so opponent must not be null.
        /// </summary>
        public void ViewContestShadow(Contest contest, ContestScore2 opponent)
        {
            Config.testDriveMoto = null;
            RestartCount = 0;

            Ride.CleanCheckpoints();

            Ride.concreteRide = new ViewContestShadowRide(opponent);
            Ride.selectedLevel = Assets.GetItem<LevelInfo>(contest.level);
            opponent.contest = contest;

            UI.instance.LoadScene(
                contest.level,
                () => { }
            );
        }

        /// <summary>
        /// Replays a storyline score on its own level. The ride is a viewer, so RestartCount is set
        /// to zero and the test bike is cleared.
        /// </summary>
        public void ViewStorylineShadow(Score2 score)
        {
            Config.testDriveMoto = null;
            RestartCount = 0;

            Ride.CleanCheckpoints();

            Ride.concreteRide = new ViewStorylineShadowRide(score);
            Ride.selectedLevel = Assets.GetItem<LevelInfo>(score.level);

            UI.instance.LoadScene(
                score.level,
                () => 
                { 
                }
            );
		}

        /// <summary>
        /// Wraps the bool form so onEnough runs only when coins suffice. On shortage nothing
        /// further happens after the message.
        /// </summary>
        public void CheckMoneySimple(int cost, Action onEnough)
        {
            CheckMoneySimple(cost, enough => { if (enough) onEnough(); });
        }

        /// <summary>
        /// Checks coins only. A cost equal to the balance passes, for example 100 against 100
        /// coins. On shortage the callback runs with false only after the player dismisses the
        /// message. With enough coins it runs right away with true.
        /// </summary>
        public void CheckMoneySimple(int cost, Action<bool> onEnough)
        {
            if (cost > Config.coins)
            {
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("NotEnoughMoneySimple"), () =>
                {
                    if (onEnough != null)
                    {
                        onEnough(false);
                    }
                });
                return;
            }
            if (onEnough != null)
            {
                onEnough(true);
            }
        }

		/// <summary>
		/// These overloads fill in defaults: fame 0 and null for the OK callback, the cancel
		/// callback and the response, as each leaves out.
		/// </summary>
		public void CheckMoney(int cost, Action onEnough)
		{
            CheckMoney(cost, 0, onEnough, null, null, null);
		}

        public void CheckMoney(int cost, int fame, Action onEnough)
        {
            CheckMoney(cost, fame, onEnough, null, null, null);
        }

        public void CheckMoney(int cost, Action onEnough, ServerResponse serverResponse)
        {
            CheckMoney(cost, 0, onEnough, null, null, serverResponse);
        }

        public void CheckMoney(int cost, int fame, Action onEnough, ServerResponse serverResponse)
        {
            CheckMoney(cost, fame, onEnough, null, null, serverResponse);
        }

        public void CheckMoney(int cost, Action onEnough, Action onOk, Action onCancel)
        {
            CheckMoney(cost, 0, onEnough, onOk, onCancel, null);
        }

        public void CheckMoney(int cost, int fame, Action onEnough, Action onOk, Action onCancel)
        {
            CheckMoney(cost, fame, onEnough, onOk, onCancel, null);
        }

        /// <summary>
        /// Fails when either coins or fame fall short. For example, cost 50 with 80 coins but fame
        /// 10 with 5 fame fails on fame, so the fame notification is used and proceeding opens
        /// contests instead of the shop. On shortage done is set before the prompt so a waiting
        /// fade can finish. With enough, onEnough runs at once and the response is left for
        /// onEnough to finish.
        /// </summary>
        public void CheckMoney(int cost, int fame, Action onEnough, Action onOk, Action onCancel, ServerResponse serverResponse)
        {
            if (cost > Config.coins || fame > Config.fame)
            {
                if (serverResponse != null)
                {
                    serverResponse.done = true;
                }
                UI.instance.ShowCustomNotification(proceed => 
                {
                    // Proceed or cancel is broadcast through Messenger before any callback runs.
                    Messenger.Invoke(EventType.NoMoneyGoToShop, proceed);
                    if (proceed)
                    {
                        if (onOk != null)
                        {
                            onOk();
                        }
                        (cost > Config.coins ? _shop : _contests).Show(null);
                    }
                    else
                    {
                        if (onCancel != null)
                        {
                            onCancel();
                        }
                    }
                }, cost > Config.coins ? _contextNotificationCoins : _contextNotificationFame, false, fame);
            }
            else if (onEnough != null)
            {
                onEnough();
            }
        }

		/// <summary>
		/// Yes/no prompt warning about leaving a duel. The answer goes straight to answerAction.
		/// </summary>
		public void AskExit(Action<bool> answerAction)
		{
			UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("donnaDuelExitWarning"), answerAction);
		}

		/// <summary>
		/// Reads the knockout from the current ride's context. A failed give-up is only logged,
		/// with no retry.
		/// </summary>
		public void CheckKnockoutGiveup()
		{
			var knockout = Ride.concreteRide.context as Knockout;
			GameServer.GiveUpKnockout(knockout.knockoutId, giveupSuccess => {
				if (!giveupSuccess) {
					Debug.LogError("Error while trying to give up knockout! It may be finished by ride time violation...");
				}
			});
		}

		/// <summary>
		/// A non-null serverAction means the caller is already inside a fade, as
		/// CreateRevengeKnockout is. Otherwise a new fade and response are created here.
		/// </summary>
		public void PlayKnockout(ServerResponse serverAction, Knockout knockout, Action onFail)
		{
			Config.testDriveMoto = null;
			Ride.concreteRide = new SingleRide(); 
			RestartCount = 0;
			Ride.CleanCheckpoints();

			if (serverAction != null) {
				StartKnockout(serverAction, knockout, onFail);
		    } else {
				UI.instance.ExecuteInFade(() => {
					var actualServerAction = new ServerResponse{done = false};
					StartKnockout(actualServerAction, knockout, onFail);
					return actualServerAction;
				});
			}
        }

		/// <summary>
		/// done is set before the knockout is checked, so the fade ends in both cases. A null
		/// knockout means it expired; the player is told, and onFail runs after the message.
		/// Otherwise the server's full knockout decides the ride and the level to load. The
		/// returned response is the one passed in.
		/// </summary>
		private static ServerResponse StartKnockout(ServerResponse serverAction, Knockout knockout, Action onFail)
		{
			GameServer.StartKnockoutRide(knockout.knockoutId, fullKnockout => 
			                             {
				serverAction.done = true;
				if (fullKnockout == null)
				{
					UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("knockoutExpiredMessage"), onFail);
				}
				else
				{
					Ride.concreteRide = new KnockoutRide(fullKnockout);
					Ride.selectedLevel = Assets.GetItem<LevelInfo>(fullKnockout.level);
					UI.instance.LoadScene(
						fullKnockout.level,
						() => {}
						);
				}  
			});
			return serverAction;
		}

        /// <summary>
        /// Static entry point that runs on the singleton.
        /// </summary>
        public static void RevengeKnockout(Knockout knockout, Action onComplete, bool skipBikeCheck = false)
        {
            instance.RevengeKnockoutInternal(knockout, onComplete, skipBikeCheck);
        }

        /// <summary>
        /// Checks that the player can pay the revenge bet, asks for confirmation, then checks the
        /// bike before the knockout is created in a fade. Declining the confirmation ends the flow
        /// with nothing charged or created.
        /// </summary>
        private void RevengeKnockoutInternal(Knockout knockout, Action onComplete, bool skipBikeCheck)
        {
            instance.CheckMoney(knockout.revengeBet, () =>
            {
                UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("Revenge_confirmMessage", knockout.opponentName), yes =>
                {
                    if (!yes)
                    {
                        return;
                    }

                    var knockoutBike = Assets.GetItem<MotoInfo>(knockout.playerMoto);
                    if (knockoutBike == null)
                    {
                        // If can't find - use current bike
                        knockoutBike = Config.moto;
                    }

                    // A revenge must be ridden on the knockout's bike. If it differs from the
                    // current one, the wrong-bike message opens with the bike change frame unless
                    // skipBikeCheck is set.
                    if (Config.moto != knockoutBike && !skipBikeCheck)
                    {
                        UIKnockoutsCreator.ShowWrongBikeMessage(_motoChange, new List<MotoInfo> { knockoutBike});                        
                    }
                    else
                    {
                        UI.instance.ExecuteInFade(() => {
                            var serverAction = new ServerResponse { done = false };
                            CreateRevengeKnockout(knockout.revengeBet, knockout.opponentId, serverAction, knockout.knockoutId, onComplete);
                            return serverAction;
                        });
                    }
                },
                false,
                LanguageUtils.Localize("Revenge_confirmBet", StringUtils.FormatPrice(knockout.revengeBet)),
                LanguageUtils.Localize("no")
                );
            });            
        }

        /// <summary>
        /// After the server creates the knockout, the bet is logged as a currency sink and any duel
        /// bonus offer is redeemed. onComplete runs, and then the ride starts. The same
        /// serverAction is passed on, so the fade lasts until StartKnockout sets done.
        /// </summary>
        private static void CreateRevengeKnockout(int bet, string opponentId, ServerResponse serverAction, string knockoutId, Action onComplete)
        {
                GameServer.CreateKnockout(
                    bet,
                    opponentId, 
                    false, 
                    true, 
                    knockoutId,
                    knockout => {
						AnalyticsHelper.instance.CurrencyFlowSink(bet, "RevengeDuel", "Bet " + bet);
						SpecialOffer specialOffer = Shop.GetDuelsBonusSpecialOffer();
						if (specialOffer != null) {
							AnalyticsHelper.instance.ProcessRedeemedSO(specialOffer);
						}
                        if (onComplete != null)
                        {
                            onComplete();
                        }

                        instance.PlayKnockout(serverAction, knockout, 
                            () => {});
                    }
                );
        }

		/// <summary>
		/// Training race with no server step. done is set as soon as the load calls in, and the
		/// training race counter goes up.
		/// </summary>
		public void PlaySingle(string levelName)
		{
			AnalyticsDataStorage.instance.trainingRacesCounter++;
			PlayLevelInternal(levelName, serverAction => {
				serverAction.done = true;
			});
		}

        /// <summary>
        /// The bet is checked against Ride.selectedLevel as it stands before PlayLevelInternal
        /// switches to levelName, so the caller must have selected the level first. Inside the
        /// server step the selected level is already the new one.
        /// </summary>
        public void PlayRegular(string levelName, string opponentId, Action completed)
        {
            instance.CheckMoney(Ride.selectedLevel.bet, () => 
            { 
                PlayLevelInternal(levelName, serverAction => 
                {
                    AnalyticsHelper.FireGameAnalyticsProgressionEvent(Ride.selectedLevel.package.name, Ride.selectedLevel.name, GameAnalyticsSDK.GAProgressionStatus.Start);
					AnalyticsDataStorage.instance.forCacheRidesCounter++;
                    GameServer.RideStart(
                        levelName,
                        opponentId, 
                        score2 => 
                        {
                            serverAction.done = true;
                            // Only a returned score turns the single ride into a duel, counts the
                            // duel start and redeems the race bonus offer. completed runs in
                            // either case.
                            if (score2 != null)
                            {
                                Ride.concreteRide = new DuelRide(score2, false);
								Ride.selectedLevel.timesStartedDuel++;
								SpecialOffer specialOffer = Shop.GetRaceForCashBonusSpecialOffer();
								if (specialOffer != null) {
									AnalyticsHelper.instance.ProcessRedeemedSO(specialOffer);
								}
                            }
                            else
                            {
                                Debug.LogError("Score not found");
                            }

                            if (completed != null)
                            {
                                completed();
                            }
                        }
                    );
                });   
            });
        }

        /// <summary>
        /// Like PlayRegular but with no bet check and no analytics. A duel training ride replaces
        /// the single ride only when a score comes back.
        /// </summary>
        public void PlayTraining(string levelName, string opponentId, Action completed)
        {
            PlayLevelInternal(levelName, serverAction => 
            {
                GameServer.TrainingRideStart(levelName, opponentId, score2 => 
                {
                    serverAction.done = true;
                    if (score2 != null)
                    {
                        Ride.concreteRide = new DuelTrainingRide(score2);
                    }
                    else
                    {
                        Debug.LogError("Score not found");
                    }

                    if (completed != null)
                    {
                        completed();
                    }                        
                });
            });
        }

        /// <summary>
        /// Here the ride is replaced with a leaderboard ride whatever the server returns, and
        /// completed always runs.
        /// </summary>
        public void PlayLeaderboard(string levelName, string opponentId, Action completed)
        {
            PlayLevelInternal(levelName, serverAction => 
            {
                GameServer.RideStartLeaderboard(levelName, opponentId, score2 => 
                {
                    serverAction.done = true;

                    Ride.concreteRide = new LeaderboardRide(score2);
                    if (completed != null)
                    {
                        completed();
                    }
                });
            });
        }

		/// <summary>
		/// No server call. done is set at once so the offline level starts right after loading.
		/// </summary>
		public void PlayOffline(string levelName, Action completed)
		{
			PlayLevelInternal(levelName, serverAction => 
			{
				serverAction.done = true;
				if (completed != null)
				{
					completed();
				}
			});
		}

        /// <summary>
        /// Shared setup for level-based rides. It starts from a plain single ride and a zero
        /// restart count, sets level and package from the asset lookup, and loads the scene.
        /// serverMethod runs inside the load's second callback and must set done on the response
        /// made here, or whatever waits on it stays blocked. Server results may replace the single
        /// ride.
        /// </summary>
        private void PlayLevelInternal(string levelName, Action<ServerResponse> serverMethod)
        {
            Config.testDriveMoto = null;
            Ride.concreteRide = new SingleRide();
            RestartCount = 0;
            Ride.CleanCheckpoints();
            Ride.selectedLevel = Assets.GetItem<LevelInfo>(levelName);
            Ride.selectedPackage = Ride.selectedLevel.package;
            var serverAction = new ServerResponse { done = false };
            UI.instance.LoadScene(
                    levelName, 
                    () => { }, 
                    () => 
                    {
                        serverMethod(serverAction);

                        return serverAction;
                    }
                );
        }

        /// <summary>
        /// The only start here that sets a test drive bike. The other starts clear it so a test
        /// bike does not leak into normal rides.
        /// </summary>
        public void TestBike(LevelInfo level, MotoInfo testdriveMoto)
        {
            Ride.concreteRide = new BikeTestingRide(testdriveMoto);
            Config.testDriveMoto = testdriveMoto;
            RestartCount = 0;
            Ride.CleanCheckpoints();
            Ride.selectedLevel = level;
            UI.instance.LoadScene(level.name, 
                () => { });
        }

        /// <summary>
        /// A package bound to one bike first switches both customizer and upgrade state to that
        /// bike and saves the customization on the server. The level test starts from that
        /// callback, whose result is ignored.
        /// </summary>
        public void TestLevel(LevelInfo level)
        {
            if (level.package.onlyForBike)
            {
                MotoCustomizer.instance.SelectBike(level.package.onlyForBike);
                MotoUpgradeFake.instance.SelectBike(level.package.onlyForBike);
                GameServer.UpdateCustomization(MotoCustomizer.instance.descriptor.info, MotoCustomizer.instance.descriptor, done => 
                { 
                    Ride.selectedPackage = level.package;
                    TestLevelInternal(level);
                });
                return;
            }

            TestLevelInternal(level);
        }

        private void TestLevelInternal(LevelInfo level)
        {
            Ride.concreteRide = new LevelTestingRide();
            RestartCount = 0;
            Ride.CleanCheckpoints();
            Ride.selectedLevel = level;
            UI.instance.LoadScene(level.name, 
                () => { });   
        }

        public void PracticeKnockout(string levelName)
        {
            Ride.concreteRide = new KnockoutTrainingRide();
            Config.testDriveMoto = null;
            RestartCount = 0;
            Ride.CleanCheckpoints();
            Ride.selectedLevel = Assets.GetItem<LevelInfo>(levelName);
            UI.instance.LoadScene(levelName, 
                () => { });
        }

        /// <summary>
        /// If the next level exists it goes through SelectLevel so lock states apply. If not, it
        /// opens level selection for the next package. With no next package, or no selected level,
        /// it returns to the main menu. The checks rely on Unity object truthiness.
        /// </summary>
        public void PlayNextLevel()
        {
            Ride.CleanCheckpoints();
            Config.testDriveMoto = null;

            var curLevel = Ride.selectedLevel;
            if (curLevel)
            {
                var nextLevel = curLevel.nextLevel;
                if (nextLevel)
                {
                    SelectLevel(nextLevel);
                }
                else if (curLevel.package.nextPack)
                {
                    Ride.selectedPackage = curLevel.package.nextPack;
                    if (GameServer.loggedIn)
                    {
                        _levelsFrame.Show(null);
                    }
                    else
                    {
                        _levelsFrameOffline.Show(null);
                    }
                }
                else
                {
                    UIController.instance.ShowMainMenu();
                }
            }
            else
            {
                UIController.instance.ShowMainMenu();
            }    
        }

        /// <summary>
        /// The rate prompt appears only after a duel victory, or a knockout victory with a ghost
        /// record. It also needs 24 hours since the last showing, a session count of at least 3 and
        /// different from the last session shown, and a last session value other than -1. For
        /// example, 5 sessions, last shown in session 4 two days ago, after a duel win, shows it.
        /// Otherwise onAfterRateUs runs directly.
        /// </summary>
        public void CheckRateUs(Action onAfterRateUs)
        {
            AnalyticsHelper.GetSessionCount(sessionsCount => 
            {
                if ((
                    (Ride.concreteRide is DuelRide && Ride.concreteRide.state == Ride.State.Victory) ||
                    (Ride.concreteRide is KnockoutRide && Ride.concreteRide.state == Ride.State.Victory && (Ride.concreteRide as KnockoutRide).ghost.record != null))
                    && UIRateUs.LastTimeShown < DateTime.Now.AddHours(-24)
                    && UIRateUs.LastSessionShown != sessionsCount
                     && UIRateUs.LastSessionShown != (-1)
                    && sessionsCount >= 3
                ) {
                    _rateUs.Show(onAfterRateUs);
                } 
                else 
                {
                    onAfterRateUs();
                }
            });
        }

        public void CheckConnectedToFb(Action onAfterCheckFb)
        {
            CheckConnectedToFb(onAfterCheckFb, false);
        }

        /// <summary>
        /// Asks only players not logged into Facebook, when the race count is exactly 5 or the
        /// daily combo day is even, above zero and its bonus is still open. For example, combo day
        /// 4 with the bonus available prompts.
        /// </summary>
        public void CheckConnectedToFb(Action onAfterCheckFb, bool needContinueRide)
        {
            if (!FacebookSocial.CheckLoggedIn() &&
                (Config.racesCount == 5 || (RewardDayInfo.currentComboDay > 0 && RewardDayInfo.currentComboDay % 2 == 0 && RewardDayInfo.canTakeBonus)))
            {
                UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("connectToFBInvite"), res => 
                {
                    if (res)
                    {
                        FacebookSocial.autologin = true;
                        // When a ride should continue, the flag is set and login opens on the bike
                        // shop scene. onAfterCheckFb is not called on this path.
                        if (needContinueRide)
                        {   
                            instance.NeedContinueRide = true;
                            UI.instance.ShowLoginFrameOnScene(_bikeShop);
                        }
                        else
                        {
                            onAfterCheckFb();
                            UI.instance.ShowLoginFrame();
                        }
                    }
                    else
                    {
                        onAfterCheckFb();
                    }
                }, true, LanguageUtils.Localize("connect"), LanguageUtils.Localize("cancel"));
            }
            else
            {
                onAfterCheckFb();
            }
        }

		/// <summary>
		/// Online: the rate-us check, then the Facebook check, then the levels frame on "_Main".
		/// Offline it skips both and moves to the next level.
		/// </summary>
		public void GoThroughLevels()
		{
			if (GameServer.loggedIn) {
				CheckRateUs(() => CheckConnectedToFb(() => {
					_levelsFrame.ShowOnScene("_Main", null, null);
				}, true));
			} else {
				PlayNextLevel();
			}
		}

		/// <summary>
		/// Same check chain as GoThroughLevels, ending in the caller's action instead of a fixed
		/// frame.
		/// </summary>
		public void CheckBetweenLevelsStuff(Action onAfterChecks)
		{
            CheckRateUs(() => CheckConnectedToFb(onAfterChecks, true));
		}

        /// <summary>
        /// Sets the continue flag before loading the bike shop, as CheckConnectedToFb does.
        /// </summary>
        private void LoadBikeShop()
        {
            instance.NeedContinueRide = true;
			UI.instance.LoadSceneAndShow("_Main", _bikeShop);
        }

		/// <summary>
		/// Charges the unlock price and unlocks on the server. done is set here only when the
		/// server refuses. On success completed must finish the response, and on shortage
		/// CheckMoney finishes it.
		/// </summary>
		private void buyLevel(LevelInfo level, Action completed, ServerResponse serverResponse)
		{
            instance.CheckMoney(
                level.unlockPrice, 
                () => 
                {
                    GameServer.AssetUnlock(
                        level,
                        res => 
                        {
                            if (res)
                            {
                                if (completed != null)
                                {
                                    completed();
                                }
                            }
                            else
                            {
                                serverResponse.done = true;
                            }
                        }
                    );
                },
                serverResponse
            );
		}

        public void ShowPackageShop(Package pack)
        {
            _packageShop.Show(pack);
        }

		/// <summary>
		/// Acts on the level's play state. Offline players get a message for every locked state,
		/// since unlocking needs the server.
		/// </summary>
		public void SelectLevel(LevelInfo level)
		{
            Config.testDriveMoto = null;
			switch(level.playState)
			{
			case LevelPlayState.ConditionNotAchieved:	
				Debug.Log("Condition is not achieved");

                if (!GameServer.loggedIn)
                {
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("offlineMode_buyLevel"), null);
                    break;
                }

                // Asks whether to buy the unlock. After a successful purchase the level is
                // selected, the play options frame receives the pending response to finish, and
                // the level list is saved for offline use.
                UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("UnlockLevel_body", level.unlockPrice), buy => 
                { 
                    if (buy)
                    {
                        UI.instance.ExecuteInFade(() => 
                        {
                            var serverResponse = new ServerResponse { done = false };
                            buyLevel(level, () => 
                            {           
                                Debug.Log("Play!!!");

                                Ride.selectedLevel = level;

                                _playOptionsFrame.Show(serverResponse);

                                Config.SaveLevelsForOffline();
                            }, serverResponse); 
                            return serverResponse;
                        });
                    }
                });
						break;
			case LevelPlayState.PackageNotBought:
				Debug.Log("Package is not bought");

                if (!GameServer.loggedIn)
                {
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("offlineMode_buyPackage"), null);
                    break;
                }

                _packageShop.Show(level.package);
				break;
			case LevelPlayState.PrevNotBeaten:
				Debug.Log("Previous is not won");

                if (!GameServer.loggedIn)
                {
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("offlineMode_goOnlineToUnlock"), null);
                    break;
                }

                // After the message, a player who reached here from the bike shop is sent back.
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("UnlockLevel_beatPrevious"), delegate 
                {
                    if (UI.instance.currentFrameInfo == _bikeShop)
                    {
                        UI.instance.Back();
                    }
                });
						break;
			case LevelPlayState.CanPlay:
				Debug.Log("Play!!!");
				
                // Offline play starts right away. Online, the play options frame opens in a fade
                // and receives the response to finish.
                if (!GameServer.loggedIn)
                {
                    instance.PlayOffline(level.name, null);
                }   
                else
                {             
                    Ride.selectedLevel = level;
                    UI.instance.ExecuteInFade(() => 
                    {
                        var serverResponse = new ServerResponse { done = false };
                        _playOptionsFrame.Show(serverResponse);
                        return serverResponse;
                    });
                }
						break;
			}
		}

        /// <summary>
        /// Store purchase that adds the item price to total revenue. That onSuccess runs only when
        /// the player dismisses the thanks message.
        /// </summary>
        public static void Buy(InappItem item)
        {
            Buy(
                item, 
                Billing.Buy,
                () => Config.totalRevenue += item.price);
        }

        /// <summary>
        /// Same billing path without the revenue tally.
        /// </summary>
        public static void BuySubscription(InappItem item)
        {
            Buy(
                item, 
                Billing.Buy,
                () => {});
        }

        /// <summary>
        /// Reports a finished transaction with the same event and message as a verified Buy, but
        /// with no fade and no connection check.
        /// </summary>
        public static void IAPTransactionFinished(InappItem item)
        {
            FacebookService.SendInapp(item);
            Messenger.Invoke(Billing.EventType.Success, item);
            UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("thanks_for_purchase"), null);
        }

        /// <summary>
        /// Holds back pause-triggered ads, which a store dialog could set off, then checks the
        /// server connection inside a fade before calling buyAction. Each of the three outcomes
        /// (verification result, error, cancel) sets done and raises its Billing event, so the fade
        /// ends on every path.
        /// </summary>
        private static void Buy(InappItem item, Action<InappItem, Action<bool>, Action<string>, Action<string>> buyAction, Action onSuccess)
        {
            AdsHelper.DisableShowOnPauseTemporarily();
            UI.instance.ExecuteInFade(() => 
            {
                var response = new ServerResponse { done = false };
                CheckServerConnection(
                    response,
                    () => 
                    {
                        buyAction(
                            item, 
                            verified =>
                            {
                                response.done = true;
                                if (verified)
                                {
                                    FacebookService.SendInapp(item);
                                    Messenger.Invoke(Billing.EventType.Success, item);
                                }
                                else
                                {
                                    Messenger.Invoke(Billing.EventType.Fail, item);
                                }
                                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("thanks_for_purchase"), onSuccess);
                                Config.SaveLevelsForOffline();
                            },
                            error =>
                            {
                                response.done = true;
                                Messenger.Invoke(Billing.EventType.Fail, item);
                                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("purchaseFailed") + ". " + error, 
                                    () => {});
                            },
                            cancelMessage =>
                            {
                                response.done = true;
                                Messenger.Invoke(Billing.EventType.Cancel, item);
                                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("purchaseCancelled"), 
                                    () => {});
                            }
                        );
                    }
                );
                
                return response;
            });
        }

        /// <summary>
        /// The check runs as a coroutine on UI.instance. When there is no connection, done is set
        /// and a message with a try-again label is shown, but onSuccess is never called and nothing
        /// retries here.
        /// </summary>
        private static void CheckServerConnection(ServerResponse response, Action onSuccess)
        {
            UI.instance.StartCoroutine(GameServer.C_CheckServerConnection(connected =>
            {
                if (connected == false)
                {
                    response.done = true;
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("gameServerConnectionFailed"),
                        () => 
                        {
                        },
                        LanguageUtils.Localize("tryAgain"));
                }
                else
                {
                    Debug.Log("Server connection checked successfully.");
                    onSuccess();
                }
            }));
        }

        /// <summary>
        /// Coroutine: a note spawns 2.5 units above the position, then rises 0.2 units per second
        /// while alpha falls 0.2 per second. Alpha starts at 1, so it passes 0.01 after about 4.95
        /// seconds, just before the 5-second limit. The note is destroyed when either limit is hit.
        /// </summary>
        public IEnumerator ShowRideNote(Vector3 position, string note)
        {
            var noteInstance = notePanelSource.Clone(position + 2.5f * Vector3.up, Quaternion.identity);
            var noteTransform = noteInstance.transform;
            noteTransform.localScale = Vector3.one;
            noteInstance.UpdateText(note);

            var t = 0f;
            var alpha = 1f;
            while (t < 5f && alpha > 0.01f)
            {
                noteTransform.position += Vector3.up * Time.deltaTime * 0.2f;
                alpha -= Time.deltaTime * 0.2f;
                noteInstance.UpdateAlpha(alpha);
                yield return null;
                t += Time.deltaTime;
            }

            Destroy(noteInstance.gameObject);
        }

        /// <summary>
        /// The restart button shows when the ride allows another restart at the current count. The
        /// counter widgets show only in duels, with the number of restarts left or blank at zero.
        /// The ad icon shows when widgets are visible and no restarts remain, and the plain icon
        /// shows when widgets are hidden. Returns whether the duel widgets are visible.
        /// </summary>
        public static bool ActivateRestartCounter(GameObject restartButton, GameObject restartIcon, GameObject restartCounterWidgets, UILabel restartCounter, GameObject restartForAdsIcon, GameObject gumblerRestartPrice, UILabel gumblerRestartCurrency, UILabel gumblerRestartCost, UILabel gumblerRestartFree)
        {
            restartButton.SetActive(Ride.concreteRide.CanRestart(instance.RestartCount));
            restartCounterWidgets.SetActive(Ride.concreteRide is DuelRide);
            restartCounter.text = Ride.concreteRide.RestartsLeft(instance.RestartCount) > 0 ? 
                Ride.concreteRide.RestartsLeft(instance.RestartCount).ToString() : string.Empty;
            restartForAdsIcon.SetActive(restartCounterWidgets.activeSelf && CheckRestartForAds());
            restartIcon.SetActive(!restartCounterWidgets.activeSelf);
            if (gumblerRestartPrice) {
                gumblerRestartPrice.SetActive(false);
            }
            return restartCounterWidgets.activeSelf;
        }

        /// <summary>
        /// True only in a duel with no restarts left, meaning a restart would need an ad.
        /// </summary>
        public static bool CheckRestartForAds() {
            return Ride.concreteRide is DuelRide && !(Ride.concreteRide.RestartsLeft(instance.RestartCount) > 0);
        }

        /// <summary>
        /// On exactly the third race the player is offered the contests screen. Accepting loads
        /// "_Main" with contests and skips next, while declining runs next.
        /// </summary>
        public void HandleRacesCount(Action next)
        {
			if (Config.racesCount == 3) {
				UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("tutorialCanPlayContestKnockouts"), playNow =>
				{
					if (playNow) {
						Ride.CleanCheckpoints();
						UI.instance.LoadSceneAndShow("_Main", _contests);
					}
					else if (next != null) {
						next();
					}
				}, false, LanguageUtils.Localize("checkItOut"), LanguageUtils.Localize("later"));
				return;
			}

            if (next != null)
            {
                next();
            }
        }

        /// <summary>
        /// The daily reward frame appears only outside the tutorial, with a positive combo day and
        /// an unclaimed bonus. The bonus is claimed on the server when the frame's action runs.
        /// </summary>
        public void CheckDailyAndShowFrame(System.Action afterRewardAction)
        {
            var dayCombo = RewardDayInfo.currentComboDay;
            if (!Config.needShowTutorial && dayCombo > 0 && RewardDayInfo.canTakeBonus)
            {
                _dailyReward.Show(new System.Action(()=>
                {
                    UI.instance.ExecuteInFade(() =>
                    {
                        var serverResponse = new ServerResponse { done = false };
                        GameServer.LoginGetBonus(dayInfo =>
                        {
                            serverResponse.done = true;
		                	AnalyticsHelper.instance.CurrencyFlowSource(dayInfo.rewardCoins, "DailyBonus", dayInfo.dayNumber.ToString());
                            // canTakeBonus is still true at this point, so on an even combo day
                            // the Facebook prompt can appear. The day is recorded and the bonus
                            // closed only after that check.
                            CheckConnectedToFb(()=>
                            {
                                RewardDayInfo.lastLoginDay = dayCombo;
                                RewardDayInfo.canTakeBonus = false;
                                afterRewardAction();
                            });
                        });
                        return serverResponse;
                    });
                }));
            }
            else
            {
                afterRewardAction();   
            }
        }

        public void ShowTakePhoto()
        {
            _takePhoto.Show(null);
        }

        public void ShowCharacterCustomization()
        {
            _customization.Show(null);
        }

        public void TakeScreenshot(Action<string> callback)
        {
            StartCoroutine(C_TakeScreenshot(callback));
        }

        public void ShowScreenshotFrame(string screenshotFilepath)
        {
            _screenshotShare.Show(screenshotFilepath);
        }

        /// <summary>
        /// The flag is set before Show so the profile frame opens on its options.
        /// </summary>
        public void ShowOptions()
        {
            UIProfile.showOptions = true;
            _profileFrame.Show(null);
        }

        /// <summary>
        /// Any old file is deleted so the existence check below can only find the new capture.
        /// After capturing, the screen fades and the file is polled once per real-time second.
        /// After 5 tries the frame backs out, but the code goes on to load from the path anyway.
        /// </summary>
        private IEnumerator C_TakeScreenshot(Action<string> callback)
        {
            string filename = "Screenshot.png";
            string filepath = Path.Combine(Application.persistentDataPath, filename);

            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            Application.CaptureScreenshot(filename);
            yield return null;
            StartCoroutine(UI.instance.C_FadeScreen(true));
            yield return null;

            int wait = 0;
            while (File.Exists(filepath) == false)
            {
                yield return StartCoroutine(UI.instance.WaitForSecondsRealTime(1f));
                wait++;

                if (wait >= 5)
                {
                    UI.instance.currentFrame.Back();
                    break;
                }
            }

            int maxWidth = 1024;
            WWW www = new WWW("file:///" + filepath);
            yield return www;
            Texture2D tex = www.texture;

            // Wide captures are scaled to 1024 pixels wide, keeping the aspect ratio, and saved
            // back to the same path. For example, 2048x1536 becomes 1024x768.
            if (tex.width > maxWidth)
            {
                int newHeight = (int)(maxWidth * 1.0f / tex.width * tex.height);

                Debug.Log(string.Format("newWidth: {0}, newHeight: {1}",
                    maxWidth,
                    newHeight));

                Debug.Log(filepath);
                TextureScale.Bilinear(tex, maxWidth, newHeight);
                byte[] bytes = tex.EncodeToPNG();
                File.WriteAllBytes(filepath, bytes);
            }

            // With no callback the screenshot frame just closes. The fade is lifted either way.
            if (callback != null)
            {
                callback(filepath);
            }
            else
            {
                UI.instance.currentFrame.Back();
            }
            StartCoroutine(UI.instance.C_FadeScreen(false));
        }

        public static void FireNext()
        {
            if (pressNext != null)
            {
                pressNext(UI.instance.currentFrameInfo);
            }
        }

        public static void FireBack()
        {
            if (pressBack != null)
            {
                pressBack(UI.instance.currentFrameInfo);
            }
        }

        public static void FireExit()
        {
            if (pressExit != null)
            {
                pressExit();
            }
        }

        /// <summary>
        /// Logs out, applies the offline profile, warns the player, and opens the offline package
        /// frame on "_Main" after the warning closes.
        /// </summary>
        public void EnterOfflineMode()
        {
            GameServer.Logout();
            Config.ApplyOfflineProfile();
            UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("offlineMode_warning"), () => UI.instance.LoadSceneAndShow("_Main", _packagesFrameOffline), true);
        }

        /// <summary>
        /// The positive answer retries through onRetry and the negative one switches to offline
        /// mode.
        /// </summary>
        public void SuggestOfflineMode(Action onRetry)
        {
            UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("noInternetConnection"), retry => 
            {
                if (retry)
                {
                    onRetry();
                }
                else
                {
                    instance.EnterOfflineMode();
                }
            }, true, LanguageUtils.Localize("tryAgain"), LanguageUtils.Localize("offlineMode_playOffline"));
        }

        /// <summary>
        /// Static flag that CheckSuggestUnlockLevel sets from its shop branch.
        /// </summary>
        public static bool needSuggestUnlock { get; set; }

        /// <summary>
        /// Offers to unlock the next level, free or for its unlock price, the price LevelUnlock
        /// charges. onUnlocked(true) fires only after the server unlocks. Going to the shop
        /// sets needSuggestUnlock without calling onUnlocked, and declining calls
        /// onUnlocked(false).
        /// </summary>
        public static void CheckSuggestUnlockLevel(Action<bool> onUnlocked)
        {
            // Free help: the message must be dismissed before the free unlock request for the next
            // level is sent.
            if (Ride.selectedLevel.NeedFreeHelp())
            {
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("UnlockLevels_forFree"), () => 
                {
                    GameServer.LevelUnlock(Ride.selectedLevel.nextLevel, true, () => onUnlocked(true));
                });
            }
            else if (Ride.selectedLevel.NeedPaidHelp())
            {
                // Paid help: the price is the next level's unlock price. A coin or fame shortage
                // runs through CheckMoney's prompt.
                var cost = Ride.selectedLevel.nextLevel.unlockPrice;
                UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("UnlockLevels_forPrice", cost), wantUnlock => 
                {
                    if (wantUnlock)
                    {
                        instance.CheckMoney(cost, 
                            () => 
                            {
                                GameServer.LevelUnlock(Ride.selectedLevel.nextLevel, false, () => onUnlocked(true));
                            }, () => 
                            {
                                needSuggestUnlock = true;
                            }, () => 
                            {
                                onUnlocked(false);
                            });
                    }
                    else
                    {
                        onUnlocked(false);
                    }
                });
            }
            else
            {
                onUnlocked(false);
            }
        }

        /// <summary>
        /// The opponent is stored statically before the creator frame opens so the frame can read
        /// it.
        /// </summary>
        public void ShowKnockoutCreator(LeaderboardItem opponent)
        {
            UIKnockoutsCreator.opponent = opponent;
            _knockoutCreator.Show(null);
        }
    }
}
