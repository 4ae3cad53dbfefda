/*
 * Listens for ride, checkpoint, login, purchase and UI-frame events and turns each into labelled
 * analytics events. It sends them either by broadcasting GAEvent objects on Messenger channels or
 * by calling the Google Analytics, GameAnalytics, Flurry, Appsee, Facebook and AppsFlyer service
 * classes directly. OnEnable subscribes the handlers and OnDisable removes them. Start counts the
 * session, starts the launch timer and reports session milestones. Ride handlers store
 * AnalyticsAction snapshots and counters in Registry.settings, and the purchase and shop-spend
 * methods read them back to report what the player did before buying. Static members that touch
 * the inspector arrays go through _instance, which Awake sets, so they need an enabled helper in
 * the scene.
 */
using System;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.Json;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using UnityEngine;

namespace Vellatix.Analytics
{
	/// <summary>
	/// Inspector-configured component. Awake stores it as the static _instance, and static methods
	/// such as SpendCoinsInShop, UpdatePlayerPosition and DoSponsorAction read its serialized
	/// arrays through that reference.
	/// </summary>
	public class AnalyticsHelper : MonoBehaviour 
	{
		#region Unity fields
		// data for analytics
		[SerializeField] private PackageAction[] _packageActions;
		/// <summary>
		/// Package whose levels get "First time: Depot_N" events in OnRideStarted. The levels
		/// already ridden are remembered in the ridedLevels JSON string.
		/// </summary>
		[SerializeField] private TrialXtreme.Package _depotPackage;
		/// <summary>
		/// Frames that GetLastFrameBeforeShop may return, and the set a bike upgrade's previous
		/// frame must belong to before per-part upgrade events are sent.
		/// </summary>
		[SerializeField] private FrameName[] frames;
		/// <summary>
		/// Purchased items are tested against _inappSet1, then _inappSet2, then _inappWorlds, and
		/// only the first set containing the item picks the Flurry "IAP success" event.
		/// </summary>
		[SerializeField] private InappItem[] _inappSet1;
		[SerializeField] private InappItem[] _inappSet2;
		[SerializeField] private InappItem[] _inappWorlds;
		/// <summary>
		/// The starter pack is left out of the first-regular-purchase branch of OnIAPSuccess and
		/// gets its own StartingPack event.
		/// </summary>
		[SerializeField] private InappItem _starterPack;
		/// <summary>
		/// Maps character part types to customization actions. SpendCoinsInShop scans every pair
		/// without breaking, so if a type is listed twice the later pair wins.
		/// </summary>
		[SerializeField] private PartTypeName[] _partTypes;
		/// <summary>
		/// Parts in this shop category are reported as prestige purchases; parts in any other
		/// category are reported as skins or by their _partTypes mapping.
		/// </summary>
		[SerializeField] private TrialXtreme.CharacterShopCategory _partCaterory;
		/// <summary>
		/// Used by OnPostShow to start an Appsee screen when the matching frame is shown.
		/// _rideFrame and _mainMenu also decide where a bike-shop visit or an upgrade came from.
		/// </summary>
		[SerializeField] private FrameName _rideFrame;
		[SerializeField] private FrameName _mainMenu;
		[SerializeField] private FrameName _duelsFrame;
		[SerializeField] private FrameName _tournamentFrame;
		[SerializeField] private FrameName _bikeShopFrame;
		[SerializeField] private FrameName _customizationShopFrame;
		/// <summary>
		/// ConnectToSocial walks the UI history from newest to oldest and reports the name of the
		/// first frame found in this list.
		/// </summary>
		[SerializeField] private FrameName[] _socialConnectFromFrames;
		/// <summary>
		/// Session-count thresholds. CheckSessions reports at most one per launch: the first
		/// threshold, in array order, that the session count has reached and that is above the last
		/// one logged.
		/// </summary>
		[SerializeField] private int[] _sessionsForLogging;
		/// <summary>
		/// Once sessionCount exceeds this value, every launch reports "Start session N+" and the
		/// threshold list is no longer consulted.
		/// </summary>
		[SerializeField] private int _maxSessions;
		/// <summary>
		/// Play-time thresholds in minutes, checked on each application pause. At most one is
		/// reported per pause, in array order.
		/// </summary>
		[SerializeField] private int[] _minutesForLogging;
		[SerializeField] private FrameName[] _framesForFacebook;
		/// <summary>
		/// Ride-progress thresholds compared against the player position in UpdatePlayerPosition.
		/// Each one fires at most once per ride.
		/// </summary>
		[SerializeField] private float[] _progressPercents;
		/// <summary>
		/// Maps level packages to the sponsorship action that DoSponsorAction reports.
		/// </summary>
		[SerializeField] private SponsorLevelPack[] _sponsorLevelPacks;
		#endregion

		/// <summary>
		/// Set in Awake. Static methods that read inspector data dereference it without a null
		/// check.
		/// </summary>
		private static AnalyticsHelper _instance;

		/// <summary>
		/// Start times, in Time.time seconds, keyed by timer name. Held in memory only, so timers
		/// do not survive a restart.
		/// </summary>
		private static Dictionary<string, float> times = new Dictionary<string, float>();
		/// <summary>
		/// History of shown frames, appended in OnPostShow. This class never removes entries, so
		/// the newest frame is always last.
		/// </summary>
		private static List<UIFrameInfo> _uiStack = new List<UIFrameInfo>();
		/// <summary>
		/// When set, ConnectToSocial uses it as the "connect from" label instead of searching the
		/// UI history, then sets it back to null.
		/// </summary>
		public static string frameFromConnectToFB;

		public static string DONNAS_QUESTION_FB_PLAY_WITH_FRIENDS_POPUP = "Donna's question 'Play With Friends' popup";
		public static string DONNAS_QUESTION_FB_INVITE_FRIENDS_POPUP = "Donna's question 'Invite Friends' popup";
		public static string FB_MAIN_MENU = "Main Menu";
		public static string FB_FROM_PROFILE = "Settings";
		/// <summary>
		/// Display names for social login states. The key format is lower-case
		/// "facebook:twitter:google" booleans, the same format OnIAPSuccess builds for its
		/// SuccessSocial label.
		/// </summary>
		public static Dictionary<string, string> labelsForSocialLogged = new Dictionary<string, string>()
		{
			{"true:true:true", "FB & Twitter & G+"},
			{"true:true:false", "FB & Twitter"},
			{"true:false:false", "FB"},
			{"false:true:false", "Twitter"},
			{"false:false:true", "G+"},
			{"true:false:true", "FB & G+"},
			{"false:true:true", "Twitter & G+"},
			{"false:false:false", "Not Connected"}
		};

		/// <summary>
		/// Counted in memory only, so it restarts at zero each launch. Purchases handled by the
		/// first-regular-purchase branch of OnIAPSuccess do not increase it.
		/// </summary>
		public static int iapNumberPerSession = 0;
		/// <summary>
		/// Backing field of trackItems. It is not persisted and defaults to false.
		/// </summary>
		private static bool _trackItems = false;
		
		//Helpers
		#region
		public static void FireGoogleAnalyticEvent(GAEvent e)
		{
			// The short overload does not forward the event to GameAnalytics.
			FireGoogleAnalyticEvent(e, false);
		}
		
		public static void FireGoogleAnalyticEvent(GAEvent e, bool toGameAnalytics)
		{
			// Delivery happens through whatever listener is registered on the Messenger channel
			// keyed by GoogleAnalyticsService.EventType.
			Messenger.Invoke(GoogleAnalyticsService.EventType.GoogleAnalyticsEvent, e);

			if (toGameAnalytics)
			{
				FireGameAnalyticsEvent(e);
			}
		}
		
		/// <summary>
		/// Passes loose values straight to GoogleAnalyticsService.Event. ClickEvent, TestDrive and
		/// DailyReward use this form with category, action, label and an optional value.
		/// </summary>
		public static void FireGoogleAnalyticEvent(params object[] args)
		{
			GoogleAnalyticsService.Event(args);
		}
		
		public static void FireFlurryEvent(GAEvent e)
		{
			Messenger.Invoke(FlurryService.EventType.FlurryEvent, e);
		}

		public static void FireFlurryEvent(string eventString, string eventLabel, object eventValue)
		{
			// ToString is called on eventValue, so it must not be null. Callers with no meaningful
			// value pass -1.
			FlurryService.Event(eventString, eventLabel, eventValue.ToString());
		}

		public static void FireFlurryEvent(string eventString, Dictionary<string, string> args)
		{
			FlurryService.Event(eventString, args);
		}

		public static void FireFlurryEvent(string eventString)
		{
			FlurryService.Event(eventString);
		}

		public static void FireFlurryEvent(string eventString, string label)
		{
			// Wraps the label in a one-entry parameter dictionary under the key "label".
			FlurryService.Event(eventString, new Dictionary<string, string>(){{"label", label}});
		}

		public static void FireGameAnalyticsEvent(GAEvent e)
		{
			Messenger.Invoke(GameAnalyticsService.EventType.GameAnalyticsEvent, e);
		}
		/// <summary>
		/// The parameters are passed on unchanged. Several callers append a trailing null as the
		/// final parameter.
		/// </summary>
		public static void FireGameAnalyticsEvent(params string[] eventParams)
		{
			GameAnalyticsService.SendCustomEvent(eventParams);
		}
		public static void FireAppSeeEvent(string eventName)
		{
			Messenger.Invoke(AppseeService.EventType.AppSeeEventSimple, eventName);
		}
		public static void FireFacebookEvent(GAFacebook e)
		{
			// The Facebook event is broadcast as a GAEvent, so listeners must be registered for
			// the GAEvent type on that channel.
			Messenger.Invoke<GAEvent>(FacebookService.EventType.FacebookEvent, e);
		}
		#endregion

		//Unity Event Functions
		#region
		void Awake()
		{
			_instance = this;
		}
		
		void Start()
		{
			// sessionCount is persisted in Registry.settings, so this counts launches across runs.
			// It must be incremented before CheckSessions reads it.
			sessionCount++;

			// The start time stays in times until StopTimer is called with the same key.
			StartTimer("Game launch");

			CheckSessions();
		}
		
		void OnEnable()
		{
			// Each subscription here is paired with a removal in OnDisable. A handler added here
			// without its removal would keep firing after the component is disabled.
			Messenger.AddListener<bool>(TrialXtreme.Gui.UIHelper.EventType.NoMoneyGoToShop, OnNoMoneyGoToShop);
			Messenger.AddListener<UnityException>(TrialXtreme.Gui.UILogin.EventType.Login, OnLogin);
			Ride.rideCreated += OnRideCreated;
			Ride.rideStarted += OnRideStarted;
			Ride.rideFinished += OnRideFinished;
			Ride.rideFailed += OnRideFailed;
			Messenger.AddListener<InappItem>(Billing.EventType.Success, OnIAPSuccess);
			Messenger.AddListener<InappItem>(Billing.EventType.Fail, OnIAPFail);
			Messenger.AddListener<InappItem>(Billing.EventType.Cancel, OnIAPCancel);
			RideCheckpoint.enter += OnEnter;
			UIFrameInfo.afterShow += OnPostShow;
			Messenger.AddListener<int>(FinishReportAction.ContestReported, OnContestReported);
			// Starting point for the play time that OnApplicationPause and the first-time duel and
			// tournament reports add to totalPlayTime.
			startTime = Time.time;
			Messenger.AddListener<LevelInfo>(LevelInfo.LevelActionEnum.TimesStartedChanged, OnLevelDuelStartedCountChanged);
		}

		void OnDisable()
		{
			Messenger.RemoveListener<bool>(TrialXtreme.Gui.UIHelper.EventType.NoMoneyGoToShop, OnNoMoneyGoToShop);
			Messenger.RemoveListener<UnityException>(TrialXtreme.Gui.UILogin.EventType.Login, OnLogin);
			Ride.rideCreated -= OnRideCreated;
			Ride.rideStarted -= OnRideStarted;
			Ride.rideFinished -= OnRideFinished;
			Ride.rideFailed -= OnRideFailed;
			Messenger.RemoveListener<InappItem>(Billing.EventType.Success, OnIAPSuccess);
			Messenger.RemoveListener<InappItem>(Billing.EventType.Fail, OnIAPFail);
			Messenger.RemoveListener<InappItem>(Billing.EventType.Cancel, OnIAPCancel);
			RideCheckpoint.enter -= OnEnter;
			UIFrameInfo.afterShow -= OnPostShow;
			Messenger.RemoveListener<int>(FinishReportAction.ContestReported, OnContestReported);
			Messenger.RemoveListener<LevelInfo>(LevelInfo.LevelActionEnum.TimesStartedChanged, OnLevelDuelStartedCountChanged);
		}

		#endregion

		#region UI screens
		/// <summary>
		/// Records every shown frame, then starts an Appsee screen for the duels, tournament,
		/// customization and bike shop frames.
		/// </summary>
		private void OnPostShow(UIFrameInfo frame)
		{
			_uiStack.Add(frame);
			if (frame == _duelsFrame.frame)
			{
				AppseeService.StartScreen(_duelsFrame.name);
			}
			else if (frame == _tournamentFrame.frame)
			{
				AppseeService.StartScreen(_tournamentFrame.name);
			}
			else if (frame == _customizationShopFrame.frame)
			{
				AppseeService.StartScreen(_customizationShopFrame.name);
			}
			else if (frame == _customizationShopFrame.frame)
			{
				AppseeService.StartScreen(_customizationShopFrame.name);
			}
			else if (frame == _bikeShopFrame.frame)
			{
				// The bike shop frame was just appended at Count - 1, so Count - 2 is the frame
				// shown immediately before it. Only arrivals from the main menu or the ride frame
				// start a screen.
				if (_uiStack[_uiStack.Count - 2] == _mainMenu.frame)
				{
					AppseeService.StartScreen(string.Format("{0} from {1}", _bikeShopFrame.name, _mainMenu.name));
				}
				else if (_uiStack[_uiStack.Count - 2] == _rideFrame.frame)
				{
					AppseeService.StartScreen(string.Format("{0} from {1}", _bikeShopFrame.name, _rideFrame.name));
				}
			}
		}
		#endregion

		#region race results
		/// <summary>
		/// In the tutorial ride, a ghost is present only in the second race. The checkpoint
		/// therefore sends tutorial step 9 or step 4, each at most once per persisted key.
		/// </summary>
		private void OnEnter(RideCheckpoint checkpoint)
		{
			if (Ride.concreteRide is TrialXtreme.TutorialRide)
			{
				if (Ride.concreteRide.ghost != null)
				{
					CheckTutorialKeyAndSendEvent("9", "9 Get to checkpoint in second race");
				}
				else
				{
					CheckTutorialKeyAndSendEvent("4", "4 Get to checkpoint in first race");
				}
			}
		}

		private void OnNoMoneyGoToShop(bool proceed)
		{
		}
		
		/// <summary>
		/// Runs on each login notification. It reports long absences, updates the stored login
		/// time, then looks for levels the player has been stuck on for a week.
		/// </summary>
		private void OnLogin(Exception e)
		{
			if (TrialXtreme.Config.needShowTutorial)
			{
				CheckTutorialKeyAndSendEvent("1", "1 Connect to network on game start");
			}

			// lastLoginTime reads as DateTime.MaxValue when nothing positive is stored. The
			// difference is then negative, so neither absence threshold below can fire.
			TimeSpan timePassedFromLastLogin = DateTime.Now - lastLoginTime;
			int numberOfLevelsCompleted = 0;
			foreach(var level in Assets.GetItems<TrialXtreme.LevelInfo>())
			{
				numberOfLevelsCompleted += level.isCompleted ? 1 : 0;
			}
			// Needs both an absence of 14 days or more and fewer than 5 finished races in total. A
			// 14-day absence also passes the 7-day check below, so such a login sends both
			// reports.
			if(timePassedFromLastLogin.TotalDays >= 14 && racesCounter < 5)
			{
				//{ facebook analytics
				FacebookService.SendSimpleEvent("Users that played less than 5 levels and haven’t opened the game for at least 2 weeks");
				//} facebook analytics
			}
			string loginEvent = null;
			// Any absence of 7 days or more sends the same "Leave Game" report, whatever its
			// length.
			if(timePassedFromLastLogin.TotalDays >= 7)
			{
				loginEvent = "coins of users that left for a week";
			}
			if(!string.IsNullOrEmpty(loginEvent))
			{
				// Coins are sent as a bucket string from UserCoinsToString rather than as the
				// exact amount.
				FireGameAnalyticsEvent("Leave Game", loginEvent, "Session Count: " + sessionCount
				                       , "Last Action: " + (lastRide == null ? string.Empty : lastRide.rideType.ToString())
				                       , "Coins: " + UserCoinsToString(TrialXtreme.Config.coins)
				                       , "Completed Levels: " + numberOfLevelsCompleted
				                       , null);
				FireFlurryEvent(loginEvent, new Dictionary<string, string>()
				                {
									{"Session Count", sessionCount.ToString()},
									{"Last Action", lastRide == null ? string.Empty : lastRide.rideType.ToString()},
									{"Coins", UserCoinsToString(TrialXtreme.Config.coins)},
									{"Completed Levels", numberOfLevelsCompleted.ToString()}
				                }
				                );
			}
			// Stored only after the comparison, so the next login measures from this one.
			lastLoginTime = DateTime.Now;
			CheckHardLevels();
		}

		private void OnRideCreated(Ride ride)
		{
			// A fresh array per ride lets each progress threshold fire again in the new ride. Its
			// length always matches _progressPercents.
			_finishedProgress = new bool[_progressPercents.Length];
		}

		/// <summary>
		/// Example: thresholds {1,3,5}, last logged 1 and sessionCount 6. Threshold 3 is reported
		/// and stored, and 5 waits for the next launch, because the loop returns after the first
		/// match.
		/// </summary>
		private void CheckSessions()
		{
			if (sessionCount > _maxSessions)
			{
				FireGoogleAnalyticEvent(new GASessions() { action = GASessions.ActionType.Count, label = "Start session " + _maxSessions + "+" }, toGameAnalytics: true);
				return;
			}
			foreach(var session in _sessionsForLogging)
			{
				if (sessionCount >= session && session > lastLoggedSessionCount)
				{
					lastLoggedSessionCount = session;
					FireGoogleAnalyticEvent(new GASessions() { action = GASessions.ActionType.Count, label = "Start session " + session }, toGameAnalytics: true);
					return;
				}
			}
		}

		/// <summary>
		/// Only the pause transition is handled. Resuming does nothing here.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				totalPlayTime += Time.time - startTime;
				// The float total is cast to int before the integer division. For example, 150.7
				// seconds becomes 150, which gives 2 minutes.
				int minutes = (int)totalPlayTime / 60;
				foreach(var minutesForLogging in _minutesForLogging)
				{
					if(minutes >= minutesForLogging && minutesForLogging > lastLoggedMinutes)
					{
						lastLoggedMinutes = minutesForLogging;
						string label = string.Empty;
						// Thresholds of 60 minutes or more are labelled in whole hours by integer
						// division: 120 gives "2 H" and 90 gives "1 H". Smaller thresholds are
						// labelled as minutes, for example "30 M".
						if(minutesForLogging >= 60)
						{
							label = minutesForLogging / 60 + " H";
						}
						else label = minutesForLogging + " M";
						FireGameAnalyticsEvent(new GASessions() { action = GASessions.ActionType.GameplayLength, label = label });

						FireFlurryEvent("Play for " + label);
						// Stops after the first newly reached threshold, so a long pause reports
						// one threshold and the next pause reports the following one.
						break;
					}
				}
			}
		}

		private void OnApplicationQuit()
		{
		}

		private void OnRideStarted(Ride ride)
		{
			// Saved so that OnRideFinished can read the duel's Knockout from the context that was
			// active when the ride started.
			lastContext = Ride.context;
			if(Ride.concreteRide is TrialXtreme.TutorialRide && Ride.concreteRide.ghost != null)
			{
				CheckTutorialKeyAndSendEvent("8", "8 Start tutorial 2nd race");
			}
			// 1-based position of the level in its package. If the level is not found, the index
			// ends up equal to the package's level count.
			int levelIndex = 0;
			foreach(var level in ride.level.package.levels)
			{
				levelIndex++;
				if(level == ride.level)
				{
					break;
				}
			}
			GAGameplay e = new GAGameplay() { action = GAGameplay.ActionType.Depot };
			// For depot rides, ridedLevels holds JSON that maps the package name to a list of keys
			// such as "Depot_3". A key missing from the list marks the first ride of that level.
			if(ride.level.package == _depotPackage)
			{
				JsonHash jsonObject= null;
				string json = ridedLevels;
				if(string.IsNullOrEmpty(json))
				{
					jsonObject = new JsonHash();
				}
				else jsonObject = JsonHash.FromString(json);
				if(jsonObject == null)
				{
					jsonObject = new JsonHash();
				}
				object value = jsonObject.ContainsKey(_depotPackage.name) ? jsonObject[_depotPackage.name] : null;
				string key = GAGameplay.ActionType.Depot + "_" + levelIndex;
				// A stored value that is neither a list nor null leaves the label empty, so no
				// first-time event is sent. The JSON is still written back below.
				if (value != null && value is List<object>)
				{
					List<object> levelsWashed = (List<object>)value;
					if(!levelsWashed.Contains(key))
					{
						e.label = "First time: " + key;
						levelsWashed.Add(key);
						jsonObject[ride.level.package.name] = levelsWashed;
					}
				}
				else if (value == null)
				{
					e.label = "First time: " + key;
					List<object> levelsWashed = new List<object>();
					levelsWashed.Add(key);
					jsonObject[ride.level.package.name] = levelsWashed;
				}
				// Written back on every depot ride, whether or not a key was added.
				ridedLevels = jsonObject.ToString();
			}
			if(!string.IsNullOrEmpty(e.label))
			{
				FireGoogleAnalyticEvent(e, toGameAnalytics: true);
			}

			var currentLevel = ride.level;
			lastLevelBeforeBuy = currentLevel.name;
			// GetEventByRideContext decides the race type from Ride.context. GARegularRace covers
			// Score and its subclass Score2.
			GARace raceEvent = GetEventByRideContext(Ride.context);
			// Every configured pair whose package matches fires a start event. Level 2 in a
			// regular race, Score2 race or practice is labelled "2_Start_Regular", and in a duel
			// or tournament "2_Start".
			foreach(var pair in _packageActions)
			{
				if(pair.package == ride.level.package)
				{
					e = new GAGameplay() { action = pair.action };
					if(raceEvent is GARegularRace || Ride.context is Score2 || raceEvent is GAPractice)
					{
						e.label = levelIndex + "_Start_Regular";
					}
					else e.label = levelIndex + "_Start";
					FireGoogleAnalyticEvent(e);
					FireGameAnalyticsEvent(e);
				}
			}
			lastActionBeforeBuy = raceEvent.category;

			// The flag is set by a coins-only purchase and cleared here. The first ride start or
			// shop spend after that purchase is reported as the action taken after buying.
			if(boughtedForActions)
			{
				boughtedForActions = false;
				// The value is the purchase price rounded up, for example 4.99 becomes 5.
				GAActionAfterIAPNew iapAction = new GAActionAfterIAPNew() { action = GAActionAfterIAPNew.ActionType.Gameplay, value = (int)Mathf.Ceil(lastIAPPrice) };
				// A plain Score race satisfies this check but gets no label. Only Score2 races
				// choose between "Race with friend" (bet 0) and "Race for coins".
				if(raceEvent is GARegularRace || Ride.context is Score2)
				{
					if(Ride.context is Score2)
					{
						Score2 score2 = Ride.context as Score2;
						if(score2.bet == 0)
						{
							iapAction.label = "Race with friend";
						}
						else
						{
							iapAction.label = "Race for coins";
							FlurryService.Event("Race for coins after IAP", currentLevel.name, lastIAPPrice.ToString());
						}
					}
				}
				else if(raceEvent is GAPractice)
				{
					iapAction.label = "Practice";
				}
				else if(raceEvent is GADuel)
				{
					iapAction.label = "Duel";
					FlurryService.Event("Start duel after IAP", (Ride.context as Knockout).bet.ToString(), lastIAPPrice.ToString());

				}
				else if(raceEvent is GATournament)
				{
					iapAction.label = "Tournament";
					FlurryService.Event("Race tournament after IAP", UIHelper.ContextAsContest(Ride.context).title, lastIAPPrice.ToString());
				}
				GameAnalyticsService.SendCustomEvent(iapAction.category, iapAction.action.ToString(), iapAction.label, lastIAPProductName, lastIAPPrice.ToString());
				FireGoogleAnalyticEvent(iapAction, toGameAnalytics: true);
			}

			// When the adsDisable profile flag is set, the paying-user subclass is used, so the
			// same spend is reported under that type.
			GACoinsSpendings cs = Profile.GetBool("adsDisable", null) ? new GACoinsSpendingsForPaying() : new GACoinsSpendings();
			cs.action = GACoinsSpendings.ActionType.CoinSpendings;
			string bike = string.Empty;

			if(Ride.context is Score2)
			{
				var score2 = Ride.context as Score2;
				if(score2.bet > 0)
				{
					cs.label = "Race for Cash";
					// Integer division: a 1000-coin bet reports 500, and an odd bet of 999 reports
					// 499.
					cs.value = score2.bet / 2;
					bike = ride.level.package.name;
				}
			}
			else if(Ride.context is Knockout)
			{
				var knockout = Ride.context as Knockout;
				cs.label = "Duel";
				cs.value = knockout.bet;
				bike = ride.level.package.name;
				FireFlurryEvent("Race Duel", new Dictionary<string, string>(){{"bet", knockout.bet.ToString()},
					{"level", bike}});
				AnalyticsAction a = lastRide;
				if(a != null && a.rideType == AnalyticsAction.RideType.Duel)
				{
					GADuel duel = new GADuel() { action = GADuel.ActionType.Duels, value = a.sum };
					if(a.result == AnalyticsAction.Result.Lose)
					{
						duel.label = "Start duel right after losing";
					}
					else if(a.result == AnalyticsAction.Result.Win)
					{
						duel.label = "Start duel right after winning";
					}
					FireGoogleAnalyticEvent(duel);
					FireGameAnalyticsEvent(duel);
				}
				// raceResults.Count / 2 rounded up. Counts 0, 2 and 3 give 0, 1 and 2 finished
				// races, labelled "Start race 1", "Start race 2" and "Start race 3".
				int finishedRaces = (int)Mathf.Ceil(knockout.raceResults.Count * 1f / 2);
				FireGoogleAnalyticEvent(new GADuel() { action = GADuel.ActionType.Start, label = "Start race " + (finishedRaces + 1) } );
			}
			else if (UIHelper.ContextIsContest(Ride.context))
			{
				var contest = UIHelper.ContextAsContest(Ride.context);
				if(contest.bet > 0)
				{
					cs.label = "Tournament";
					cs.value = contest.bet;
					bike = TrialXtreme.Config.moto.name;
				}
			}
			// Spending is reported only when a label and a bike were both set. Free Score2 races
			// and free tournaments send nothing.
			if(!string.IsNullOrEmpty(cs.label) && !string.IsNullOrEmpty(bike))
			{
				FireGoogleAnalyticEvent(cs);
				GameAnalyticsService.SendCustomEvent(cs.category, cs.action.ToString(), cs.label, bike, cs.value.ToString());
				FireFlurryEvent(cs.category, cs.label, cs.value);
			}

			// More than three stored sessions counts as a veteran. The coin-spending label, which
			// may be null, is attached as an extra parameter.
			if(sessionCount > 3)
			{
				e = new GAGameplay() { action = GAGameplay.ActionType.Gameplay, label = "Veteran user start game" };
				FireGameAnalyticsEvent(e.category, e.action.ToString(), e.label, cs.label, null);
			}

			// Tracks repeated play of the same tournament through the persisted lastTournamentId,
			// sameTournamentCounter and tournamentRank values.
			if (UIHelper.ContextIsContest(Ride.context))
			{
				var contest = UIHelper.ContextAsContest(Ride.context);
				if(lastTournamentId == contest.id)
				{
					sameTournamentCounter++;
				}

				// The bike label is sent only when the contest names a bike. The scope label is
				// "global" when countries is null and "local" otherwise.
				GATournament tournyEvent = new GATournament() { action = GATournament.ActionType.Types, label = contest.bike == null ? null : "Play tournament for " + contest.bike, value = contest.bet };
				if(!string.IsNullOrEmpty(tournyEvent.label))
				{
					FireGoogleAnalyticEvent(tournyEvent);
					FireGameAnalyticsEvent(tournyEvent);
				}
				tournyEvent.label = string.Format("Play {0} tournament", contest.countries == null ? "global" : "local" );
				FireGoogleAnalyticEvent(tournyEvent);
				FireGameAnalyticsEvent(tournyEvent);
				if (contest.bet == 0)
				{
					tournyEvent.label = "Play tournament with entry fee = 0";
					FireGoogleAnalyticEvent(tournyEvent, toGameAnalytics: true);
				}
				tournyEvent.action = GATournament.ActionType.All;
				tournyEvent.label = string.Format("Play tournament_{0}_{1}", contest.title, contest.id);
				FireGoogleAnalyticEvent(tournyEvent);
				if (contest.id == lastTournamentId)
				{
					tournyEvent.action = GATournament.ActionType.Returning;
					// The label buckets the repeat count and the player's tournament experience.
					// For example, counter 6 and rank 2 give "Race same tournament 5 and above
					// times - New".
					tournyEvent.label = string.Format("Race same tournament {0} times - {1}", sameTournamentCounter > 4 ? "5 and above" : sameTournamentCounter.ToString(), tournamentRank > 3 ? "Veteran" : "New");
				}
				// Stored last, so the comparisons above always see the previous tournament's id.
				lastTournamentId = contest.id;
			}
		}
			
		/// <summary>
		/// racesCounter is persisted. The Facebook milestones use exact equality, so each fires
		/// once, when the count passes through 10 and 50.
		/// </summary>
		private void OnRideFinished(Ride ride)
		{
			racesCounter++;
			//{ facebook analytics
			if(racesCounter == 10)
			{
				FacebookService.SendSimpleEvent("User raced 10 races");
			}
			else if (racesCounter == 50)
			{
				FacebookService.SendSimpleEvent("Users that played 50 levels (including all)");
			}
			//} facebook analytics

			int levelIndex = 0;
			foreach(var level in ride.level.package.levels)
			{
				levelIndex++;
				if(level == ride.level)
				{
					break;
				}
			}
			// Victory maps to Win, while Defeat and Single both map to Lose. The same snapshot is
			// stored in four persisted slots that purchases and bike-shop spends read later.
			if (ride.state == Ride.State.Victory || ride.state == Ride.State.Defeat || ride.state == Ride.State.Single)
			{
				AnalyticsAction action = GetActionFromRide(ride, ride.state == Ride.State.Victory ? AnalyticsAction.Result.Win : AnalyticsAction.Result.Lose);
				actionBeforeIAP = action;
				actionBeforeUpgradeBike = action;
				actionBeforeBuyBike = action;
				lastRide = action;
			}
			GARace raceEvent = GetEventByRideContext(Ride.context);
			foreach(var pair in _packageActions)
			{
				if(pair.package == ride.level.package)
				{
					int objectivesCompleted = 0;
					foreach(var obj in ride.level.tasks)
					{
						objectivesCompleted += obj.isCompleted ? 1 : 0;
					}
					// The value is the number of completed tasks on the level. The label follows
					// the start label pattern, for example "3_Finish_Regular".
					GAGameplay packageEvent = new GAGameplay() { action = pair.action, value = objectivesCompleted };
					
					if(raceEvent is GARegularRace || Ride.context is Score2 || raceEvent is GAPractice)
					{
						packageEvent.label = levelIndex + "_Finish_Regular";
					}
					else packageEvent.label = levelIndex + "_Finish";
					FireGoogleAnalyticEvent(packageEvent);
					FireGameAnalyticsEvent(packageEvent);

				}
			}

			int numberOfLevelsCompleted = 0;
			foreach(var level in Assets.GetItems<TrialXtreme.LevelInfo>())
			{
				numberOfLevelsCompleted += level.isCompleted ? 1 : 0;
			}
			string firstTimePlay = null;
			// The package name is the label for every context. The action depends on the context
			// and stays at its default when none of the branches below matches.
			GAGameplay e = new GAGameplay() { label = ride.level.package.name };
			if (Ride.context == null)
			{
				e.action = GAGameplay.ActionType.Practice;
				firstTimePlay = "Practice";
			}
			else if(Ride.context is Score2)
			{
				Score2 s2 = Ride.context as Score2;
				// A bet of 0 means a friend race. Any other bet is a race for coins, which also
				// reports Win or Lose.
				if(s2.bet == 0)
				{
					e.action = GAGameplay.ActionType.VsFriend;
					firstTimePlay = "Vs Friend";
				}
				else
				{
					e.action = GAGameplay.ActionType.RaceForCache;
					firstTimePlay = "For Cache";
					FireAppSeeEvent("End race for 1000");
					GAGameplay resultEvent = new GAGameplay()
					{
						action = GAGameplay.ActionType.RaceForCache,
						label = ride.state == Ride.State.Victory ? "Win" : "Lose",
					};
					FireGoogleAnalyticEvent(resultEvent, toGameAnalytics: true);
				}
			}
			else if(UIHelper.ContextIsContest(Ride.context))
			{
				// Incremented before the checks, so a value of 1 marks the first finished
				// tournament race. Total play time is sent in whole minutes, including the current
				// run since startTime.
				tournamentCounter++;
				var contest = UIHelper.ContextAsContest(Ride.context);
				if(tournamentCounter == 1)
				{
					FlurryService.Event("Play Tournament for the first time", new Dictionary<string, string>()
					                    {{"session number", sessionCount.ToString()},
												{"number of completed levels", numberOfLevelsCompleted.ToString()},
												{"total time of play", ((int)(totalPlayTime + (Time.time - startTime)) / 60).ToString()},
												{"free tournamet", (contest.bet <= 0).ToString()},
												{"entry fee", contest.bet.ToString()}
					});
				}
				firstTimePlay = "Tournament";
				Debug.LogError("Tournament::::::::::::::::::COUNTER: " + tournamentCounter);
	
				// These Flurry milestones fire only at exactly 4 and 7 finished tournament races.
				if (tournamentCounter == 4)
				{
					FlurryService.Event("Finished tournament for 3 times");
				}
				else if (tournamentCounter == 7)
				{
					FlurryService.Event("Finished tournament for 6 times");
				}

				// Free and paid tournament finishes are counted separately. OnContestReported
				// later reads both counters.
				if (contest.bet == 0)
				{
					tournamentFreeCounter++;
					FireFlurryEvent("Race free tournaments", new Dictionary<string,string>(){{"Free Tournaments", tournamentFreeCounter.ToString()}});
				}
				else
				{
					tournamentPaidCounter++;
					FireFlurryEvent("Race paid tournaments", new Dictionary<string,string>(){{"Paid Tournaments", tournamentPaidCounter.ToString()}});
				}
			}
			else if (Ride.context is Knockout)
			{
				duelCounter++;
				firstTimePlay = "Duel";
				// Reads the Knockout saved at ride start, not the current Ride.context.
				Knockout knockout = lastContext as Knockout;
				int count = knockout.raceResults.Count;
				// remain divided by 60000, truncated to an int. For example, 150000 gives 2.
				GADuel duelEvent = new GADuel() { action = GADuel.ActionType.Timers, value = (int)(knockout.remain / (1000 * 60)) };
				if(duelCounter == 1)
				{
					// Excludes the current race, which racesCounter already includes.
					racesBefore1stDuel = racesCounter - 1;
					GADuel firstDuelEvent = new GADuel() { action = GADuel.ActionType.Duels, label = "First time" };
					FireGoogleAnalyticEvent(firstDuelEvent);
					FireFlurryEvent("Play Duel for the first time", new Dictionary<string, string>()
					                   {{"session number", sessionCount.ToString()},
										{"number of completed levels", numberOfLevelsCompleted.ToString()},
										{"total time of play", ((int)(totalPlayTime + (Time.time - startTime)) / 60).ToString()},
										{"amount", knockout.bet.ToString()},
										{"race result", (count == 0 ? "no opponent yet" : Ride.instance.distanceTime < knockout.raceResults[0] ? "win" : "lose")}});
				}
				if(duelCounter == 3)
				{
					FireFlurryEvent("Finished duel for 3 times", new Dictionary<string, string>()
					                   {{"number of races before 1st duel", racesBefore1stDuel.ToString()}});
				}
				else if(duelCounter == 6)
				{
					FireFlurryEvent("Finished duel for 6 times");
				}
				else if(duelCounter == 10)
				{
					//{ facebook analytics
					FacebookService.SendSimpleEvent("User that played 10 duels");
					//} facebook analytics
				}
				// Result counts 1, 3 and 5 label the waiting-time event. Any other count leaves
				// the label empty, so the event is not sent.
				if(count == 1)
				{
					duelEvent.label = "Time from user open duel until opponent found";
				}
				else if(count == 3)
				{
					duelEvent.label = "Time from user race 2nd race until opponent 2nd race";
				}
				else if(count == 5)
				{
					GADuel finishEvent = new GADuel() { action = GADuel.ActionType.Finish, label = "Finish race 3" };
					FireGoogleAnalyticEvent(finishEvent);
					duelEvent.label = "Time from user race 3rd race until opponent 3rd race";
				}
				if(count == 4 || count == 5)
				{
					FlurryService.Event("Player has completed 3 races of a duel");
				}
				if(!string.IsNullOrEmpty(duelEvent.label))
				{
					FireGoogleAnalyticEvent(duelEvent, toGameAnalytics: true);
				}
			}
			FireGameAnalyticsEvent(e);
			FireGoogleAnalyticEvent(e);
			if (UIHelper.ContextIsContest(Ride.context))
			{
				var contest = UIHelper.ContextAsContest(Ride.context);
				// Counts finished tournament races. OnRideStarted treats a rank above 3 as
				// "Veteran".
				tournamentRank++;
			}

			// Checked from the last step backwards so that one finish advances the chain by a
			// single step. In order: the first non-tutorial finish sets 13, the second sets 14,
			// and the third sends 15. Checking forward would send all three at once.
			if(GetTutorialKey("14"))
			{
				CheckTutorialKeyAndSendEvent("15", "15 Finish third race", firstTimePlay);
			}
			if(GetTutorialKey("13"))
			{
				CheckTutorialKeyAndSendEvent("14", "14 Finish second race", firstTimePlay);
			}
			if(!(Ride.concreteRide is TrialXtreme.TutorialRide))
			{
				CheckTutorialKeyAndSendEvent("13", "13 Finish first race", firstTimePlay);
			}
			if(Ride.concreteRide is TrialXtreme.TutorialRide)
			{
				if(Ride.concreteRide.ghost == null)
				{
					CheckTutorialKeyAndSendEvent("5", "5 Finish tutorial first race");
				}
				else
				{
					// Compares the player's time with the ghost's: a lower distanceTime is
					// reported as "Win".
					CheckTutorialKeyAndSendEvent("10", "10 Finish tutorial 2nd race", ride.distanceTime < Ride.concreteRide.ghost.time ? "Win" : "Lose");

				}
			}
			// A null firstTimePlay formats as an empty string. Typical keys are "Finish Duel", or
			// "Finish for payed Duel" when adsDisable is set.
			string finishFlurryKey = string.Format(Profile.GetBool("adsDisable", null) ? "Finish for payed {0}" : "Finish {0}", firstTimePlay);
			FireFlurryEvent(finishFlurryKey);
		}

		/// <summary>
		/// Reads Ride.context as a contest and relies on the tournament counters that
		/// OnRideFinished has already updated for this race.
		/// </summary>
		private void OnContestReported(int prize)
		{
			var contest = UIHelper.ContextAsContest(Ride.context);
			string prizeString = ContestPrizeToString(prize);
			// tournamentCounter is 1 only during the first finished tournament.
			if(tournamentCounter == 1)
			{
				FlurryService.Event("race first tournament - by prize", new Dictionary<string, string>()
				                    {{"prize", prizeString}});
			}
			if(contest.bet <= 0 && tournamentFreeCounter <= 1)
			{
				FlurryService.Event("race first tournament - free", new Dictionary<string, string>()
				                    {{"prize", prizeString}});
			}
			else if(contest.bet > 0)
			{
				if(tournamentPaidCounter <= 1)
				{
					FlurryService.Event("race first tournament - paid", new Dictionary<string, string>()
					                    {{"prize", prizeString}, {"entry fee", contest.bet.ToString()}});

				}
				else if(tournamentPaidCounter == 3)
				{
					FlurryService.Event("race 3 paid tournaments");
				}
			}

		}

		/// <summary>
		/// Lower bounds are inclusive. For example, 1999 gives "0-2000", 2000 gives "2000-5000" and
		/// 50000 gives "50K and above".
		/// </summary>
		private static string ContestPrizeToString(int prize)
		{
			return prize < 2000 ? "0-2000" :
				(prize >= 2000 && prize < 5000 ? "2000-5000" :
				(prize >= 5000 && prize < 10000 ? "5K-10K" :
				(prize >= 10000 && prize < 20000 ? "10K-20K" :
				(prize >= 20000 && prize < 50000 ? "20K-50K" : "50K and above"))));
		}

		/// <summary>
		/// Upper bounds are inclusive. For example, 2000 gives "0-2K", 2001 gives "2.001-5K" and
		/// 500001 gives "500,001 + ".
		/// </summary>
		private static string UserCoinsToString(int coins)
		{
			return coins <= 2000 ? "0-2K" : 
				(coins > 2000 && coins <= 5000 ? "2.001-5K" : 
					(coins > 5000 && coins <= 10000 ? "5001-10K" : 
						(coins > 10000 && coins <= 50000 ? "10,001-50K" : 
							(coins > 50000 && coins <= 100000 ? "50,001-100K" : 
								(coins > 100000 && coins <= 200000 ? "100,001-200K" : 
									(coins > 200000 && coins <= 500000 ? "200,001-500K" : "500,001 + "))))));
		}
		
		/// <summary>
		/// Every crash is reported with the ride's fail count. Tutorial crashes are also counted
		/// per race in persisted counters, and a LocalGhost context marks the second tutorial race.
		/// </summary>
		private void OnRideFailed(Ride ride)
		{
			GAGameplay e = new GAGameplay() { action = GAGameplay.ActionType.Crashes, label = ride.level.name, value = ride.failsCount };
			FireGoogleAnalyticEvent(e);
			FireGameAnalyticsEvent(e);

			if(TrialXtreme.Config.needShowTutorial)
			{
				if(Ride.context is LocalGhost)
				{
					tutorialCrashesCount2Race++;
					string crashesCountString = string.Empty;
					// Counts 1 to 4 are reported as numbers, and any count of 5 or more shares one
					// label.
					if(tutorialCrashesCount2Race < 5)
					{
						crashesCountString = tutorialCrashesCount2Race.ToString();
					}
					else crashesCountString = "5 and above";
					TutorialEvent(string.Format("Crash {0} during tutorial 2nd race", crashesCountString));
				}
				else
				{
					tutorialCrashesCount1Race++;
					string crashesCountString = string.Empty;
					if(tutorialCrashesCount1Race < 5)
					{
						crashesCountString = tutorialCrashesCount1Race.ToString();
					}
					else crashesCountString = "5 and above";
					TutorialEvent(string.Format("Crash {0} during tutorial 1st race", crashesCountString));
				}
			}
		}
		#endregion

		#region actions with tournaments, races, duels
		/// <summary>
		/// Builds a snapshot of the finished ride. A plain Score context, or one matching no
		/// branch, keeps rideType at its default first member (RaceForCoins) and sum 0.
		/// </summary>
		private AnalyticsAction GetActionFromRide(Ride ride, AnalyticsAction.Result raceResult)
		{
			AnalyticsAction action = new AnalyticsAction();
			if(Ride.context != null)
			{
				if(Ride.context is Score)
				{
					if(Ride.context is Score2)
					{
						var score2 = Ride.context as Score2;
						if(score2.bet > 0)
						{
							action.rideType = AnalyticsAction.RideType.RaceForCoins;
							// Score2 derives from Score, so the cast is valid. A positive bet is
							// recorded as RaceForCoins and a zero bet as WithFriend.
							action.sum = ((Score)Ride.context).bet;
						}
						else
						{
							action.rideType = AnalyticsAction.RideType.WithFriend;
							action.sum = ((Score2)Ride.context).bet;
						}
					}
				}
				else if(Ride.context is Knockout)
				{
					action.rideType = AnalyticsAction.RideType.Duel;
					action.sum = ((Knockout)Ride.context).bet;
				}
				else if (UIHelper.ContextIsContest(Ride.context))
				{
					action.rideType = AnalyticsAction.RideType.Tournament;
					action.sum = UIHelper.ContextAsContest(Ride.context).bet;
				}
			}
			else
			{
				action.rideType = AnalyticsAction.RideType.Practice;
			}
			action.result = raceResult;
			action.levelName = ride.level.name;
			return action;
		}
		#endregion

		#region iap
		/// <summary>
		/// Sends most purchase analytics. The first regular (non-starter-pack) purchase takes a
		/// separate, shorter branch and returns early.
		/// </summary>
		private void OnIAPSuccess(InappItem item)
		{
			Debug.Log("      >>>>>>>>>>>>>>>      OnIAPSuccess " + item.name);
			// The purchase counts as a level (world) purchase when any of its items is a Package.
			bool levelsIAP = item.items != null && item.items.Length > 0 && ClrUnityUtils.Any(item.items, a => a is TrialXtreme.Package);
			if (levelsIAP)
			{
				var bl = boughtLevels;
				// No previously stored bought-level names means this is the first world purchase,
				// which gets its own Flurry event.
				if (ClrUnityUtils.Count(bl) > 0)
				{
				}
				else
				{
					TrialXtreme.Package level = ClrUnityUtils.First(ClrUnityUtils.Where(item.items, i => i is TrialXtreme.Package)) as TrialXtreme.Package;
					FireFlurryEvent("Buy a world for the first time", level.name);
				}
				// Appends the item name to the stored list.
				boughtLevels = new List<string>(bl) { item.name }.ToArray();
			}

			Dictionary<string, string> eventData = new Dictionary<string, string>() { { "Value", item.price.ToString() }, { "Product", item.name }, { "Session", sessionCount.ToString() } };
			var soffer = Shop.GetSpecialOffer(item);
			if (soffer != null && soffer.secondsRemain > 0) {
				FlurryService.Event("IAP special offer", new Dictionary<string, string>() { { "amount", soffer.newPrice.ToString() }, { "session number", sessionCount.ToString() } });
			}
			// isFirstRegularIAP is persisted, so this branch runs once per install. It skips
			// iapNumber and the general success events below, and clears the stored pre-purchase
			// action.
			if(!isFirstRegularIAP && item != _starterPack)
			{
				isFirstRegularIAP = true;
				FlurryService.Event("first_iap_noTuto", new Dictionary<string, string>() { { "Value", item.price.ToString() }});
				AnalyticsAction actionBeforeIAP = AnalyticsHelper.actionBeforeIAP;
				if(actionBeforeIAP != null)
				{
					GAActionBeforeIAPNew beforeIAPAction = new GAActionBeforeIAPNew() { action = GAActionBeforeIAPNew.ActionType.ActionBeforeIAP_No_Tutorial };
					if(actionBeforeIAP.rideType == AnalyticsAction.RideType.Tournament || actionBeforeIAP.rideType == AnalyticsAction.RideType.Practice)
					{
						beforeIAPAction.label = actionBeforeIAP.rideType.ToString();
					}
					else if(actionBeforeIAP.rideType == AnalyticsAction.RideType.Duel && actionBeforeIAP.result == AnalyticsAction.Result.Incomplete)
					{
						beforeIAPAction.label = "Race duel vs random";
					}
					else beforeIAPAction.label = string.Format("{0} {1}", actionBeforeIAP.result, actionBeforeIAP.rideType);
					if(actionBeforeIAP.rideType == AnalyticsAction.RideType.RaceForCoins)
					{
						FireFlurryEvent(string.Format("{0} {1}", actionBeforeIAP.result, actionBeforeIAP.rideType), actionBeforeIAP.levelName, item.price);
					}
					beforeIAPAction.value = (int)Mathf.Ceil(item.price);
					FireGoogleAnalyticEvent(beforeIAPAction);

					GameAnalyticsService.SendCustomEvent(beforeIAPAction.category, beforeIAPAction.action.ToString(), beforeIAPAction.label, item.name, item.price.ToString());
				}
				AnalyticsHelper.actionBeforeIAP = null;
				return;
			}
			// iapNum is the stored count plus one, so it numbers this purchase starting from 1
			// while the persisted counter advances.
			int nowIapNumber = iapNumber;
			iapNumber++;
			int iapNum = nowIapNumber;
			iapNum++;
			int perSession = iapNumberPerSession++;
			// Because of the early return above, the "First IAP" event fires for the first
			// purchase that reaches this point: a starter pack, or a regular purchase made after
			// the first one.
			if (iapNum == 1)
			{
				FireFlurryEvent("First IAP", eventData);
				GameAnalyticsService.SendCustomEvent("IAP", "FirstIAP", "First IAP", sessionCount.ToString(), item.price.ToString());
			}

			FireFacebookEvent(new GAFacebook()
			{
				action = GAFacebook.ActionType.fb_mobile_purchase,
				label = item.name,
				value = (int)Mathf.Ceil(item.price)
			});

			GAIAP iapEvent = new GAIAP() {action = GAIAP.ActionType.Success, label = item.name, value = (int)Mathf.Ceil(item.price) };
			AppsFlyerService.FireAppsFlyerEvent(iapEvent);

			// Purchases are labelled "IAP1" to "IAP19", and from the 20th on "IAP_20 and up".
			// Flurry gets its own bucket from the 5th purchase.
			iapEvent = new GAIAP() {action = GAIAP.ActionType.Success, label = "IAP" + iapNum, value = (int)Mathf.Ceil(item.price) };
			if(iapNum >= 20)
			{
				iapEvent.label = "IAP_20 and up";
			}
			GAIAP iapEvent1 = iapEvent;

			FireGoogleAnalyticEvent(iapEvent1);
			GameAnalyticsService.SendCustomEvent(iapEvent1.category, iapEvent1.action.ToString(), iapEvent1.label, item.name, item.price.ToString());

			if(iapNum < 5)
			{
				FireFlurryEvent(iapEvent1.label, item.name, item.price);
			}
			else FireFlurryEvent("IAP_5 and above", item.name, item.price);

			// Added after the "First IAP" report, so only the later set-specific Flurry events
			// carry the coin balance.
			eventData.Add("Coins User Has", TrialXtreme.Config.coins.ToString());

			if (ClrUnityUtils.Contains(_inappSet1, item))
			{
				FireFlurryEvent("IAP success coins #1", item.name, item.price);
				FireFlurryEvent("IAP success General #1", eventData);
			}
			else if (ClrUnityUtils.Contains(_inappSet2, item))
			{
				FireFlurryEvent("IAP success coins #2", item.name, item.price);
				FireFlurryEvent("IAP success General #2", eventData);
			}
			else if (ClrUnityUtils.Contains(_inappWorlds, item))
			{
				FireFlurryEvent("IAP success worlds", item.name, item.price);
			}

			if (item == _starterPack)
			{
				iapEvent = new GAIAP() {action = GAIAP.ActionType.StartingPack, label = "Buy Starting Pack", value = (int)Mathf.Ceil(item.price)};
				FireGoogleAnalyticEvent(iapEvent);
				GameAnalyticsService.SendCustomEvent(iapEvent.category, iapEvent.action.ToString(), iapEvent.label, item.price.ToString());
				FireFlurryEvent(iapEvent.category + ":" + iapEvent.action, iapEvent.label, item.price);
			}

			iapEvent = new GAIAP() {action = GAIAP.ActionType.Success, label = item.name, value = (int)Mathf.Ceil(item.price) };
			GameAnalyticsService.SendCustomEvent(iapEvent.category, iapEvent.action.ToString(), iapEvent.label, item.price.ToString());
			FlurryService.Event(iapEvent.category + " " + iapEvent.action, new Dictionary<string, string>() { { "label", iapEvent.label }, { "value", item.price.ToString() }, { "session", sessionCount.ToString() } });

			iapEvent = new GAIAP() {action = GAIAP.ActionType.SuccessSocial };
			string fb_tw = string.Format("{0}:{1}:{2}",
				Vellatix.Social.FacebookSocial.CheckLoggedIn(),
				Vellatix.Social.TwitterSocial.CheckLoggedIn(),
				false).ToLower();
			// bool.ToString gives "True" or "False", so the result is lower-cased to produce keys
			// such as "true:false:false", the format used by labelsForSocialLogged.
			iapEvent.label = string.Format("{0}:{1}:{2}",
				Vellatix.Social.FacebookSocial.CheckLoggedIn(),
				Vellatix.Social.TwitterSocial.CheckLoggedIn(),
				Vellatix.Social.GoogleSocial.CheckLoggedIn()
				).ToLower();
			GameAnalyticsService.SendCustomEvent(iapEvent.category, iapEvent.action.ToString(), iapEvent.label, item.price.ToString());
			FireFlurryEvent(iapEvent.category + " " + iapEvent.action, iapEvent.label, item.price);

			// The same pre-purchase report as the first-purchase branch, under the ActionBeforeIAP
			// action, plus a per-level event. The stored action is then cleared so it is reported
			// only once.
			AnalyticsAction actionBeforeIAP_ = AnalyticsHelper.actionBeforeIAP;
			if(actionBeforeIAP_ != null)
			{
				GAActionBeforeIAPNew beforeIAPAction = new GAActionBeforeIAPNew() { action = GAActionBeforeIAPNew.ActionType.ActionBeforeIAP };
				if(actionBeforeIAP_.rideType == AnalyticsAction.RideType.Tournament || actionBeforeIAP_.rideType == AnalyticsAction.RideType.Practice)
				{
					beforeIAPAction.label = actionBeforeIAP_.rideType.ToString();
				}
				else if(actionBeforeIAP_.rideType == AnalyticsAction.RideType.Duel && actionBeforeIAP_.result == AnalyticsAction.Result.Incomplete)
				{
					beforeIAPAction.label = "Race duel vs random";
				}
				else beforeIAPAction.label = string.Format("{0} {1}", actionBeforeIAP_.result, actionBeforeIAP_.rideType);
				if(actionBeforeIAP_.rideType == AnalyticsAction.RideType.RaceForCoins)
				{
					FireFlurryEvent(string.Format("{0} {1}", actionBeforeIAP_.result, actionBeforeIAP_.rideType), actionBeforeIAP_.levelName, item.price);
				}
				beforeIAPAction.value = (int)Mathf.Ceil(item.price);
				FireGoogleAnalyticEvent(beforeIAPAction);

				GameAnalyticsService.SendCustomEvent(beforeIAPAction.category, beforeIAPAction.action.ToString(), beforeIAPAction.label, item.name, item.price.ToString());

				if(!string.IsNullOrEmpty(actionBeforeIAP_.levelName))
				{
					GameAnalyticsService.SendCustomEvent("IAP", GAIAP.ActionType.SuccessByLevels.ToString(), actionBeforeIAP_.levelName, item.price.ToString());
				}
				AnalyticsHelper.actionBeforeIAP = null;
			}

			if(item.coins > 0)
			{
				FireAppSeeEvent("IAP coins success");
				// Becomes true if any package is owned. The Flurry event fires only when none is.
				bool boughtedNoWorld1 = false;
				foreach(var package in Assets.GetItems<TrialXtreme.Package>())
				{
					if(package.isBought)
					{
						boughtedNoWorld1 = true;
					}
				}
				if(!boughtedNoWorld1)
				{
					FireFlurryEvent("Coin IAP for user who didn't buy any level packs", item.name, item.price);
				}
			}
			if(lastLevelBeforeBuy != null)
			{
				FireFlurryEvent("IAP success by levels", lastLevelBeforeBuy, item.price);
				GameAnalyticsService.SendCustomEvent("IAP success by levels", lastLevelBeforeBuy, item.price.ToString());
			}
			// A coins-only purchase arms boughtedForActions. The next ride start or shop spend
			// then reports itself as the action after the purchase.
			if(item.coins > 0 && item.items.Length == 0)
			{
				boughtedForActions = true;
				iapEvent = new GAIAP() { action = GAIAP.ActionType.Coins_New, value = (int)Math.Ceiling(item.price) };
				FireGoogleAnalyticEvent(iapEvent);
				FireFlurryEvent("IAP Coins New", new Dictionary<string, string>() { {"value", item.price.ToString()} });
			}

			// lastBoughtPackage is persisted and set only when it is null, so only the first world
			// purchase sends this event. Its value is the session count at the time.
			if(levelsIAP && lastBoughtPackage == null)
			{
				lastBoughtPackage = item.name;
				iapEvent = new GAIAP() { action = GAIAP.ActionType.Package, label = item.name, value = sessionCount };
				FireGoogleAnalyticEvent(iapEvent);
			}
			// Stored for the after-purchase events in OnRideStarted and SpendCoinsInShop.
			lastIAPPrice = item.price;
			lastIAPProductName = item.name;
			// Forces Unity's PlayerPrefs to be written to disk now instead of at a later save
			// point.
			PlayerPrefs.Save();
		}

		private void OnIAPFail(InappItem item)
		{
			Debug.Log("      >>>>>>>>>>>>>>>      OnIAPFail " + item.name);
			FireAppSeeEvent("IAP fail");
		}

		private void OnIAPCancel(InappItem item)
		{
			Debug.Log("      >>>>>>>>>>>>>>>      OnIAPCancel " + item.name);
			FireAppSeeEvent("IAP cancel");
		}
		#endregion

		#region helpers
		/// <summary>
		/// Reads Ride.context directly. The order matters: null gives practice, then Score (which
		/// includes Score2), Knockout and contest. Anything else falls back to practice.
		/// </summary>
		private GARace GetEventByRideContext(IContext context)
		{
			if(Ride.context == null)
			{
				return new GAPractice();
			}
			if(Ride.context is Score)
			{
				return new GARegularRace();
			}
			if(Ride.context is Knockout)
			{
				return new GADuel();
			}
			if (UIHelper.ContextIsContest(Ride.context))
			{
				return new GATournament();
			}
			return new GAPractice();
		}

		/// <summary>
		/// Returns the action of the first pair for the package, or Depot when the package is not
		/// configured. It needs _instance to be set.
		/// </summary>
		public static GAGameplay.ActionType GetRaceActionTypeByPackage(TrialXtreme.Package package)
		{
			foreach(var pair in _instance._packageActions)
			{
				if(pair.package == package)
				{
					return pair.action;
				}
			}
			return GAGameplay.ActionType.Depot;
		}
		#endregion

		#region iap properties
		/// <summary>
		/// Each property below reads and writes Registry.settings under a fixed key, so values
		/// persist between runs. Renaming a key drops what was stored under the old key.
		/// </summary>
		public static bool boughtedForActions
		{
			set
			{ 
				Registry.settings.Set("analyticsBoughtedForActions", value);
			}
			get
			{
				return Registry.settings.GetBool("analyticsBoughtedForActions", false);
			}
		}

		public static float lastIAPPrice
		{
			set
			{ 
				Registry.settings.Set("analyticsLastIAPPrice", value);
			}
			get
			{
				// Reads 0 when no purchase has been stored.
				return Registry.settings.GetSingle("analyticsLastIAPPrice", 0);
			}
		}

		public static string lastIAPProductName
		{
			set
			{ 
				Registry.settings.Set("analyticslastIAPProductName", value);
			}
			get
			{
				return Registry.settings.GetString("analyticslastIAPProductName", null);
			}
		}

		public static string lastActionBeforeBuy
		{
			set
			{ 
				Registry.settings.Set("analyticsLastActionBeforeBuy", value);
			}
			get
			{
				return Registry.settings.GetString("analyticsLastActionBeforeBuy", null);
			}
		}

		public static string lastLevelBeforeBuy { 
			set
			{ 
				Registry.settings.Set("analyticsLastLevelBeforeBuy", value);
			}
			get
			{
				return Registry.settings.GetString("analyticsLastLevelBeforeBuy", null);
			}
		}
		public static int iapNumber
		{
			set
			{ 
				Registry.settings.Set("analyticsIAPNumber", value);
			}
			get
			{
				return Registry.settings.GetInt("analyticsIAPNumber", 0);
			}
		}

		public static int sessionCount
		{
			set
			{ 
				Registry.settings.Set("analyticsSessionCount", value);
			}
			get
			{ 
				return Registry.settings.GetInt("analyticsSessionCount", 0);
			}
		}

		public static string ridedLevels
		{
			set
			{ 
				Registry.settings.Set("analyticsRidedLevels", value);
			}
			get
			{ 
				return Registry.settings.GetString("analyticsRidedLevels", null);
			}
		}

		/// <summary>
		/// Stores the names of bought worlds as an enumerable. OnIAPSuccess treats an empty result
		/// as no world bought yet.
		/// </summary>
		public static IEnumerable<string> boughtLevels
		{
			set
			{ 
				Registry.settings.Set("analyticsLastBoughtLevel", value);
			}
			get
			{ 
				return Registry.settings.GetEnum<string>("analyticsLastBoughtLevel");
			}
		}

		/// <summary>
		/// Not persisted. It gates the per-product after-purchase events in SpendCoinsInShop's
		/// customization branch.
		/// </summary>
		public static bool trackItems
		{
			set
			{
				_trackItems = value;
			}
			get
			{
				return _trackItems;
			}
		}

		/// <summary>
		/// AnalyticsAction slots are stored as several keys under a prefix by SaveAction and
		/// rebuilt by LoadAction. Assigning null marks the slot as empty.
		/// </summary>
		private static AnalyticsAction actionBeforeIAP
		{
			set{ SaveAction("analytics.ActionBeforeIAP", value); }
			get{ return LoadAction("analytics.ActionBeforeIAP"); }
		}

		private static AnalyticsAction actionBeforeUpgradeBike
		{
			set{ SaveAction("analytics.ActionBeforeUpgradeBike", value); }
			get{ return LoadAction("analytics.ActionBeforeUpgradeBike"); }
		}

		private static AnalyticsAction actionBeforeBuyBike
		{
			set{ SaveAction("analytics.ActionBeforeBuyBike", value); }
			get{ return LoadAction("analytics.ActionBeforeBuyBike"); }
		}

		private static AnalyticsAction lastRide
		{
			set{ SaveAction("analytics.LastRide", value); }
			get{ return LoadAction("analytics.LastRide"); }
		}

		public static bool isFirstRegularIAP
		{
			set{ Registry.settings.Set("analytics.IsFirstRegularIAP", value); }
			get{ return Registry.settings.GetBool("analytics.IsFirstRegularIAP", false); }
		}
		public static int racesCounter
		{
			set{ Registry.settings.Set("analytics.RacesCounter", value); }
			get{ return Registry.settings.GetInt("analytics.RacesCounter", 0); }
		}
		public static int racesBefore1stDuel
		{
			set{ Registry.settings.Set("analytics.racesBefore1stDuel", value); }
			get{ return Registry.settings.GetInt("analytics.racesBefore1stDuel", 0); }
		}
		/// <summary>
		/// Null only sets the ".exist" flag to false. The other keys keep their old values, but
		/// LoadAction ignores them.
		/// </summary>
		private static void SaveAction(string prefix, AnalyticsAction a)
		{
			if(a == null)
			{
				Registry.settings.Set(prefix + ".exist", false);
			}
			else
			{
				Registry.settings.Set(prefix + ".exist", true);
				Registry.settings.Set(prefix + ".result", a.result);
				Registry.settings.Set(prefix + ".rideType", a.rideType);
				Registry.settings.Set(prefix + ".sum", a.sum);
				Registry.settings.Set(prefix + ".levelName", a.levelName);
			}
		}

		/// <summary>
		/// Incremented once for each moto part in an upgrade whose previous frame appears in
		/// frames.
		/// </summary>
		public static int motoUpgradeNumber
		{
			set
			{ 
				Registry.settings.Set("analyticsMotoUpgradeNumber", value);
			}
			get
			{
				return Registry.settings.GetInt("analyticsMotoUpgradeNumber", 0);
			}
		}

		private static string lastTournamentId
		{
			set
			{ 
				Registry.settings.Set("analyticsLastTournamentId", value);
			}
			get
			{
				return Registry.settings.GetString("analyticsLastTournamentId", null);
			}
		}

		public static int tournamentRank
		{
			set
			{ 
				Registry.settings.Set("analyticsTournamentRank", value);
			}
			get
			{ 
				return Registry.settings.GetInt("analyticsTournamentRank", 0);
			}
		}

		public static int sameTournamentCounter
		{
			set
			{ 
				Registry.settings.Set("analyticsSameTournamentCounter", value);
			}
			get
			{ 
				return Registry.settings.GetInt("analyticsSameTournamentCounter", 0);
			}
		}

		public static int tournamentCounter
		{
			set{ Registry.settings.Set("analyticsTournamentCounter", value); }
			get{ return Registry.settings.GetInt("analyticsTournamentCounter", 0); }
		}

		public static int tournamentFreeCounter
		{
			set{ Registry.settings.Set("analyticsTournamentFreeCounter", value); }
			get{ return Registry.settings.GetInt("analyticsTournamentFreeCounter", 0); }
		}

		public static int tournamentPaidCounter
		{
			set{ Registry.settings.Set("analyticsTournamentPaidCounter", value); }
			get{ return Registry.settings.GetInt("analyticsTournamentPaidCounter", 0); }
		}

		public static int duelCounter
		{
			set{ Registry.settings.Set("analyticsDuelCounter", value); }
			get{ return Registry.settings.GetInt("analyticsDuelCounter", 0); }
		}

		public static float totalPlayTime
		{
			set{ Registry.settings.Set("analyticsTotalPlayTime", value); }
			get{ return Registry.settings.GetSingle("analyticsTotalPlayTime", 0); }
		}

		public static bool facebookLogged
		{
			set{ Registry.settings.Set("analyticsFacebookLogged", value); }
			get{ return Registry.settings.GetBool("analyticsFacebookLogged", false); }
		}

		public static bool twitterLogged
		{
			set{ Registry.settings.Set("analyticsTwitterLogged", value); }
			get{ return Registry.settings.GetBool("analyticsTwitterLogged", false); }
		}
		public static int tutorialCrashesCount1Race
		{
			set{ Registry.settings.Set("analyticsTutorialCrashesCount1Race", value); }
			get{ return Registry.settings.GetInt("analyticsTutorialCrashesCount1Race", 0); }
		}
		public static int tutorialCrashesCount2Race
		{
			set{ Registry.settings.Set("analyticsTutorialCrashesCount2Race", value); }
			get{ return Registry.settings.GetInt("analyticsTutorialCrashesCount2Race", 0); }
		}

		/// <summary>
		/// Stored as DateTime.ToBinary. A stored value that is not positive, including the default
		/// 0, reads back as DateTime.MaxValue.
		/// </summary>
		public static DateTime lastLoginTime
		{
			set{ Registry.settings.Set("analyticsLastLoginTimeLong", value.ToBinary()); }
			get{ long loginTime = Registry.settings.GetLong("analyticsLastLoginTimeLong", 0); return loginTime > 0 ? DateTime.FromBinary(loginTime) : DateTime.MaxValue; }
		}
		/// <summary>
		/// The largest play-time threshold already reported, so OnApplicationPause reports each
		/// threshold only once.
		/// </summary>
		public static int lastLoggedMinutes
		{
			set{ Registry.settings.Set("analyticsLastLoggedMinutes", value); }
			get{ return Registry.settings.GetInt("analyticsLastLoggedMinutes", 0); }
		}

		/// <summary>
		/// The largest session threshold already reported. CheckSessions only reports thresholds
		/// above it.
		/// </summary>
		public static int lastLoggedSessionCount
		{
			set{ Registry.settings.Set("analyticsLastLoggedSessionCount", value); }
			get{ return Registry.settings.GetInt("analyticsLastLoggedSessionCount", 0); }
		}

		public static string lastBoughtPackage
		{
			set{ Registry.settings.Set("analyticsLastBoughtPackage", value); }
			get{ return Registry.settings.GetString("analyticsLastBoughtPackage", null); }
		}

		/// <summary>
		/// Returns null when the slot was never written or was cleared. Enum.Parse throws if the
		/// stored text matches no member name or number.
		/// </summary>
		private static AnalyticsAction LoadAction(string prefix)
		{
			bool exist = Registry.settings.GetBool(prefix + ".exist", false);
			if(exist)
			{
				AnalyticsAction a = new AnalyticsAction();
				a.result = (AnalyticsAction.Result)System.Enum.Parse(typeof(AnalyticsAction.Result), Registry.settings.GetString(prefix + ".result", null));
				a.rideType = (AnalyticsAction.RideType)System.Enum.Parse(typeof(AnalyticsAction.RideType), Registry.settings.GetString(prefix + ".rideType", null));
				a.sum = Registry.settings.GetInt(prefix + ".sum", 0);
				a.levelName = Registry.settings.GetString(prefix + ".levelName", null);
				return a;
			}
			return null;
		}

		/// <summary>
		/// Used as the Messenger event key for contest prize reports, which OnContestReported
		/// handles.
		/// </summary>
		public enum FinishReportAction
		{
			ContestReported
		}

		/// <summary>
		/// Snapshot of one race: the kind of race, its stake, its outcome and the level name. It is
		/// persisted through SaveAction and LoadAction.
		/// </summary>
		public class AnalyticsAction
		{
			public enum Result
			{
				Win,
				Lose,
				Incomplete
			}

			public enum RideType
			{
				RaceForCoins,
				Practice,
				WithFriend,
				Duel,
				Tournament
			}

			public Result result;
			public int sum;
			public RideType rideType;
			public string levelName;

			/// <summary>
			/// Incomplete gives "Race " plus the type, for example "Race Duel". Otherwise it gives
			/// the result then the type, for example "Win Tournament".
			/// </summary>
			public string resultToString
			{
				get
				{
					if(result == Result.Incomplete)
					{
						return "Race " + rideType;
					}
					else return string.Format("{0} {1}", result, rideType);
				}
			}
		}
		#endregion

		#region analytics action parameters

		public static void SendClickCheckMoneyEvent(string label)
		{
		}

		/// <summary>
		/// Inspector pair that links a level package to the gameplay action used for its start and
		/// finish events.
		/// </summary>
		[Serializable]
		public class PackageAction
		{
			public TrialXtreme.Package package; 
			public GAGameplay.ActionType action;
		}

		[Serializable]
		public class PartTypeName
		{
			public TrialXtreme.CharacterPartType type; 
			public GACustomization.ActionType typeName;
		}

		[Serializable]
		public class FrameName
		{
			public UIFrameInfo frame;
			public string name;
		}

		/// <summary>
		/// Passes a null bike. Bike-shop spend types read bike.name later, so they need the
		/// four-argument overload.
		/// </summary>
		public static void SpendCoinsInShop(
			int sum, 
			GACoinsSpendings.ActionType spendType, 
			Asset[] products)
		{
			SpendCoinsInShop(sum, spendType, products, null);
		}

		public static void SpendCoinsInShop(
			int sum, 
			GACoinsSpendings.ActionType spendType, 
			Asset[] products, 
			TrialXtreme.MotoInfo bike)
		{
			// A sum of zero or less sends nothing and leaves boughtedForActions set.
			if(sum > 0)
			{
				GACoinsSpendings coinSpending = Profile.GetBool("adsDisable", null) ? new GACoinsSpendingsForPaying() : new GACoinsSpendings();
				coinSpending.action = spendType;
				coinSpending.value = sum;
				// Consumes the after-purchase flag. Only the bike buy, bike upgrade and
				// customization paths report something for it.
				if(boughtedForActions)
				{
					boughtedForActions = false;
					if(bike != null && (spendType == GACoinsSpendings.ActionType.BikeShopBuy || spendType == GACoinsSpendings.ActionType.BikeShopUprade))
					{
						if(spendType == GACoinsSpendings.ActionType.BikeShopBuy)
						{
							GAActionAfterIAPNew bikeShopAfterIAP = new GAActionAfterIAPNew() { action = GAActionAfterIAPNew.ActionType.BuyBike, label = bike.name, value = (int)Mathf.Ceil(lastIAPPrice) };
							FireGoogleAnalyticEvent(bikeShopAfterIAP);
							GameAnalyticsService.SendCustomEvent(bikeShopAfterIAP.category, bikeShopAfterIAP.action.ToString(), bikeShopAfterIAP.label, lastIAPProductName, lastIAPPrice.ToString());
						}
						else
						{
							GAActionAfterIAPNew bikeShopAfterIAP = new GAActionAfterIAPNew() { action = GAActionAfterIAPNew.ActionType.UpgradeBike, label = bike.name, value = (int)Mathf.Ceil(lastIAPPrice) };
							FireGoogleAnalyticEvent(bikeShopAfterIAP);
							GameAnalyticsService.SendCustomEvent(bikeShopAfterIAP.category, bikeShopAfterIAP.action.ToString(), bikeShopAfterIAP.label, lastIAPProductName, lastIAPPrice.ToString());
						}
					}
					else if(spendType == GACoinsSpendings.ActionType.CustomizationShop && _trackItems)
					{
						foreach(var product in products)
						{
							GAIAP gaIap = new GAIAP() { action = GAIAP.ActionType.ProductAfter };
							gaIap.label = product.name;
							FireGoogleAnalyticEvent(gaIap);
							GameAnalyticsService.SendCustomEvent(gaIap.category, gaIap.action.ToString(), gaIap.label, lastIAPProductName, lastIAPPrice.ToString());
							if(product is TrialXtreme.CharacterPartInfo)
							{
								var part = product as TrialXtreme.CharacterPartInfo;
								// Parts in _partCaterory count as prestige after a purchase, and
								// all other character parts as skins.
								GAActionAfterIAPNew custAfterIAP = new GAActionAfterIAPNew() { action = part.cat == _instance._partCaterory ? GAActionAfterIAPNew.ActionType.BuyPrestige : GAActionAfterIAPNew.ActionType.BuySkins, label = part.name, value = (int)Mathf.Ceil(lastIAPPrice) };
								FireGoogleAnalyticEvent(custAfterIAP);
								
								GameAnalyticsService.SendCustomEvent(custAfterIAP.category, custAfterIAP.action.ToString(), custAfterIAP.label, lastIAPProductName, lastIAPPrice.ToString());
							}
						}
					}
				}
				// The general coin-spending report. The customization branch reports against the
				// currently selected moto.
				if(spendType == GACoinsSpendings.ActionType.BikeShopBuy || spendType == GACoinsSpendings.ActionType.BikeShopUprade)
				{
					GACoinsSpendings cs = Profile.GetBool("adsDisable", null) ? new GACoinsSpendingsForPaying() : new GACoinsSpendings();
					cs.action = GACoinsSpendings.ActionType.CoinSpendings;
					cs.label = "Buy or upgrade bike";
					cs.value = sum;
					FireGoogleAnalyticEvent(cs);
					GameAnalyticsService.SendCustomEvent(cs.category, cs.action.ToString(), cs.label, bike.name, cs.value.ToString());
					FireFlurryEvent(cs.category, cs.label, sum);
				}
				else if(spendType == GACoinsSpendings.ActionType.CustomizationShop)
				{
					GACoinsSpendings cs = Profile.GetBool("adsDisable", null) ? new GACoinsSpendingsForPaying() : new GACoinsSpendings();
					cs.action = GACoinsSpendings.ActionType.CoinSpendings;
					cs.label = "Customize rider";
					cs.value = sum;
					FireGoogleAnalyticEvent(cs);
					GameAnalyticsService.SendCustomEvent(cs.category, cs.action.ToString(), cs.label, TrialXtreme.Config.moto.name, cs.value.ToString());
					FlurryService.Event("Customize rider", new Dictionary<string, string>() {{"item", cs.label}, {"value", sum.ToString()}, {"session", sessionCount.ToString()}});
				}
				// Each character part is reported under prestige or its mapped type, with the
				// part's own price as the value. A type without a mapping keeps the default
				// action.
				if(spendType == GACoinsSpendings.ActionType.CustomizationShop)
				{
					foreach(var product in products)
					{
						if(product is TrialXtreme.CharacterPartInfo)
						{
							var part = product as TrialXtreme.CharacterPartInfo;
							GACustomization custEvent = new GACustomization() { label = product.name };
							if (part.cat == _instance._partCaterory)
							{
								custEvent.action = GACustomization.ActionType.Prestige;
							}
							else 
							{
								foreach(var pair in _instance._partTypes)
								{
									if(pair.type == part.type)
									{
										custEvent.action = pair.typeName;
									}
								}						
							}
							custEvent.value = part.price;
							FireGoogleAnalyticEvent(custEvent);
							FireGameAnalyticsEvent(custEvent);
						}
					}
					// The label embeds the frame object's string form, for example "From "
					// followed by it.
					UIFrameInfo lastFrame = GetLastFrameBeforeShop();
					if(lastFrame != null)
					{
						GACustomization custEvent = new GACustomization() { action = GACustomization.ActionType.StoreCompare, label = string.Format("From {0}", lastFrame), value = sum };
						FireGoogleAnalyticEvent(custEvent);
						FireGameAnalyticsEvent(custEvent);
					}
					else Debug.LogError("LAST FRAME NOT FOUND");
					// Sessions above 7 share the "7+" bucket.
					GameAnalyticsService.SendCustomEvent("Customization", GACustomization.ActionType.Session.ToString(), "Customize Rider", sessionCount > 7 ? "7+" : sessionCount.ToString());
				}
				// Reports the race result stored before the bike purchase, then where the player
				// opened the shop from.
				if(spendType == GACoinsSpendings.ActionType.BikeShopBuy)
				{
					AnalyticsAction actionBeforeBuyBike = AnalyticsHelper.actionBeforeBuyBike;
					if(actionBeforeBuyBike != null)
					{
						GABikeShop bikeShopEvent = new GABikeShop() { action = GABikeShop.ActionType.ActionBeforeBuy, value = sum, label = actionBeforeBuyBike.resultToString };
						GameAnalyticsService.SendCustomEvent(bikeShopEvent.category, bikeShopEvent.action.ToString(), "Action before buy " + bike.name, bikeShopEvent.label, bikeShopEvent.value.ToString());
						FireFlurryEvent("Action before buy " + bike.name, bikeShopEvent.label, bikeShopEvent.value);
					}
					UIFrameInfo lastFrame = GetLastFrameBeforeShop();
					if(lastFrame != null)
					{
						GABikeShop bikeShopEvent = new GABikeShop() { action = GABikeShop.ActionType.StoreCompare, label = string.Format("From {0}", lastFrame), value = sum };
						FireGameAnalyticsEvent(bikeShopEvent);
						FlurryService.Event("Buy " + bike.name, bikeShopEvent.label, sum.ToString());
					}
					else Debug.LogError("LAST FRAME NOT FOUND");
					GameAnalyticsService.SendCustomEvent("Customization", GACustomization.ActionType.Session.ToString(),"Customize Rider", sessionCount > 7 ? "7+" : sessionCount.ToString());
				}
				// Upgrade events are sent only when the previous frame is in frames. The ride
				// frame gives MidLevel and the main menu gives MenuStore.
				if(spendType == GACoinsSpendings.ActionType.BikeShopUprade)
				{
					AnalyticsAction actionBeforeUpgradeBike = AnalyticsHelper.actionBeforeUpgradeBike;
					if(actionBeforeUpgradeBike != null)
					{
						GABikeShop bikeShopEvent = new GABikeShop() { action = GABikeShop.ActionType.ActionBeforeBuy, value = sum, label = actionBeforeUpgradeBike.resultToString };
						GameAnalyticsService.SendCustomEvent(bikeShopEvent.category, bikeShopEvent.action.ToString(), "action before upgrade " + bike.name, bikeShopEvent.label, bikeShopEvent.value.ToString());
						FireFlurryEvent("Action before upgrade " + bike.name, bikeShopEvent.label, bikeShopEvent.value);
					}
					UIFrameInfo lastFrame = GetLastFrameBeforeShop();
					foreach(var frame in _instance.frames)
					{
						if(frame.frame == lastFrame)
						{
							foreach(var product in products)
							{
								if(product is TrialXtreme.MotoPartInfo)
								{
									motoUpgradeNumber++;
									var part = product as TrialXtreme.MotoPartInfo;
									GABikeShop bikeShopEvent = new GABikeShop() { value = sum, label = part.name };
									if(lastFrame == _instance._rideFrame.frame)
									{
										bikeShopEvent.action = GABikeShop.ActionType.MidLevel;
									}
									else if(lastFrame == _instance._mainMenu.frame)
									{
										bikeShopEvent.action = GABikeShop.ActionType.MenuStore;
									}
									FireGoogleAnalyticEvent(bikeShopEvent);
									
									if(bikeShopEvent != null && bikeShopEvent.action != null)
									{
										GameAnalyticsService.SendCustomEvent(bikeShopEvent.category, bikeShopEvent.action.ToString(), bikeShopEvent.label, sum.ToString());
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sends a restart event labelled with the current level name. It does nothing when no ride
		/// instance exists.
		/// </summary>
		public static void RideRestart(int restartsCount)
		{
			if(Ride.instance != null)
			{
				Ride ride = Ride.instance;
				GAGameplay e = new GAGameplay() { action = GAGameplay.ActionType.Restarts, label = ride.level.name };
				FireGoogleAnalyticEvent(e);
				FireGameAnalyticsEvent(e);
			}
		}

		public static void FlurryCoinsSpend(int sum)
		{
			FlurryService.Event("Coins Spend", sum.ToString());
		}

		/// <summary>
		/// Walks the UI history from newest to oldest, skipping the frame currently shown, and
		/// returns the first one listed in frames. It falls back to the main menu frame when none
		/// matches.
		/// </summary>
		private static UIFrameInfo GetLastFrameBeforeShop()
		{
			for(int i = _uiStack.Count - 1; i >= 0; i--)
			{
				UIFrameInfo frame = _uiStack[i];
				if(frame == UI.instance.currentFrameInfo)
				{
					continue;
				}

				foreach(var fr in _instance.frames)
				{
					if(fr.frame == frame)
					{
						return fr.frame;
					}
				}
			}
			return _instance._mainMenu.frame;
		}

		/// <summary>
		/// The label combines the platform enum name, for example "Logout into " followed by it.
		/// </summary>
		public static void LogoutEvent(GASocial.ActionType platform)
		{
			FireGoogleAnalyticEvent(new GASocial() { action = platform, label = "Logout into " + platform});
		}

		/// <summary>
		/// Uses an exact type check, so a Score2 context does not match "Regular race" and leaves k
		/// null. With no context, nothing is sent.
		/// </summary>
		public static void ShareEvent(GASocial.ActionType platform)
		{
			string k = null;
			if(Ride.context != null)
			{
				Type contextType = Ride.context.GetType();
				if(contextType == typeof(Score))
				{
					k = "Regular race";
				}
				else if (contextType == typeof(Knockout))
				{
					k = "Duel";
				}
				else if (UIHelper.ContextIsContest(Ride.context))
				{
					k = "Tournament";
				}
				FireFlurryEvent("Share", k);
				FireGoogleAnalyticEvent(new GASocial() { action = platform, label = "Share end of " + k} );
			}
		}

		/// <summary>
		/// Stores an Incomplete action in the pre-purchase and bike slots for both duels and
		/// tournaments, always as rideType Duel. OnIAPSuccess later labels it "Race duel vs
		/// random".
		/// </summary>
		public static void GiveUpDuelEvent()
		{
			if(Ride.context is Knockout || UIHelper.ContextIsContest(Ride.context))
			{
				AnalyticsAction action = new AnalyticsAction()
				{
					sum = Ride.context is Knockout ? (Ride.context as Knockout).bet : UIHelper.ContextAsContest(Ride.context).bet,
					rideType = AnalyticsAction.RideType.Duel,
					result = AnalyticsAction.Result.Incomplete,
				};
				if(Ride.instance != null)
				{
					action.levelName = Ride.instance.level.name;
				}
				actionBeforeIAP = action;
				actionBeforeUpgradeBike = action;
				actionBeforeBuyBike = action;
				if(Ride.context is Knockout)
				{
					Knockout knockout = Ride.context as Knockout;
					// Fewer than three duels leaves a trailing space in the event name, as in
					// "Unfinished duel ".
					string flurryEvenName = string.Format("Unfinished duel {0}", duelCounter >= 3 ? "for veteran users" : string.Empty );
					FlurryService.Event(flurryEvenName, new Dictionary<string, string>(){{"bet", knockout.bet.ToString()}, 
						{"numberOfRaces", knockout.raceResults.Count.ToString()},
						{"level", Ride.instance.level.name}});
				}
			}
		}

		public static void InviteKnockout(int amount)
		{
			FlurryService.Event("Click invite", amount.ToString());
		}

		public static void TryStartRaceForCacheWithoutMoney()
		{
			GAGameplay e = new GAGameplay() { action = GAGameplay.ActionType.Gameplay, label = "Click race for 1000 with no money" };
			FireGameAnalyticsEvent(e);
			FireGoogleAnalyticEvent(e);
		}

		/// <summary>
		/// First reports where the connection started, using frameFromConnectToFB or the UI
		/// history. It then reports the first connection to each network, with the play time in
		/// minutes as the value.
		/// </summary>
		public static void ConnectToSocial(GASocial.ActionType network)
		{
			if(string.IsNullOrEmpty(frameFromConnectToFB))
			{
				bool haveFrame = false;
				// Searches from the newest frame. haveFrame stops further matches once one frame
				// has been reported.
				for(int i = _uiStack.Count - 1; i >= 0; i--)
				{
					if(!haveFrame)
					{
						UIFrameInfo frame = _uiStack[i];
						foreach(var fr in _instance._socialConnectFromFrames)
						{
							if(fr.frame == frame)
							{
								GASocial socialEvent = new GASocial() { action = GASocial.ActionType.ConnectFrom, label = fr.name };
								FireGoogleAnalyticEvent(socialEvent);
								haveFrame = true;
								break;
							}
						}
					}
				}
			}
			else
			{
				FireGoogleAnalyticEvent(new GASocial() { action = GASocial.ActionType.ConnectFrom, label = frameFromConnectToFB} );
				frameFromConnectToFB = null;
			}
			GASocial socialNetworkEvent = new GASocial() {action = GASocial.ActionType.Networks, value = (int)((totalPlayTime + Time.time - _instance.startTime) / 60f) };
			// facebookLogged and twitterLogged are persisted, so each network's first-connection
			// event is sent once per install.
			if(network == GASocial.ActionType.Facebook && !facebookLogged)
			{
				facebookLogged = true;
				if(Vellatix.Social.TwitterSocial.CheckLoggedIn())
				{
					socialNetworkEvent.label = "Connect to FB and Twitter";
				}
				else socialNetworkEvent.label = "Connect only to FB";
				FireAppSeeEvent("Connect to FB");
				FireFlurryEvent("Connect to FB", frameFromConnectToFB);
			}
			else if(network == GASocial.ActionType.Twitter && !twitterLogged)
			{
				twitterLogged = true;
				if(Vellatix.Social.FacebookSocial.CheckLoggedIn())
				{
					socialNetworkEvent.label = "Connect to FB and Twitter";
				}
				else socialNetworkEvent.label = "Connect only to Twitter";
				FireAppSeeEvent("Connect to Twitter");
			}
			// Repeat connections leave the label empty and send no network event.
			if(!string.IsNullOrEmpty(socialNetworkEvent.label))
			{
				FireGoogleAnalyticEvent(socialNetworkEvent, toGameAnalytics: true);
			}
		}


		public static void ShareRider()
		{
			GASocial socialEvent = new GASocial() { action = GASocial.ActionType.Share, label = "Rider customization" };
			FireGoogleAnalyticEvent(socialEvent);
			FireGameAnalyticsEvent(socialEvent);
			// -1 stands for "no value", because FireFlurryEvent calls ToString on it.
			FireFlurryEvent(socialEvent.action.ToString(), socialEvent.label, -1);
		}
		public static void SocialInvite(string from)
		{
			GASocial socialEvent = new GASocial() { action = GASocial.ActionType.Invite, label = from };
			FireGameAnalyticsEvent(socialEvent);
			FireGoogleAnalyticEvent(socialEvent);
		}
		/// <summary>
		/// Picks a label from the current context. Score and Score2 give "Finish race". A finished
		/// Knockout uses knockout.mine to choose between win and lose. An unfinished Knockout gives
		/// "Finish duel".
		/// </summary>
		public static void ShareVictory()
		{
			Ride ride = Ride.instance;
			GASocial socialEvent = new GASocial()
			{
				action = GASocial.ActionType.Share
			};
			IContext context = Ride.context;
			if(context is Score || context is Score2)
			{
				socialEvent.label = "Finish race";
			}
			else if(UIHelper.ContextIsContest(context))
			{
				socialEvent.label = "Finish tournament race";
			}
			else if(context is Knockout)
			{
				Knockout knockout = context as Knockout;
				if(knockout.state == KnockoutState.Finished)
				{
					if(knockout.mine)
					{
						socialEvent.label = "Win duel";
					}
					else socialEvent.label = "Lose duel";
				}
				else socialEvent.label = "Finish duel";
			}
			if(!string.IsNullOrEmpty(socialEvent.label))
			{
				FireGoogleAnalyticEvent(socialEvent);
				FireGameAnalyticsEvent(socialEvent);
				FireFlurryEvent(socialEvent.action.ToString(), socialEvent.label, -1);
			}
		}
		#endregion

		#region tutorial progress
		/// <summary>
		/// Both services receive the event name with "Tutorial " in front.
		/// </summary>
		public static void TutorialEvent(string eventName)
		{
			GameAnalyticsService.SendCustomEvent("Tutorial", "Tutorial " + eventName, null);
			FlurryService.Event("Tutorial " + eventName);
		}

		public static void TutorialEvent(string eventName, string label)
		{
			GameAnalyticsService.SendCustomEvent("Tutorial", "Tutorial " + eventName, label, null);
			FireFlurryEvent("Tutorial " + eventName, label);
		}

		/// <summary>
		/// In-memory cache in front of the persisted "analyticsTutorial" flags, so each key is read
		/// from settings once per run.
		/// </summary>
		private static Dictionary<string, bool> tutorialKeys = new Dictionary<string, bool>();

		private static bool GetTutorialKey(string key)
		{
			if(!tutorialKeys.ContainsKey(key))
			{
				tutorialKeys.Add(key, Registry.settings.GetBool("analyticsTutorial" + key, false));
			}
			return tutorialKeys[key];
		}

		/// <summary>
		/// Writes to settings only when the key was not already true.
		/// </summary>
		private static void SetTutorialKey(string key)
		{
			if(!tutorialKeys.ContainsKey(key) || !tutorialKeys[key])
			{
				tutorialKeys[key] = true;
				Registry.settings.Set("analyticsTutorial" + key, true);
			}
		}

		public static void CheckTutorialKeyAndSendEvent(string key, string eventName)
		{
			CheckTutorialKeyAndSendEvent(key, eventName, null);
		}

		/// <summary>
		/// Sends a tutorial event at most once per key for the install, because the key is set
		/// before sending and persisted.
		/// </summary>
		public static void CheckTutorialKeyAndSendEvent(string key, string eventName, string label)
		{
			if(!GetTutorialKey(key))
			{
				SetTutorialKey(key);
				if(label == null)
				{
					TutorialEvent(eventName);
				}
				else TutorialEvent(eventName, label);
			}
		}
		/// <summary>
		/// Clicks are reported only while the tutorial is showing. Clicks in the pause menu get "
		/// pause" added to the event name.
		/// </summary>
		public static void CheckTutorialPause(string buttonName, bool inPauseMenu)
		{
			if(TrialXtreme.Config.needShowTutorial)
			{
				TutorialEvent("Click '" + buttonName + "' in tutorial" + (inPauseMenu ? " pause" : string.Empty));
			}
		}

		/// <summary>
		/// Leaving a duel before its state is Finished is reported with the bet as the value.
		/// Finished duels send nothing.
		/// </summary>
		public static void ExitKnockout()
		{
			if(Ride.context != null && Ride.context is Knockout)
			{
				Knockout knockout = Ride.context as Knockout;
				if(knockout.state != KnockoutState.Finished)
				{
					var e = new GADuel() { action = GADuel.ActionType.Duels, label = "Exit duel race in the middle", value = knockout.bet };
					FireGameAnalyticsEvent(e);
					FireGoogleAnalyticEvent(e);
				}
			}
		}
		#endregion

		#region time measuring
		/// <summary>
		/// Records the current Time.time for the key through ArrayUtils.AddOrSet.
		/// </summary>
		public static void StartTimer(string timerKey)
		{
			ArrayUtils.AddOrSet(times, timerKey, Time.time);
		}

		public static void StopTimer(string timerKey)
		{
			if(times.ContainsKey(timerKey))
			{
				// Elapsed seconds are truncated to an int. The key is removed afterwards, so
				// stopping twice reports only once, and an unknown key does nothing.
				FireGoogleAnalyticEvent(new GATimers() { action = GATimers.ActionType.Timers, label = timerKey, value = (int)(Time.time - times[timerKey]) }, toGameAnalytics: true);
				times.Remove(timerKey);
			}
		}
		#endregion

		public static void ClickEvent(string frameTitle, string buttonName)
		{
			// Clicks in the "MotoChange" frame are not reported here. TestDrive reports that
			// frame's test-drive clicks.
			if(frameTitle == "MotoChange")
			{
				return;
			}
			FireGoogleAnalyticEvent("Click", frameTitle, buttonName);
			GameAnalyticsService.SendCustomEvent("Click", frameTitle, buttonName, null);
		}

		public static void TestDrive(TrialXtreme.MotoInfo bike)
		{
			// Keeps the text after the last underscore. "a_b_c" gives "c", and a name with no
			// underscore is kept whole.
			string[] tmpStrs = bike.name.Split(new char[]{'_'});
			string bikeName = tmpStrs[tmpStrs.Length - 1];
			FireGoogleAnalyticEvent("Click", "MotoChange", "TestDrive", bikeName);
			GameAnalyticsService.SendCustomEvent("Click", "MotoChange", "TestDrive", bikeName);
		}

		public static void DailyReward(int dayNumber)
		{
			// Only days 1 to 10 (or lower numbers) are reported. Day 11 and later send nothing.
			if(dayNumber < 11)
			{
				var reward = TrialXtreme.RewardDayInfo.GetRewardDay(dayNumber);
				FireGoogleAnalyticEvent("DailyBonus", "DailyBonus", "Day_" + dayNumber, reward.rewardCoins.ToString());
				GameAnalyticsService.SendCustomEvent("DailyBonus", "DailyBonus", "Day_" + dayNumber, reward.rewardCoins.ToString());
			}
		}

		public static void FireOpenKnockoutsContestEvent(int racesWin)
		{
			// The Facebook event fires only for exactly three race wins.
			if(racesWin == 3)
			{
				//{ facebook analytics
				FacebookService.SendSimpleEvent("Duels Unlocked");
				//} facebook analytics
			}
		}

		/// <summary>
		/// Returns the configured name of the currently shown frame. It falls back to the
		/// invite-friends popup string when there is no instance or no match.
		/// </summary>
		public static string currentFromFrameForFB
		{
			get
			{
				if(_instance != null)
				{
					var frame = _instance._framesForFacebook;
					foreach(var fr in frame)
					{
						if(fr.frame == Vellatix.Gui.UI.instance.currentFrameInfo)
						{
							return fr.name;
						}
					}
				}
				return DONNAS_QUESTION_FB_INVITE_FRIENDS_POPUP;
			}
		}

		/// <summary>
		/// Time.time at the last OnEnable. Play-time calculations add Time.time minus this to
		/// totalPlayTime.
		/// </summary>
		private float startTime;
		private TrialXtreme.IContext lastContext;

		/// <summary>
		/// Null until the first OnRideCreated, so UpdatePlayerPosition does nothing before a ride
		/// has been created.
		/// </summary>
		private static bool[] _finishedProgress;

		/// <summary>
		/// Example: thresholds {0.25, 0.5, 0.75} and position 0.6. Thresholds 1 and 2 fire now, and
		/// the third waits until the position passes 0.75.
		/// </summary>
		public static void UpdatePlayerPosition(float playerPosition)
		{
			for(int i = 0; i < _instance._progressPercents.Length; i++)
			{
				if(_finishedProgress != null && !_finishedProgress[i] && playerPosition > _instance._progressPercents[i])
				{
					_finishedProgress[i] = true;
					FireGoogleAnalyticEvent(new GAGameplay() { action = GAGameplay.ActionType.Checkpoints, label = "Completed", value = i + 1}, toGameAnalytics: true);
				}
			}
		}

		/// <summary>
		/// The prize name is split on underscores and its third part is parsed as the index, so
		/// "x_y_4" gives 4. A name with fewer than three parts, or a non-numeric third part,
		/// throws.
		/// </summary>
		public static void DoSponsorAction(SposorAction sponsorAction, TrialXtreme.Package levelPack, TrialXtreme.PackagePrize sponsorPrize)
		{
			string[] strs = sponsorPrize.name.Split(new char[]{'_'});

			GASponsorship.ActionType moneyPackageName = GASponsorship.ActionType.Depot;
			bool packageIsDefined = false;
			// Every pair is scanned, so if a package is listed twice the later pair's name is
			// used.
			foreach(var pair in _instance._sponsorLevelPacks)
			{
				if(pair.package == levelPack)
				{
					packageIsDefined = true;
					moneyPackageName = pair.name;
				}
			}

			if(!packageIsDefined)
			{
				Debug.LogError(string.Format("Package {0} is not defined", levelPack.name));
				return;
			}

			int index = int.Parse(strs[2]);

			// The persisted key combines action, package and index, so each combination is
			// reported only once per install.
			string key = string.Format ("analyticsLast:Sponsorship:{0}:{1}:{2}", sponsorAction.ToString (), moneyPackageName.ToString (), index);
			bool oldSponsorship = Registry.settings.GetBool(key, false);
			if(!oldSponsorship)
			{
				Registry.settings.Set(key, true);
				GASponsorship sponsorshipEvent = new GASponsorship() { action = moneyPackageName, label = sponsorAction.ToString(), value = index };
				FireGoogleAnalyticEvent(sponsorshipEvent, toGameAnalytics: true);
				FireFlurryEvent("Claim sponsorship", new Dictionary<string, string>(){{"sponsorship ID", string.Format("{0}_{1}", moneyPackageName, index)}, {"session", sessionCount.ToString()}, {"levels completed", TrialXtreme.Package.totalCompletedLevelsCount.ToString()}});
			}
		}

		public static void CoinsAction(GACoinsEarning.ActionType type, int reward)
		{
			// Rewards of zero or less are ignored. Tournament wins are sent as prize buckets
			// rather than exact amounts.
			if(reward <= 0) return;
			if(type == GACoinsEarning.ActionType.WinTournament)
			{
				FireGameAnalyticsEvent(new GACoinsEarning() { action = type, label = ContestPrizeToString(reward), value = reward });
			}
			else FireGameAnalyticsEvent(new GACoinsEarning() { action = type, value = reward });
			var dic = new Dictionary<string, string>(){{"type", type.ToString()}, {"amount", type == GACoinsEarning.ActionType.WinTournament ? ContestPrizeToString(reward) : reward.ToString()}};
			if(type == GACoinsEarning.ActionType.WinRaceForCash)
			{
				// Race-for-cash wins also record the title of the selected level.
				dic.Add("level", TrialXtreme.Ride.selectedLevel.title);
			}
			FireFlurryEvent("coins earning", dic);
		}

		public static void UnlockWorldForCoins(TrialXtreme.Package package)
		{
			GAIAP e = new GAIAP() { action = GAIAP.ActionType.UnlockWorldForCoins, label = package.GetString("title") };
			FireGameAnalyticsEvent(e);
			FireFlurryEvent(string.Format("{0} {1}", e.category, e.action), new Dictionary<string, string>() { {"package", package.GetString("title") }});
		}

		public static void PopupShownSkipForCoins(GAPopupSkipLevel.ActionType action, TrialXtreme.LevelInfo level, int cost)
		{
			GAPopupSkipLevel e = new GAPopupSkipLevel() { action = action, label = level.title, value = cost };
			FireGameAnalyticsEvent(e);
			var dict = new Dictionary<string, string>() {{"level", level.title}};
			// The coins-spent field is added only when the skip cost something.
			if(cost > 0)
			{
				dict.Add("coinsSpent", cost.ToString());
			}
			FireFlurryEvent(string.Format("{0} {1}", e.category, e.action), dict);
		}

		/// <summary>
		/// The key is built from the level title, so levels that share a title share one failure
		/// timestamp.
		/// </summary>
		private string GetLevelFailedKey(TrialXtreme.LevelInfo level)
		{
			return "GALevelFailTime_" + level.title;
		}

		private DateTime GetLevelStartFailingTime(TrialXtreme.LevelInfo level)
		{
			long loginTime = Registry.settings.GetLong(GetLevelFailedKey(level), 0);
			// A stored 0 means no failure streak is being timed and reads as DateTime.MaxValue.
			return Mathf.Abs(loginTime) > float.Epsilon ? DateTime.FromBinary(loginTime) : DateTime.MaxValue;
		}

		private void SetLevelStartFailingTime(TrialXtreme.LevelInfo level, DateTime valueDateTime)
		{
			Registry.settings.Set(GetLevelFailedKey(level), valueDateTime.ToBinary());
		}

		/// <summary>
		/// Starts timing a failure streak on a level when its next level requires this one to be
		/// completed, the level has had five or more duel starts and it has never been won.
		/// </summary>
		private void OnLevelDuelStartedCountChanged(TrialXtreme.LevelInfo level)
		{
			if(level.nextLevel == null || !level.nextLevel.NeedComplelePrevious() || level.timesStartedDuel < 5 || level.wonRace)
			{
				return;
			}
			// A stored time later than now can only be the MaxValue marker, so an existing streak
			// keeps its original start time.
			if(GetLevelStartFailingTime(level) > DateTime.Now)
			{
				SetLevelStartFailingTime(level, DateTime.Now);
			}
		}

		[Serializable]
		public class SponsorLevelPack
		{
			public TrialXtreme.Package package; 
			public GASponsorship.ActionType name;
		}

		/// <summary>
		/// Levels whose failure streak started more than 7 days ago are reported. A MaxValue start
		/// gives a negative difference and never qualifies. After reporting, the start count and
		/// the streak timer are reset.
		/// </summary>
		private void CheckHardLevels()
		{
			foreach(var level in Assets.GetItems<TrialXtreme.LevelInfo>())
			{
				if(!level.wonRace && DateTime.Now - GetLevelStartFailingTime(level) > TimeSpan.FromDays(7))
				{
					var e = new GALevelNotCompleteAfterWeek() { action = GALevelNotCompleteAfterWeek.ActionType.LevelNotComplete, label = level.title, value = level.timesStartedDuel };
					FireGameAnalyticsEvent(e);
					FlurryService.Event(string.Format("{0}", e.category), new Dictionary<string, string>(){{"level", level.title}, {"fails", level.timesStartedDuel.ToString()}});
					level.timesStartedDuel = 0;
					SetLevelStartFailingTime(level, DateTime.MaxValue);
				}
			}
		}

		/// <summary>
		/// The member name is part of the persisted sponsorship key, so renaming a member causes
		/// its sponsorships to be reported again.
		/// </summary>
		public enum SposorAction
		{
			Unlock,
			Claim
		}
	}
}
