/*
 * Turns gameplay, social, purchase, ad and server notifications into analytics events:
 * GameAnalytics design, resource, progression and business events, plus some Facebook and AppLovin
 * events. The component sets itself as the static instance in Awake, subscribes to static game
 * events in OnEnable and removes them in OnDisable. Most handlers first check isInitialized, which
 * needs this instance, AnalyticsDataStorage and GameAnalyticsCustomDimensions to exist. Persistent
 * counters, flags and per-competition records live in AnalyticsDataStorage, which the handlers
 * read, update and save. Tournaments and duels move through statuses across calls: ride callbacks
 * create and start them, ProcessServerEvents marks them Closed, and ProcessServerEvent finishes
 * and reports them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using Vellatix.Gui;
using Vellatix.Analytics;
using Vellatix.Social;
using Vellatix.TrialXtreme.Gui;
using System.Collections.Generic;

namespace Vellatix.TrialXtreme.Analytics
{
	public class AnalyticsHelper : MonoBehaviour
	{
		/// <summary>
		/// These platform labels are passed to the AnalyticsDataStorage social checks and also form
		/// the second part of "Social" design events, so changing one changes both the storage
		/// lookup and the reported name.
		/// </summary>
		private const string SOCIAL_FACEBOOK_NAME = "Facebook";
		private const string SOCIAL_TWITTER_NAME = "Twitter";
		private const string SOCIAL_GOOGLE_NAME = "Google";
		/// <summary>
		/// This action label goes to CheckSocialAction together with a platform name, and it is the
		/// source type when a connect reward is reported.
		/// </summary>
		private const string SOCIAL_ACTION_CONNECT = "Connect";

		/// <summary>
		/// OnIAPSuccess, OnIAPFail and OnIAPCancel recognise purchases by reference comparison with
		/// these inspector-assigned items. The two subscription items also supply the name and
		/// price used in SubscriptionMonth.
		/// </summary>
		[SerializeField]
		private InappItem _starterPack;
		[SerializeField]
		private InappItem _unlockPrestigeShop;
		[SerializeField]
		private InappItem _subscriptionItem;
		[SerializeField]
		private InappItem _subscriptionSoItem;
		/// <summary>
		/// Showing one of these frames sets the shop-flow label. OnPostShow keeps the last matching
		/// entry, and its name tags every later ShopFlow purchase result.
		/// </summary>
		[SerializeField]
		private FrameName[] _shopFlowFromFrames;
		/// <summary>
		/// Milestone thresholds for CheckTime, in the same units as totalPlayMinutes. CheckTime
		/// takes the last qualifying entry in array order, so this list should stay ascending.
		/// </summary>
		[SerializeField]
		private int[] _minutesForLogging;
		/// <summary>
		/// Threshold lists for the count milestones. Each Check method reports only the largest
		/// reached threshold that is above the last one logged, so array order does not matter for
		/// these lists.
		/// </summary>
		[SerializeField]
		private int[] _racesForCacheForLogging;
		[SerializeField]
		private int[] _racesForLogging;
		[SerializeField]
		private int[] _duelsForLogging;
		[SerializeField]
		private int[] _tournamentsForLogging;
		[SerializeField]
		private int[] _coinsForLogging;
		/// <summary>
		/// Compared with CharacterPartInfo.character to label customisation spending. The girl
		/// rider's levelCups value also gates the unlock event in OnKeyChanged.
		/// </summary>
		[SerializeField]
		private CharacterInfo _guyRider;
		[SerializeField]
		private CharacterInfo _girlRider;

		/// <summary>
		/// OnReturningFromNotification casts incoming integer codes straight to this enum, so each
		/// member's position is its code (ContestWin is 0, Message is 7). Reordering or inserting
		/// members changes which name gets reported.
		/// </summary>
		public enum NotificationTypes
		{
			ContestWin,
			DuelWin,
			DuelLose,
			DuelYourTurn,
			DuelMiss,
			DuelMissSoon,
			SpecialOffer,
			Message,
		}

		public enum FinishReportAction
		{
			ContestReported,
		}

		[System.Serializable]
		public class FrameName
		{
			public UIFrameInfo frame;
			public string name;
		}

		/// <summary>
		/// Hands a ready-made event to whatever listens on the Messenger channel rather than
		/// calling the analytics service directly.
		/// </summary>
		public static void FireGameAnalyticsDesignEvent(GAEvent e)
		{
			Messenger.Invoke(GameAnalyticsService.EventType.GameAnalyticsEvent, e);
		}

		/// <summary>
		/// Each string becomes one part of a custom design event, so the number of arguments sets
		/// how deep the event is.
		/// </summary>
		public static void FireGameAnalyticsDesignEvent(params string[] eventParams)
		{
			GameAnalyticsService.SendCustomEvent(eventParams);
		}

		public static void FireGameAnalyticsProgressionEvent(string world, string level, GameAnalyticsSDK.GAProgressionStatus status)
		{
			GameAnalyticsService.SendProgressionEvent(status, world, level);
		}

		/// <summary>
		/// The price is sent in hundredths, rounded up: 1.5 becomes 150 and 2.25 becomes 225. The
		/// service call takes itemType before itemName, and the cart type is always "Shop".
		/// </summary>
		public static void FireGameAnalyticsBisinessEvent(string currency, float amount, string itemName, string itemType, string reciept, string signature)
		{
			GameAnalyticsService.SendBusinnessEvent(currency, Mathf.CeilToInt(amount * 100), itemType, itemName, "Shop", reciept, signature);
		}

		/// <summary>
		/// Every coin, fame and trophy flow in this class passes through here. While the static
		/// _isAfterIAP flag is set, the next resource event also fires one "ActionAfterIAP 2017"
		/// design event with its type, id and count. The flag is then cleared, so this extra event
		/// fires only once.
		/// </summary>
		public static void FireGameAnalyticsResourceEvent(GameAnalyticsSDK.GAResourceFlowType flowType, string currency, string itemType, string itemId, int count)
		{
			GameAnalyticsService.SendResourceEvent(flowType, currency, count, itemType, itemId);

            if (_isAfterIAP)
            {
                _isAfterIAP = false;
                FireGameAnalyticsDesignEvent("ActionAfterIAP 2017", itemType, itemId, count.ToString());
            }
		}

		/// <summary>
		/// True only when this instance, AnalyticsDataStorage and GameAnalyticsCustomDimensions all
		/// exist. Handlers that find it false return at once, so events that arrive earlier are
		/// dropped, not queued.
		/// </summary>
		public static bool isInitialized
		{
			get
			{
				return instance != null && AnalyticsDataStorage.instance != null && GameAnalyticsCustomDimensions.instance != null;
			}
		}

		/// <summary>
		/// Awake sets this; if more than one component wakes, the latest one wins.
		/// </summary>
		private static AnalyticsHelper _instance = null;

		public static AnalyticsHelper instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Runs the wait on the UI object's coroutine runner, so static code can call it even
		/// before this component exists.
		/// </summary>
		public static void GetSessionCount(System.Action<long> callback)
		{
			UI.instance.StartCoroutine(C_GetSessionCount(callback));
		}

		/// <summary>
		/// Polls once per frame with no timeout, so if either singleton never appears, the callback
		/// never runs.
		/// </summary>
		private static IEnumerator C_GetSessionCount(System.Action<long> callback)
		{
			// The loop ends once both instances exist.
			while (instance == null || AnalyticsDataStorage.instance == null)
			{
				yield return 0;
			}
			if (callback != null)
			{
				callback(AnalyticsDataStorage.instance.sessionsCount);
			}
		}

		/// <summary>
		/// True for 60 seconds after a login that follows a week-long absence (see C_FirstMinute).
		/// CheckMoney reports "CoinsClaim" while it holds.
		/// </summary>
		private bool _firstMinute = false;
		public bool firstMinute
		{
			get
			{
				return _firstMinute;
			}
		}
		/// <summary>
		/// A login after at least seven days away sets this flag, and the next ride creation clears
		/// it and reports that ride as the returning player's first action.
		/// </summary>
		private bool _afterLongTimeout = false;
		public bool afterLongTimeout
		{
			get
			{
				return _afterLongTimeout;
			}
		}

		private void Awake()
		{
			// Static access elsewhere depends on this being assigned; Unity runs Awake before
			// OnEnable and Start.
			_instance = this;
		}

		private IEnumerator Start()
		{
			// Baseline for LoginTime, so the reported login time counts seconds from this
			// component's first frame, not from app launch.
			_startTime = Time.time;

			// The storage may be created after this component, so the session increment waits for
			// it one frame at a time.
			while (AnalyticsDataStorage.instance == null)
			{
				yield return 0;
			}

            // Unity runs Start once per component lifetime, so a new instance of this component
            // counts another session.
            AnalyticsDataStorage.instance.IncreaseSessionCount();
			CheckSessions();
		}

		private void OnEnable()
		{
			// Each subscription here has a mirror in OnDisable. Adding one without its removal
			// leaves the static event pointing at a disabled or destroyed component, and
			// re-enabling would then deliver events twice.
			Messenger.AddListener<UnityEngine.UnityException>(UILogin.EventType.Login, OnLogin);
			Ride.rideCreated += OnRideCreated;
			Ride.rideStarted += OnRideStarted;
			Ride.rideFinished += OnRideFinished;
			Ride.rideFailed += OnRideFailed;
			KnockoutRide.knockoutRideFinished += OnDuelRideFinished;
			TournamentRide.contestRideFinished += OnTournamentRideFinished;
			SingleRide.singleRideFinished += OnSingleRideFinished;
			// DuelRide and DuelTrainingRide share one handler, so training duels are reported the
			// same way as vs-opponent races.
			DuelRide.duelRideFinished += OnVsOpponentRideFinished;
			DuelTrainingRide.duelRideFinished += OnVsOpponentRideFinished;
			AnalyticsCompetition.newCompetitionJoined += OnCompetitionJoined;

			FacebookSocial.loggedIn += OnFacebookLogin;
			FacebookSocial.loggedOut += OnFacebookLogout;
			FacebookSocial.sharedStats += OnFacebookShareStats;
			FacebookSocial.sharedPicture += OnFacebookSharePicture;

			TwitterSocial.loggedIn += OnTwitterLogin;
			TwitterSocial.loggedOut += OnTwitterLogout;
			TwitterSocial.sharedStats += OnTwitterShareStats;
			TwitterSocial.sharedPicture += OnTwitterSharePicture;

			GoogleSocial.loggedIn += OnGooglePlusLogin;
			GoogleSocial.loggedOut += OnGooglePlusLogout;
			GoogleSocial.sharedStats += OnGooglePlusShareStats;
			GoogleSocial.sharedPicture += OnGooglePlusSharePicture;

			VideoAdsController.videoAdsEnded += OnVideoAdsEnded;

			Messenger.AddListener<InappItem>(Billing.EventType.Success, OnIAPSuccess);
			Messenger.AddListener<InappItem>(Billing.EventType.Fail, OnIAPFail);
			Messenger.AddListener<InappItem>(Billing.EventType.Cancel, OnIAPCancel);

			RideCheckpoint.enter += OnCheckpointEnter;

			// Lets OnPostShow track which configured shop-entry frame was shown last.
			UIFrameInfo.afterShow += OnPostShow;

			AnalyticsEventsHelper.returningFromNotification += OnReturningFromNotification;
			AbstractAdsProvider.adRequested += OnAdRequested;
		}

		private void OnDisable()
		{
			// Must remove exactly the handlers that OnEnable added, with the same delegate
			// targets.
			Messenger.RemoveListener<UnityEngine.UnityException>(UILogin.EventType.Login, OnLogin);
			Ride.rideCreated -= OnRideCreated;
			Ride.rideStarted -= OnRideStarted;
			Ride.rideFinished -= OnRideFinished;
			Ride.rideFailed -= OnRideFailed;
			KnockoutRide.knockoutRideFinished -= OnDuelRideFinished;
			TournamentRide.contestRideFinished -= OnTournamentRideFinished;
			SingleRide.singleRideFinished -= OnSingleRideFinished;
			DuelRide.duelRideFinished -= OnVsOpponentRideFinished;
			DuelTrainingRide.duelRideFinished -= OnVsOpponentRideFinished;
			AnalyticsCompetition.newCompetitionJoined -= OnCompetitionJoined;

			FacebookSocial.loggedIn -= OnFacebookLogin;
			FacebookSocial.loggedOut -= OnFacebookLogout;
			FacebookSocial.sharedStats -= OnFacebookShareStats;
			FacebookSocial.sharedPicture -= OnFacebookSharePicture;

			TwitterSocial.loggedIn -= OnTwitterLogin;
			TwitterSocial.loggedOut -= OnTwitterLogout;
			TwitterSocial.sharedStats -= OnTwitterShareStats;
			TwitterSocial.sharedPicture -= OnTwitterSharePicture;

			GoogleSocial.loggedIn -= OnGooglePlusLogin;
			GoogleSocial.loggedOut -= OnGooglePlusLogout;
			GoogleSocial.sharedStats -= OnGooglePlusShareStats;
			GoogleSocial.sharedPicture -= OnGooglePlusSharePicture;

			VideoAdsController.videoAdsEnded -= OnVideoAdsEnded;

			Messenger.RemoveListener<InappItem>(Billing.EventType.Success, OnIAPSuccess);
			Messenger.RemoveListener<InappItem>(Billing.EventType.Fail, OnIAPFail);
			Messenger.RemoveListener<InappItem>(Billing.EventType.Cancel, OnIAPCancel);

			RideCheckpoint.enter -= OnCheckpointEnter;

			UIFrameInfo.afterShow -= OnPostShow;

			AnalyticsEventsHelper.returningFromNotification -= OnReturningFromNotification;
			AbstractAdsProvider.adRequested -= OnAdRequested;
		}

		/// <summary>
		/// ProcessRecievedSO creates this queue the first time it is needed, and Update drains it.
		/// It stays null until the first batch arrives.
		/// </summary>
		private Queue<SpecialOffer[]> _soChecksQueue = null;

		/// <summary>
		/// Handles at most one queued special-offer batch per frame, so a burst of batches is
		/// spread over several frames.
		/// </summary>
		private void Update()
		{
			if (!isInitialized)
			{
				return;
			}

			// isInitialized already covers the storage; the queue checks cover the case where
			// nothing has been enqueued yet.
			if (AnalyticsDataStorage.instance != null && _soChecksQueue != null && _soChecksQueue.Count > 0)
			{
				SpecialOffer[] soArray = _soChecksQueue.Dequeue();
				// Only offers returned by GetNotSavedRecievedSO are reported; the rest of the
				// batch produces no events.
				SpecialOffer[] recievedSO = AnalyticsDataStorage.instance.GetNotSavedRecievedSO(soArray);
				recievedSO.ForEach(so =>
				{
					// Joins the first item and newItem with '~' into one label. Offers without
					// items skip this event but can still be reported by the two checks below.
					if (so.items != null && so.items.Count() > 0)
					{
						FireGameAnalyticsDesignEvent("SpecialOffer", string.Format("{0}~{1}", so.items[0], so.newItem), "Recieved");
					}
					if (so.auto)
					{
						FireAutoSoReceived(so);
					}
					// An offer whose description parses in CheckAutoSo also gets an IAP/offer
					// event: iapNum 3 and offerNum 2 produce "3IAP", "Offer2", "Recieved".
					int iapNum, offerNum;
					if (CheckAutoSo(so, out iapNum, out offerNum))
					{
						FireGameAnalyticsDesignEvent("SpecialOffer", iapNum + "IAP", "Offer" + offerNum, "Recieved");
					}
				});
			}
		}

		private void OnReturningFromNotification(int notificationType)
		{
			if (!isInitialized)
			{
				return;
			}

			// The cast does not validate. An int with no matching member still yields a value, and
			// its ToString gives the number itself, so 9 reports "9".
			NotificationTypes type = (NotificationTypes)notificationType;
			FireGameAnalyticsDesignEvent("Returning", "From", type.ToString());
		}

		/// <summary>
		/// Starts with a null name, so purchase results that arrive before any configured frame is
		/// shown pass a null label part.
		/// </summary>
		private FrameName _lastFrame = new FrameName();
		private void OnPostShow(UIFrameInfo frame)
		{
			if (!isInitialized)
			{
				return;
			}

			// Frames not in the configured list leave _lastFrame unchanged. If several entries
			// share the frame, the last one in the array wins.
			_shopFlowFromFrames.ForEach(fn =>
			{
				if (fn.frame == frame)
				{
					_lastFrame = fn;
				}
			});
		}

		private void OnCheckpointEnter(RideCheckpoint checkpoint)
		{
			if (!isInitialized)
			{
				return;
			}


			AnalyticsRide ride = AnalyticsDataStorage.instance.currentAnalyticsRide;

			// In both tutorials, the first checkpoint is seen while the ride is still Started, and
			// every later one after the status became CheckPoint. A third or later checkpoint
			// therefore repeats the Check2 event.
			if (ride.type == AnalyticsRide.RideType.Tutorial)
			{
				if (ride.status == AnalyticsRide.RideStatus.Started)
				{
					FireGameAnalyticsDesignEvent("Tutorial", "Thai1Check1");
				}
				else if (ride.status == AnalyticsRide.RideStatus.CheckPoint)
				{
					FireGameAnalyticsDesignEvent("Tutorial", "Thai1Check2");
				}
			}
			else if (ride.type == AnalyticsRide.RideType.Tutorial2)
			{
				if (ride.status == AnalyticsRide.RideStatus.Started)
				{
					FireGameAnalyticsDesignEvent("Tutorial", "Thai2Check1");
				}
				else if (ride.status == AnalyticsRide.RideStatus.CheckPoint)
				{
					FireGameAnalyticsDesignEvent("Tutorial", "Thai2Check2");
				}
			}

			// Setting CheckPoint after the checks is what sends the next checkpoint to the second
			// branch. Moving this line above them would lose the Check1 event.
			ride.ChangeStatus(AnalyticsRide.RideStatus.CheckPoint);
		}

		private void OnLogin(System.Exception e)
		{
			if (!isInitialized)
			{
				return;
			}

			// Players with the adsDisable flag set trigger the Facebook first-purchase event on
			// every login.
			if (Profile.GetBool("adsDisable", null))
			{
				FacebookService.SendFirstInapp();
			}

			// This guard is per component, so the time since Start is sent only for the first
			// login after this component started.
			if (!_loginTimeSent)
			{
				_loginTimeSent = true;
				LoginTime(Time.time - _startTime);
			}

			System.DateTime lastLogin = AnalyticsDataStorage.instance.lastLoggedTime;
			// MinValue means no login has been stored yet, so a first-ever login is not treated as
			// a return. Days counts whole days only: 6 days 23 hours gives 6, which is not a
			// return, while 7 days 1 hour is.
			if(lastLogin != System.DateTime.MinValue && (System.DateTime.Now - lastLogin).Days >= 7)
			{
				// Opens the 60-second window during which CheckMoney reports a coin claim.
				StartCoroutine(C_FirstMinute());
				_afterLongTimeout = true;
				AnalyticsAction lastAction = AnalyticsDataStorage.instance.lastAction;
				if (lastAction != null)
				{
					FireGameAnalyticsDesignEvent("Returning", "LastAction", lastAction.type.ToString());
				}
				FireGameAnalyticsDesignEvent("Returning", "CoinsLose", AnalyticsDataStorage.instance.coinsLose.ToString());
				FireGameAnalyticsDesignEvent("Returning", "CoinsWin", AnalyticsDataStorage.instance.coinsWin.ToString());
			}
			else
			{
				_afterLongTimeout = false;
			}
			// Stamped after the check, so the next login measures the gap from this one.
			AnalyticsDataStorage.instance.lastLoggedTime = System.DateTime.Now;
		}

		public void ProcessServerEvent(ServerEvent serverEvent)
		{
			if (!isInitialized)
			{
				return;
			}

			// Tournament rewards only complete entries that ProcessServerEvents already moved to
			// Closed; a Joined entry with a matching id is ignored here.
			if (serverEvent.type == ServerEventType.TournamentReward)
			{
				var t = AnalyticsDataStorage.instance.tournaments
					.Where(tr => tr.status == AnalyticsTournament.TournamentStatus.Closed);
				t.ForEach(td =>
				{
					if (td.id == serverEvent.contextId)
					{
						td.status = AnalyticsTournament.TournamentStatus.Finished;
						CheckTournament(td);
					}
				});
				// CheckTournament also removes finished entries and saves. Repeating both here
				// makes removal and saving happen even when no entry matched.
				AnalyticsDataStorage.instance.RemoveFinishedTournaments();
				AnalyticsDataStorage.instance.Save();
			}
			else if (serverEvent.type == ServerEventType.KnockoutReward ||
				serverEvent.type == ServerEventType.KnockoutFail ||
				serverEvent.type == ServerEventType.KnockoutLose ||
				serverEvent.type == ServerEventType.KnockoutMiss)
			{
				// Every knockout outcome type takes the same path. Closed duels with this context
				// id are finished and passed to CheckDuel, which picks win or loss from the
				// playerWinner flag set earlier.
				AnalyticsDataStorage.instance.Save();

				var d = AnalyticsDataStorage.instance.duels
					.Where(dl => dl.status == AnalyticsDuel.DuelStatus.Closed);
				d.ForEach(dl =>
				{
					if (dl.id == serverEvent.contextId)
					{
						dl.status = AnalyticsDuel.DuelStatus.Finished;
						CheckDuel(dl);
					}
				});
				// Covers the case where no duel matched and CheckDuel never ran.
				AnalyticsDataStorage.instance.RemoveFinishedDuels();
				AnalyticsDataStorage.instance.Save();
			}
			else if (serverEvent.type == ServerEventType.CupReward)
			{
				// Cup rewards are reported once per server event id. The id is stored even when no
				// cup has that name, so such an event is never retried.
				var cups = Assets.GetItems<CupInfo>();

				if (!AnalyticsDataStorage.instance.serverEventIds.Contains(serverEvent.id))
				{
					CupInfo cup = cups.Where(c => c.name == serverEvent.contextId).FirstOrDefault();
					if (cup != null)
						OnRewardCup(cup.name, serverEvent.reward);
					AnalyticsDataStorage.instance.AddServerEventId(serverEvent.id);
				}
			}
			else if (serverEvent.type == ServerEventType.SeasonReward)
			{
				// The id is stored before reporting, so a repeat of the same season event is
				// skipped. GetLeagueName always returns "Outside League", so the league lookup
				// does not change the source type.
				if (!AnalyticsDataStorage.instance.serverEventIds.Contains(serverEvent.id))
				{
					AnalyticsDataStorage.instance.AddServerEventId(serverEvent.id);

					var league = Assets.GetSingleton<Leagues>().GetLeague(serverEvent.league);
					var leagueName = GetLeagueName(league);
					CurrencyFlowSource(serverEvent.reward, leagueName, serverEvent.contextId);
				}
			}
			else if (serverEvent.type == ServerEventType.Present)
			{
				// Presents are not deduplicated by id, so delivering the same event twice reports
				// the coins twice.
				CurrencyFlowSource(serverEvent.reward, "Gift", "Quaravo");
			}
		}

		/// <summary>
		/// Reconciles locally tracked competitions with server state: finished ones are marked
		/// Closed and outcome data is copied from the given events. ProcessServerEvent later moves
		/// Closed entries to Finished and reports them. Both fetches complete through callbacks, so
		/// this method does not fix their order relative to each other or to later calls.
		/// </summary>
		public void ProcessServerEvents(IEnumerable<ServerEvent> events)
		{
			if (!isInitialized)
			{
				return;
			}

			GameServer.GetContests(contests =>
			{
				// A Joined tournament that no longer appears in the contest list is treated as
				// over. If a TournamentReward event exists for it, the player is recorded as
				// winner with its reward and fame; otherwise the winner flag is left as it was.
				var t = AnalyticsDataStorage.instance.tournaments
					.Where(tr => tr.status == AnalyticsTournament.TournamentStatus.Joined);
				t.ForEach(td =>
				{
					Contest contest = contests.Where(e => e.id == td.id).FirstOrDefault();
					if (contest == null)
					{
						td.status = AnalyticsTournament.TournamentStatus.Closed;

						ServerEvent serverEvent = events.Where(se => se.type == ServerEventType.TournamentReward && se.contextId == td.id).FirstOrDefault();
						if (serverEvent != null)
						{
							td.playerWinner = true;
							td.reward = serverEvent.reward;
							td.fame = serverEvent.fame;
						}
					}
				});
			});

			GameServer.FetchKnockouts(knockouts =>
			{
				// Only duels still in progress are checked. A missing knockout, or one in the
				// Finished state, closes the duel.
				var d = AnalyticsDataStorage.instance.duels
					.Where(dl => dl.status != AnalyticsDuel.DuelStatus.Closed && dl.status != AnalyticsDuel.DuelStatus.Finished);
				d.ForEach(dl =>
				{
					Knockout knockout = knockouts.Where(k => k.contextId == dl.id).FirstOrDefault(); 
					if (knockout == null || knockout.state == KnockoutState.Finished)
					{
						dl.status = AnalyticsDuel.DuelStatus.Closed;

						// Takes the first event with the duel's context id, whatever its type.
						// Only the reward, lose, fail and miss types set the outcome; other types
						// leave the winner flag and rating unchanged.
						ServerEvent serverEvent = events.Where(se => se.contextId == dl.id).FirstOrDefault();
						if (serverEvent != null)
						{
							if (serverEvent.type == ServerEventType.KnockoutReward)
							{
								dl.playerWinner = true;
								dl.reward = serverEvent.reward;
								dl.ratingDiff = serverEvent.rating;
							}
							else if (serverEvent.type == ServerEventType.KnockoutLose ||
								serverEvent.type == ServerEventType.KnockoutFail ||
								serverEvent.type == ServerEventType.KnockoutMiss)
							{
								dl.playerWinner = false;
								dl.ratingDiff = serverEvent.rating;
							}
						}
					}
				});
			}, false);
		}

		/// <summary>
		/// For a finished tournament, a winner gets coin and fame source events, and every finished
		/// one gets a "Finished" event with its ride count. Input that is not finished only
		/// triggers cleanup and a save.
		/// </summary>
		private void CheckTournament(AnalyticsTournament tournament)
		{
			if (!isInitialized)
			{
				return;
			}

			if (tournament.status == AnalyticsTournament.TournamentStatus.Finished)
			{
				if (tournament.playerWinner)
				{
					CurrencyFlowSource(tournament.reward, "Tournament", tournament.tournamentName);
					FameFlowSource(tournament.fame, "Tournament", tournament.tournamentName);
				}

				FireGameAnalyticsDesignEvent(GetLeagueName(tournament.league), "Tournament", tournament.tournamentName,"Finished", tournament.tournamentRidesCount.ToString());
			}

			AnalyticsDataStorage.instance.RemoveFinishedTournaments();
			AnalyticsDataStorage.instance.Save();
		}

		private void CheckDuel(AnalyticsDuel duel)
		{
			if (!isInitialized)
			{
				return;
			}

			AnalyticsDataStorage.instance.Save();

			// fire analytics about first duels of bet means done player his first duel in current bet
			if (duel.playerWinner)
			{
				// playedBets makes "FirstDuel" fire once per bet amount, across wins and losses.
				// The first duel at bet 100 reports Win with "1" or Loss with "0", and later duels
				// at 100 report nothing.
				if (!AnalyticsDataStorage.instance.playedBets.Contains(duel.bet))
				{
					AnalyticsDataStorage.instance.playedBets.Add(duel.bet);
					FireGameAnalyticsDesignEvent("FirstDuel", duel.bet.ToString(), 
							"Win", "1");
				}

				// Revenge duels use the fixed "RevengeDuel" source type for coins, while trophies
				// still use knockoutTypeString.
				if (duel.knockoutType == KnockoutType.Revenge)
				{
					CurrencyFlowSource(duel.reward, "RevengeDuel", "Bet " + duel.bet);
				}
				else
				{
					CurrencyFlowSource(duel.reward, duel.knockoutTypeString, "Bet " + duel.bet);
				}
				TrophiesFlowSource(duel.ratingDiff, duel.knockoutTypeString, "Bet " + duel.bet);
			}
			else
			{

				if (!AnalyticsDataStorage.instance.playedBets.Contains(duel.bet))
				{
					AnalyticsDataStorage.instance.playedBets.Add(duel.bet);
					FireGameAnalyticsDesignEvent("FirstDuel", duel.bet.ToString(),
							"Loss", "0");
				}

				// Losses are reported as a positive trophy sink whatever the sign of ratingDiff:
				// -12 and 12 both give 12.
				int trophiesSink = duel.ratingDiff > 0 ? duel.ratingDiff : duel.ratingDiff * (-1);
				TrophiesFlowSink(trophiesSink, duel.knockoutTypeString, "Bet " + duel.bet);
			}

			// Sums both players' times stored by SetResults. For example, 20, 25, 30, 15, 20 and
			// 10 seconds give 120, which is reported as "2" minutes.
			float sumTime = 0;
			duel.results.ForEach(r => { sumTime += r; });

			// A duel with fewer than three results is set to Finished here, so RemoveFinishedDuels
			// below drops it.
			if (duel.results.Length < 3)
			{
				duel.status = AnalyticsDuel.DuelStatus.Finished;
			}

			FireGameAnalyticsDesignEvent(GetLeagueName(duel.league), duel.knockoutTypeString, "Bet " + duel.bet, "DuelComplete", (sumTime/60).ToString());

			// Completes the first-duel tracking, which OnRideCreated and OnRideStarted move from
			// None to Created to Started.
			if (AnalyticsDataStorage.instance.firstDuelStatus == AnalyticsRide.RideStatus.Started)
			{
               
				AnalyticsDataStorage.instance.firstDuelStatus = AnalyticsRide.RideStatus.Finished;
			}

			AnalyticsDataStorage.instance.RemoveFinishedDuels();
			AnalyticsDataStorage.instance.Save();
		}

		/// <summary>
		/// Runs as a coroutine on this component. Deactivating its GameObject or destroying the
		/// component stops it before the reset and can leave firstMinute true.
		/// </summary>
		private IEnumerator C_FirstMinute()
		{
			if (!isInitialized)
			{
				yield break;
			}

			_firstMinute = true;
			// WaitForSeconds follows scaled time, so a changed Time.timeScale stretches or shrinks
			// the window.
			yield return new WaitForSeconds(60);
			_firstMinute = false;
		}

		private void CheckSessions()
		{
		}

		/// <summary>
		/// Waits in turn for each of the three singletons that isInitialized needs. Each wait gets
		/// up to 5 seconds of game time and logs an error every frame. A timeout ends the wait
		/// silently, so callers must still check isInitialized; the worst case is about 15 seconds.
		/// </summary>
		public static IEnumerator C_InitAnalytics()
		{
			float startTime = Time.time;
			while (instance == null && Time.time - startTime < 5)
			{
				Debug.LogError("Wait for AnalyticsHelper instance");
				yield return 0;
			}

			startTime = Time.time;
			while (AnalyticsDataStorage.instance == null && Time.time - startTime < 5)
			{
				Debug.LogError("Wait for AnalyticsDataStorage instance");
				yield return 0;
			}

			startTime = Time.time;
			while (GameAnalyticsCustomDimensions.instance == null && Time.time - startTime < 5)
			{
				Debug.LogError("Wait for GameAnalyticsCustomDimensions instance");
				yield return 0;
			}
		}

		private void OnApplicationPause(bool pause)
		{
			if (!isInitialized)
			{
				return;
			}

			// Only pausing saves the storage; resuming does nothing here.
			if (pause)
			{
				if (AnalyticsDataStorage.instance != null)
				{
					AnalyticsDataStorage.instance.Save();
				}
			}
		}

		private void OnApplicationQuit()
		{
		}
		#region Social

		private void OnFacebookLogin()
		{
			if (!isInitialized)
			{
				return;
			}

			StartCoroutine(C_OnFacebookLogin());
		}

		/// <summary>
		/// Waits for global settings because the login reward is read from them. Unlike the Twitter
		/// handler, this runs as a coroutine and polls one frame at a time.
		/// </summary>
		private IEnumerator C_OnFacebookLogin()
		{
			if (!isInitialized)
			{
				yield break;
			}

			while (Config.globalSettings == null)
			{
				yield return 0;
			}

			// "Connected" is reported only when CheckSocialConnected returns true, while the
			// reward check below runs on every login.
			if (AnalyticsDataStorage.instance.CheckSocialConnected(SOCIAL_FACEBOOK_NAME))
			{
				SocialEvent(SOCIAL_FACEBOOK_NAME, "Connected", null);
			}
			// The configured reward is floored, so 150.9 becomes 150. A zero or negative value
			// reports no coins, but CheckSocialAction is still called.
			CheckSocialReward(Mathf.FloorToInt(Config.globalSettings["facebookLogin"]), SOCIAL_FACEBOOK_NAME,
				SOCIAL_ACTION_CONNECT);
		}

		private void OnFacebookLogout()
		{
			if (!isInitialized)
			{
				return;
			}

			if (AnalyticsDataStorage.instance.CheckSocialDisconnected(SOCIAL_FACEBOOK_NAME))
			{
				SocialEvent(SOCIAL_FACEBOOK_NAME, "Disconnected", null);
			}
		}

		private void OnFacebookShareStats()
		{
			if (!isInitialized)
			{
				return;
			}

			SocialEvent(SOCIAL_FACEBOOK_NAME, "Shared", "Stats");
		}

		private void OnFacebookSharePicture()
		{
			if (!isInitialized)
			{
				return;
			}

			SocialEvent(SOCIAL_FACEBOOK_NAME, "Shared", "Picture");
		}

		private void OnTwitterLogin()
		{
			if (!isInitialized)
			{
				return;
			}

			if (AnalyticsDataStorage.instance.CheckSocialConnected(SOCIAL_TWITTER_NAME))
			{
				SocialEvent(SOCIAL_TWITTER_NAME, "Connected", null);
			}
			// Reads global settings directly with no wait, unlike the Facebook and Google
			// handlers.
			CheckSocialReward(Mathf.FloorToInt(Config.globalSettings["twitterLogin"]), SOCIAL_TWITTER_NAME,
				SOCIAL_ACTION_CONNECT);
		}

		private void OnTwitterLogout()
		{
			if (!isInitialized)
			{
				return;
			}

			if (AnalyticsDataStorage.instance.CheckSocialDisconnected(SOCIAL_TWITTER_NAME))
			{
				SocialEvent(SOCIAL_TWITTER_NAME, "Disconnected", null);
			}
		}

		private void OnTwitterShareStats()
		{
			if (!isInitialized)
			{
				return;
			}

			SocialEvent(SOCIAL_TWITTER_NAME, "Shared", "Stats");
		}

		private void OnTwitterSharePicture()
		{
			if (!isInitialized)
			{
				return;
			}

			SocialEvent(SOCIAL_TWITTER_NAME, "Shared", "Picture");
		}

		private void OnGooglePlusLogin()
		{
			if (!isInitialized)
			{
				return;
			}

			StartCoroutine(C_OnGooglePlusLogin());
		}

		private IEnumerator C_OnGooglePlusLogin()
		{
			if (!isInitialized)
			{
				yield break;
			}

			while (Config.globalSettings == null)
			{
				yield return 0;
			}

			if (AnalyticsDataStorage.instance.CheckSocialConnected(SOCIAL_GOOGLE_NAME))
			{
				SocialEvent(SOCIAL_GOOGLE_NAME, "Connected", null);
			}
			CheckSocialReward(Mathf.FloorToInt(Config.globalSettings["googleLogin"]), SOCIAL_GOOGLE_NAME,
				SOCIAL_ACTION_CONNECT);
		}

		private void OnGooglePlusLogout()
		{
			if (!isInitialized)
			{
				return;
			}

			if (AnalyticsDataStorage.instance.CheckSocialDisconnected(SOCIAL_GOOGLE_NAME))
			{
				SocialEvent(SOCIAL_GOOGLE_NAME, "Disconnected", null);
			}
		}

		private void OnGooglePlusShareStats()
		{
			if (!isInitialized)
			{
				return;
			}

			SocialEvent(SOCIAL_GOOGLE_NAME, "Shared", "Stats");
		}

		private void OnGooglePlusSharePicture()
		{
			if (!isInitialized)
			{
				return;
			}

			SocialEvent(SOCIAL_GOOGLE_NAME, "Shared", "Picture");
		}

		/// <summary>
		/// The reward is 0, so no coin event is ever sent through this overload; only the callback
		/// runs on a new action.
		/// </summary>
		private void CheckSocialReward(string socialName, string action, System.Action succesNewCallback)
		{
			if (!isInitialized)
			{
				return;
			}

			CheckSocialReward(0, socialName, action, succesNewCallback);
		}

		private void CheckSocialReward(int reward, string socialName, string action)
		{
			if (!isInitialized)
			{
				return;
			}

			CheckSocialReward(reward, socialName, action, null);
		}

		/// <summary>
		/// CheckSocialAction decides whether this is a new action. A coin source is reported only
		/// for positive rewards, and the callback runs only when the action is new.
		/// </summary>
		private void CheckSocialReward(int reward, string socialName, string action, System.Action succesNewCallback)
		{
			if (!isInitialized)
			{
				return;
			}

			if (AnalyticsDataStorage.instance.CheckSocialAction(socialName, action))
			{
				if (reward > 0)
				{
					CurrencyFlowSource(reward, action, socialName);
				}

				if (succesNewCallback != null)
				{
					succesNewCallback();
				}
			}
		}
		#endregion

		#region Social

		/// <summary>
		/// Static, so all instances share it, and the static FireGameAnalyticsResourceEvent reads
		/// it.
		/// </summary>
		static bool _isAfterIAP;

		private void SocialEvent(string social, string action, string prm)
		{
			if (!isInitialized)
			{
				return;
			}

			// A null or empty extra part is dropped, giving a three-part event instead of a
			// four-part one with an empty part.
			if (string.IsNullOrEmpty(prm))
			{
				FireGameAnalyticsDesignEvent("Social", social, action);
			}
			else
			{
				FireGameAnalyticsDesignEvent("Social", social, action, prm);
			}
		}
		#endregion

		#region Rides

		/// <summary>
		/// Creates the analytics record for the ride and reports a race count for its type. For
		/// duels and tournaments it also records first-participation snapshots, and any ride ends
		/// the long-absence state. Later ride handlers work on the storage's currentAnalyticsRide
		/// instead of the Ride argument.
		/// </summary>
		private void OnRideCreated(Ride ride)
		{
			if (!isInitialized)
			{
				return;
			}

			AnalyticsRide analyticsRide = AnalyticsDataStorage.instance.CreateRide(ride);

			AnalyticsCompetition competition = AnalyticsDataStorage.instance.GetRideCompetition(analyticsRide);

			if(analyticsRide.type == AnalyticsRide.RideType.Duel)
			{
				// A Duel ride whose competition is not an AnalyticsDuel fires no events here.
				AnalyticsDuel duel = competition as AnalyticsDuel;

				if (duel != null)
				{
					FireGameAnalyticsDesignEvent("NumberOfRaces", "Duel");

					// Only the first ride of a duel sees Created, so "Created" fires once; the
					// status then stays Started for later rides.
					if (duel.status == AnalyticsDuel.DuelStatus.Created)
					{
						FireGameAnalyticsDesignEvent(GetLeagueName(duel.league), "Duel", "Bet " + duel.bet, "Created");
					}
					duel.status = AnalyticsDuel.DuelStatus.Started;
					if (AnalyticsDataStorage.instance.firstDuelStatus == AnalyticsRide.RideStatus.None)
					{
						// The first-duel snapshot fires only while the knockoutsReported pref
						// equals 1. With any other value the status stays None, and the snapshot
						// is tried again on the next duel ride.
						if (Profile.GetInt("knockoutsReported", null) == 1)
						{
							// Counts completed levels across all packages: two packages with 3 and
							// 4 completed levels give 7.
							int completedLevels = 0;
							AnalyticsDataStorage.instance.firstDuelStatus = AnalyticsRide.RideStatus.Created;
							Assets.GetItems<Package>().ForEach(p =>
							{
								completedLevels += p.levels.Where(l => l.isCompleted).Count();
							});

							FireGameAnalyticsDesignEvent("FirstDuel", "UniqueLevel", completedLevels.ToString());
							FireGameAnalyticsDesignEvent("FirstDuel", "NonUniqueLevel",
								Profile.GetInt("levelsReported", null).ToString());
							FireGameAnalyticsDesignEvent("FirstDuel", "MinutesPlayed",
								AnalyticsDataStorage.instance.totalPlayMinutes.ToString());
						}
					}
				}
			}
			else if (analyticsRide.type == AnalyticsRide.RideType.Tournament)
			{
				// This count event fires for every Tournament ride, even when no
				// AnalyticsTournament is found.
				FireGameAnalyticsDesignEvent("NumberOfRaces", "Tournament");

				AnalyticsTournament tournament = competition as AnalyticsTournament;
				if (tournament != null)
				{
					// The entry bet is counted as lost up front and reported as a coin sink, once
					// per tournament ride.
					AnalyticsDataStorage.instance.coinsLose += tournament.bet;
					CurrencyFlowSink(tournament.bet, "Tournament", tournament.tournamentName);

					// Unlike the duel snapshot, this one has no pref condition; it fires the first
					// time a tournament ride is created.
					if (AnalyticsDataStorage.instance.firstTounamentRideStatus == AnalyticsRide.RideStatus.None)
					{
						int completedLevels = 0;
						AnalyticsDataStorage.instance.firstTounamentRideStatus = AnalyticsRide.RideStatus.Created;
						Assets.GetItems<Package>().ForEach(p =>
						{
							completedLevels += p.levels.Where(l => l.isCompleted).Count();
						});

						FireGameAnalyticsDesignEvent("FirstTournament", "UniqueLevel", completedLevels.ToString());
						FireGameAnalyticsDesignEvent("FirstTournament", "NonUniqueLevel",
							Profile.GetInt("levelsReported", null).ToString());
						FireGameAnalyticsDesignEvent("FirstTournament", "MinutesPlayed",
							AnalyticsDataStorage.instance.totalPlayMinutes.ToString());
					}
				}

			}
			else if (analyticsRide.type == AnalyticsRide.RideType.Tutorial)
			{
				FireGameAnalyticsDesignEvent("Tutorial", "Thai1Start");
			}
			else if (analyticsRide.type == AnalyticsRide.RideType.Tutorial2)
			{
				FireGameAnalyticsDesignEvent("Tutorial", "Thai2Start",
					AnalyticsDataStorage.instance.tutorialsSettingsChanged ? "SettingsChanged" : "NoChange");
			}
			else if (analyticsRide.type == AnalyticsRide.RideType.ForCash)
			{
				FireGameAnalyticsDesignEvent("NumberOfRaces", "ForCash");
			}
			else if (analyticsRide.type == AnalyticsRide.RideType.Single)
			{
				FireGameAnalyticsDesignEvent("NumberOfRaces", "Training");
			}

			// Any ride clears the flag, so only the first ride after a long absence is reported.
			// Tutorial rides clear it without reporting.
			if (afterLongTimeout)
			{
				_afterLongTimeout = false;
				if (analyticsRide.type == AnalyticsRide.RideType.Duel)
				{
					FireGameAnalyticsDesignEvent("Returning", "FirstAction", "Duel");
				}
				else if (analyticsRide.type == AnalyticsRide.RideType.Tournament)
				{
					FireGameAnalyticsDesignEvent("Returning", "FirstAction", "Tournament");
				}
				else if (analyticsRide.type == AnalyticsRide.RideType.ForCash ||
					analyticsRide.type == AnalyticsRide.RideType.Single ||
					analyticsRide.type == AnalyticsRide.RideType.VsFriend)
				{
					FireGameAnalyticsDesignEvent("Returning", "FirstAction", "Race");
				}
			}
		}

		/// <summary>
		/// Moves first-duel and first-tournament tracking from Created to Started, and marks the
		/// current analytics ride Started.
		/// </summary>
		private void OnRideStarted(Ride ride)
		{
			if (!isInitialized)
			{
				return;
			}

			AnalyticsRide analyticsRide = AnalyticsDataStorage.instance.currentAnalyticsRide;

			AnalyticsCompetition competition = AnalyticsDataStorage.instance.GetRideCompetition(analyticsRide);

			if (analyticsRide.type == AnalyticsRide.RideType.Duel)
			{
				if (AnalyticsDataStorage.instance.firstDuelStatus == AnalyticsRide.RideStatus.Created)
				{
					AnalyticsDataStorage.instance.firstDuelStatus = AnalyticsRide.RideStatus.Started;
				}
				// Fires on every duel ride start while the pref equals exactly 50, not once the
				// count passes 50.
				if(Profile.GetInt("knockoutsReported", null) == 50)
				{
					FacebookService.SendSimpleEvent("users who did more than 50 dules");
				}
			}

			if (analyticsRide.type == AnalyticsRide.RideType.Tournament)
			{
				if (AnalyticsDataStorage.instance.firstTounamentRideStatus == AnalyticsRide.RideStatus.Created)
				{
					AnalyticsDataStorage.instance.firstTounamentRideStatus = AnalyticsRide.RideStatus.Started;
				}

			}

			if (analyticsRide.type == AnalyticsRide.RideType.Tutorial)
			{
					FireGameAnalyticsDesignEvent("Tutorial", "Thai1Move");
			}

			if (analyticsRide.type == AnalyticsRide.RideType.ForCash ||
			    analyticsRide.type == AnalyticsRide.RideType.Single || 
			    analyticsRide.type == AnalyticsRide.RideType.VsFriend)
			{
				// Races of these types reset the failure count that OnRideFailed increments.
				AnalyticsDataStorage.instance.lastRideFailures = 0;
			}
			// OnCheckpointEnter reads this Started status to pick the first checkpoint event.
			analyticsRide.ChangeStatus(AnalyticsRide.RideStatus.Started);
		}

		private void OnRideFailed(Ride ride)
		{
			if (!isInitialized)
			{
				return;
			}

			AnalyticsDataStorage.instance.lastRideFailures++;

			// Uses the static Ride state, not the argument, to decide the ride type and the level.
			if (Ride.concreteRide is DuelRide)
			{
				FireGameAnalyticsProgressionEvent(Ride.selectedLevel.package.name, Ride.selectedLevel.name, GameAnalyticsSDK.GAProgressionStatus.Fail);
			}

		}

		private void OnRideFinished(Ride ride)
		{
			if (!isInitialized)
			{
				return;
			}

			// Runs for every finished ride, before the type-specific events.
			AnalyticsDataStorage.instance.IncrementAllRidesCountAndCheck();

			AnalyticsRide analyticsRide = AnalyticsDataStorage.instance.currentAnalyticsRide;

			analyticsRide.ChangeStatus(AnalyticsRide.RideStatus.Finished);
			if (analyticsRide.type == AnalyticsRide.RideType.Tutorial)
			{
				FireGameAnalyticsDesignEvent("Tutorial", "Thail1Complete", ride.distanceTime.ToString());
			}
			else if (analyticsRide.type == AnalyticsRide.RideType.Tutorial2)
			{
				FireGameAnalyticsDesignEvent("Tutorial", "Thail2Complete");
			}

			// Like the 50-duel check, this matches only when the pref is exactly 10 at finish
			// time.
			if(Profile.GetInt("levelsReported", null) == 10)
			{
				FacebookService.SendSimpleEvent("User raced 10 races");
			}

			if(analyticsRide.type == AnalyticsRide.RideType.Duel)
			{
				
				// The counter rises by one per finished duel race, so this event fires once, when
				// the tenth duel race finishes.
				AnalyticsDataStorage.instance.duelRacesCounter++;
				if (AnalyticsDataStorage.instance.duelRacesCounter == 10)
				{
					FacebookService.SendSimpleEvent("User that played 10 duels");

					
				}

			}

		}

		/// <summary>
		/// Stores the player's results followed by the opponent's in the duel record and reports
		/// the latest race time. In standard and friend knockouts, the bet counts as spent after
		/// the player's first race. Once both sides have three results, a loss is finalised at
		/// once, while a win waits for the server reward path.
		/// </summary>
		private void OnDuelRideFinished(Knockout knockOut)
		{
			if (!isInitialized)
			{
				return;
			}

			// Knockouts that have no tracked duel are ignored.
			var duel = AnalyticsDataStorage.instance.GetRideCompetition(knockOut.contextId) as AnalyticsDuel;

			if (duel == null)
			{
				return;
			}

			duel.knockOut = knockOut;

			// Order matters: SetResults receives the player's times first, then the opponent's.
			var results = new List<float>(knockOut.GetMyResults());
			results.AddRange(knockOut.GetOpponentResults());
			duel.SetResults(results.ToArray());

			if (duel != null)
			{
				float sumTime = 0;
				duel.results.ForEach(r => { sumTime += r; });
				// Reports the player's most recent time; Last throws if GetMyResults is empty.
				FireGameAnalyticsDesignEvent(GetLeagueName(duel.league), duel.knockoutTypeString, "DuelAmount", "RaceComplete", knockOut.GetMyResults().Last().ToString());

				if (knockOut.GetMyResults().Count == 1)
				{
					if (knockOut.knockoutType == KnockoutType.Standard ||
						knockOut.knockoutType == KnockoutType.Friend)
					{
						AnalyticsDataStorage.instance.coinsLose += knockOut.bet;
						CurrencyFlowSink(knockOut.bet, duel.knockoutTypeString, "Bet " + knockOut.bet);
					}
				}
				else if (knockOut.GetOpponentResults().Count == 3 &&
						knockOut.GetMyResults().Count == 3)
				{
					// Any winner value other than the opponent's id counts as a win for the
					// player.
					duel.playerWinner = knockOut.winner != knockOut.opponentId;
					if (!duel.playerWinner)
					{
						duel.status = AnalyticsDuel.DuelStatus.Finished;
						// A finished loss is reported with zero rating change instead of waiting
						// for the server's rating.
						duel.ratingDiff = 0;
						CheckDuel(duel); 
					}
				}
			}
		}

		private void OnTournamentRideFinished(Contest contest)
		{
			if (!isInitialized)
			{
				return;
			}

			// Counts every tournament race, and completes the first-tournament tracking when a
			// Started first ride finishes.
			AnalyticsDataStorage.instance.tournamentRacesCounter++;
			if (AnalyticsDataStorage.instance.firstTounamentRideStatus == AnalyticsRide.RideStatus.Started)
			{
				AnalyticsDataStorage.instance.firstTounamentRideStatus = AnalyticsRide.RideStatus.Finished;
			}
		}

		private void OnSingleRideFinished(Score context, RideResult rideResult)
		{
			if (!isInitialized)
			{
				return;
			}

			AnalyticsRide analyticsRide = AnalyticsDataStorage.instance.currentAnalyticsRide;

			// The level comes from the current analytics ride's levelName, not from the score
			// argument, and is stored with its current completion state.
			LevelInfo level = Assets.GetItem<LevelInfo>(AnalyticsDataStorage.instance.currentAnalyticsRide.levelName);

			AnalyticsDataStorage.instance.AddLevel(level, level.isCompleted);

			if (rideResult.coinsForTasks > 0)
			{
				CurrencyFlowSource(rideResult.coinsForTasks, "Race", "Stars");
			}
		}

		private void OnVsOpponentRideFinished(Score context, RideResult rideResult)
		{
			if (!isInitialized)
			{
				return;
			}

			// Here the level comes from the score's level field instead of the current analytics
			// ride.
			LevelInfo level = Assets.GetItem<LevelInfo>(context.level);
			AnalyticsDataStorage.instance.AddLevel(level, level.isCompleted);

			// Only paid races are reported. A coinsForDuel of zero is a loss, added to coinsLose
			// and sunk; otherwise the bet is reported as a source, plus any task coins. Bet 100
			// with coinsForDuel 0 gives a 100-coin sink.
			if (context.bet > 0)
			{
				if (rideResult.coinsForDuel == 0)
				{
					AnalyticsDataStorage.instance.coinsLose += context.bet;
					CurrencyFlowSink(context.bet, "Race", "ForCash");
				}
				else
				{
					CurrencyFlowSource(context.bet, "Race", "ForCash");
					if (rideResult.coinsForTasks > 0)
					{
						CurrencyFlowSource(rideResult.coinsForTasks, "Race", "Stars");
					}
				}
			}

			// Progression completion is sent only for DuelRide, with the package name as world and
			// the level name as level.
			if (Ride.concreteRide is DuelRide)
			{
				FireGameAnalyticsProgressionEvent(level.package.name, level.name, GameAnalyticsSDK.GAProgressionStatus.Complete);
			}
		}

		public void CompleteTournament(string id)
		{
			if (!isInitialized)
			{
				return;
			}

			AnalyticsCompetition competition = AnalyticsDataStorage.instance.GetRideCompetition(id);
		}
		#endregion

		#region Business Events

		/// <summary>
		/// Tags the result with the last shop-entry frame and reports coins and special-offer
		/// purchases. It also forwards an AppLovin event, then saves both the storage and
		/// PlayerPrefs.
		/// </summary>
		private void OnIAPSuccess(InappItem item)
		{
			if (!isInitialized)
			{
				return;
			}

			// Items are matched by reference, so only the exact assets assigned in the inspector
			// match.
			if (item == _starterPack)
			{
				FireGameAnalyticsDesignEvent("Tutorial", "FirstPurchase", "Succesful");
			}

			else if (item == _unlockPrestigeShop)
			{
				UnlockPrestigeShop();
			}
			else if (item == _subscriptionItem || item == _subscriptionSoItem)
			{
				FireGameAnalyticsDesignEvent("Subscription", "Bought");
				// The bought time and item name are overwritten only when the stored bought time
				// lies in the future; an earlier stored time is kept.
				if (Subscription.subscriptionBoughtTime > System.DateTime.Now)
				{
					Subscription.subscriptionBoughtTime = System.DateTime.Now;
					Subscription.subscriptionItemName = item.name;
				}
			}

			// Every successful purchase gets this event, whatever the item.
			FireGameAnalyticsDesignEvent("ShopFlow", _lastFrame.name, "Sucessful");

			if (item.coins > 0)
			{
				CurrencyFlowSource(item.coins, "IAP", item.name);
			}

			// Wraps the offer linked to this item in a one-element array so the usual bought-offer
			// reporting applies.
			ProcessBoughtSO(new SpecialOffer[] { Shop.GetSpecialOffer(item) });
			ProcessAutoSoIap(item);

			// The amount is item.newPrice, and the currency is always "USD".
			AppLovin.TrackEvent("iap", new Dictionary<string, string>
			                   {
				{"product_id", item.name},
				{"amount", item.newPrice.ToString()},
				{"currency", "USD"},
			});

			AnalyticsDataStorage.instance.Save();
			PlayerPrefs.Save();
            
		}

		public void UnlockPrestigeShop()
		{
			if (!isInitialized)
			{
				return;
			}
			// The storage flag makes this milestone fire once for as long as the storage keeps it
			// set.
			if (!AnalyticsDataStorage.instance.prestigeShopUnlocked)
			{
				AnalyticsDataStorage.instance.prestigeShopUnlocked = true;
				FireGameAnalyticsDesignEvent("Milestones", "EnterVIP");
			}
		}

		private void OnIAPFail(InappItem item)
		{
			if (!isInitialized)
			{
				return;
			}

			Debug.Log("      >>>>>>>>>>>>>>>      OnIAPFail " + item.name);

			if (item == _starterPack)
			{
				FireGameAnalyticsDesignEvent("Tutorial", "FirstPurchase", "NonSuccesful");
			}

			// The status string contains a no-break space, so it differs from the same text with a
			// plain space.
			FireGameAnalyticsDesignEvent("ShopFlow", _lastFrame.name, "Not\u00A0Succesful");
		}

		private void OnIAPCancel(InappItem item)
		{
			if (!isInitialized)
			{
				return;
			}

			Debug.Log("      >>>>>>>>>>>>>>>      OnIAPCancel " + item.name);

			if (item == _starterPack)
			{
				FireGameAnalyticsDesignEvent("Tutorial", "FirstPurchase", "NonSuccesful");
			}

			// Failure and cancel produce identical events.
			FireGameAnalyticsDesignEvent("ShopFlow", _lastFrame.name, "Not\u00A0Succesful");
		}
		#endregion

		#region Progression Events

		public void CompletePack(Package package)
		{
			if (!isInitialized)
			{
				return;
			}

			// Tags the pack with totalPlayDays from the storage.
			FireGameAnalyticsDesignEvent("PackCompleted", package.name, AnalyticsDataStorage.instance.totalPlayDays.ToString());
		}

		public void LevelMasterEvent(LevelInfo level)
		{
			if (!isInitialized)
			{
				return;
			}

			FireGameAnalyticsDesignEvent("LevelMaster", level.package.name, level.name, AnalyticsDataStorage.instance.totalPlayDays.ToString());
		}

		public void PackageMasterEvent(Package package)
		{
			if (!isInitialized)
			{
				return;
			}

			FireGameAnalyticsDesignEvent("PackageMaster", package.name, AnalyticsDataStorage.instance.totalPlayDays.ToString());
		}

		private void OnCompetitionJoined(AnalyticsCompetition competition)
		{
			if (!isInitialized)
			{
				return;
			}

			// Only tournament joins are reported; the cast relies on the type field matching the
			// actual object.
			if (competition.type == AnalyticsCompetition.CompetitionType.Tournament)
			{
				AnalyticsTournament tournament = competition as AnalyticsTournament;
				FireGameAnalyticsDesignEvent(GetLeagueName(tournament.league), "Tournament", tournament.tournamentName, "Joined");
			}
		}
		#endregion

		/// <summary>
		/// Ignores its argument and always returns "Outside League", so every league-labelled event
		/// here shares that label.
		/// </summary>
		public static string GetLeagueName(LeagueInfo league)
		{
			return "Outside League";
		}

		#region Milestones

		/// <summary>
		/// Reports the most recently passed play-time milestone from _minutesForLogging. Among
		/// entries above loggedTime and at most totalPlayMinutes, the last in array order wins, so
		/// an ascending list yields the largest.
		/// </summary>
		public void CheckTime()
		{
			if (!isInitialized)
			{
				return;
			}

			var time = AnalyticsDataStorage.instance.totalPlayMinutes;
			float minute = 0;

			// Skips the scan when play time is below what was already logged.
			if (time >= AnalyticsDataStorage.instance.loggedTime)
			{
				foreach(var milliseconds in _minutesForLogging)
				{
					if (milliseconds > AnalyticsDataStorage.instance.loggedTime &&
						milliseconds <= time)
						minute = milliseconds;
				}
			}

			// minute stays 0 when no threshold qualifies, so nothing is stored or sent.
			if (minute > 0)
			{
				AnalyticsDataStorage.instance.loggedTime = minute;

				string value = string.Format("{0}M", minute);

				// The label switches units. 600 minutes gives 10 hours, which is not above 10, so
				// "600M"; 720 gives "12H"; 2880 gives 48 hours and 2 days, so "2D". The values are
				// floats, so results that are not whole keep their fraction.
				var h =  minute / 60;
				var d =  h / 24;
				if (d > 1)
				{
					value = string.Format("{0}D", d);
				} 
				else if (h > 10)
				{
					value = string.Format("{0}H", h);
				}

				FireGameAnalyticsDesignEvent("Milestones", "TimePlayed", value);
			}
		}

		/// <summary>
		/// Reports the largest threshold that forCacheRidesCounter has reached and that is above
		/// the last logged one. With thresholds 1, 5 and 10, a count of 7 and 1 already logged, it
		/// reports 5; thresholds skipped in between are never reported.
		/// </summary>
		public void CheckForCacheRaces()
		{
			if (!isInitialized)
			{
				return;
			}

			var count = AnalyticsDataStorage.instance.forCacheRidesCounter;
			int race = 0;
			foreach (var raceCount in _racesForCacheForLogging)
			{
				if (raceCount <= count && (race < raceCount &&
					raceCount > AnalyticsDataStorage.instance.forCacheRidesCounterLogged))
				{
					race = raceCount;
				}
			}

			if (race > 0)
			{
				AnalyticsDataStorage.instance.forCacheRidesCounterLogged = race;
				// The fourth part uses totalPlayTimeRounded, while the other count milestones use
				// totalPlayTime.
				FireGameAnalyticsDesignEvent("Milestones", "RaceForCash", race.ToString(), 
					AnalyticsDataStorage.instance.totalPlayTimeRounded.ToString());
			}
		}

		/// <summary>
		/// Same selection as CheckForCacheRaces, applied to trainingRacesCounter, with labels such
		/// as "5Races".
		/// </summary>
		public void CheckTrainingRacesCount()
		{
			if (!isInitialized)
			{
				return;
			}

			var count = AnalyticsDataStorage.instance.trainingRacesCounter;
			int race = 0;
			foreach (var raceCount in _racesForLogging)
			{
				if (raceCount <= count && (race < raceCount &&
					raceCount > AnalyticsDataStorage.instance.trainingRacesCounterLogged))
				{
					race = raceCount;
				}
			}

			if (race > 0)
			{
				AnalyticsDataStorage.instance.trainingRacesCounterLogged = race;
				FireGameAnalyticsDesignEvent("Milestones", "Races", string.Format("{0}Races", race),
					AnalyticsDataStorage.instance.totalPlayTime.ToString());
			}
		}

		public void CheckMoney()
		{
			if (!isInitialized)
			{
				return;
			}

			var coins = AnalyticsDataStorage.instance.coinsWin;
			int coin = 0;
			// Thresholds are compared against coinsWin and coinsEarnedLogged.
			foreach (var coinCount in _coinsForLogging)
			{
				if (coinCount <= coins && (coin < coinCount &&
					coinCount > AnalyticsDataStorage.instance.coinsEarnedLogged))
				{
					coin = coinCount;
				}
			}

			if (coin > 0)
			{
				AnalyticsDataStorage.instance.coinsEarnedLogged = coin;
				// Integer division truncates: 2500 gives "2K", 999 gives "0K" and 2,500,000 gives
				// "2M".
				string value = string.Format("{0}K", coin / 1000);

				if (coin >= 1000000)
				{
					value = string.Format("{0}M", coin / 1000000);
				} 
				FireGameAnalyticsDesignEvent("Milestones", "CoinsEarned", value,
					AnalyticsDataStorage.instance.totalPlayTime.ToString());
			}

			// Fires on every call during the first minute after a long-absence login, whether or
			// not a milestone was reached.
			if (firstMinute)
			{
				FireGameAnalyticsDesignEvent("Returning", "CoinsClaim");
			}
		}

		/// <summary>
		/// Same threshold selection, applied to duelCounter and duelsCounterLogged.
		/// </summary>
		public void CheckDuelsCount()
		{
			if (!isInitialized)
			{
				return;
			}

			var counter = AnalyticsDataStorage.instance.duelCounter;
			int counterAmount = 0;
			foreach (var counterVal in _duelsForLogging)
			{
				if (counterVal <= counter && (counterAmount < counterVal &&
					counterVal > AnalyticsDataStorage.instance.duelsCounterLogged))
				{
					counterAmount = counterVal;
				}
			}

			if (counterAmount > 0)
			{
				AnalyticsDataStorage.instance.duelsCounterLogged = counterAmount;
				FireGameAnalyticsDesignEvent("Milestones", "Duels", counterAmount.ToString(),
					AnalyticsDataStorage.instance.totalPlayTime.ToString());
			}
		}

		public void IncrementTournamentsCount()
		{
			if (!isInitialized)
			{
				return;
			}

			// Unlike the other count checks, this one increments the stored counter itself before
			// checking, so each call counts one tournament.
			int counter = ++AnalyticsDataStorage.instance.tournamentCounter;
			int counterAmount = 0;
			foreach (var counterVal in _tournamentsForLogging)
			{
				if (counterVal <= counter && (counterAmount < counterVal &&
					counterVal > AnalyticsDataStorage.instance.tournamentsCounterLogged))
				{
					counterAmount = counterVal;
				}
			}

			if (counterAmount > 0)
			{
				AnalyticsDataStorage.instance.tournamentsCounterLogged = counterAmount;
				FireGameAnalyticsDesignEvent("Milestones", "Tournaments", counterAmount.ToString(),
					AnalyticsDataStorage.instance.totalPlayTime.ToString());
			}
		}
		#endregion

		#region Resources

		/// <summary>
		/// The coin, fame and trophy helpers differ only in currency name and flow direction, and
		/// all go through FireGameAnalyticsResourceEvent.
		/// </summary>
		public void CurrencyFlowSource(int coins, string sourceType, string sourceName)
		{
			if (!isInitialized)
			{
				return;
			}

			FireGameAnalyticsResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", sourceType, sourceName, coins);
		}

		public void CurrencyFlowSink(int coins, string sinkType, string sinkName)
		{
			if (!isInitialized)
			{
				return;
			}

			FireGameAnalyticsResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", sinkType, sinkName, coins);
		}

		public void FameFlowSource(int fame, string sourceType, string sourceName)
		{
			if (!isInitialized)
			{
				return;
			}

			FireGameAnalyticsResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Fame", sourceType, sourceName, fame);
		}

		public void FameFlowSink(int fame, string sourceType, string sourceName)
		{
			if (!isInitialized)
			{
				return;
			}

			FireGameAnalyticsResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Fame", sourceType, sourceName, fame);
		}

		public void TrophiesFlowSource(int rating, string sourceType, string sourceName)
		{
			if (!isInitialized)
			{
				return;
			}

			FireGameAnalyticsResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Trophies", sourceType, sourceName, rating);
		}

		public void TrophiesFlowSink(int rating, string sourceType, string sourceName)
		{
			if (!isInitialized)
			{
				return;
			}

			FireGameAnalyticsResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Trophies", sourceType, sourceName, rating);
		}

		/// <summary>
		/// Classifies the purchase and sends a business event with the store's currency and price.
		/// A product without a matching InappItem counts as "Coins". An InappItem is "World" when
		/// its first item is a Package, "PrestigeShopUnlock" for any other first item, and "Coins"
		/// when it has no items. Without a store product, nothing is sent.
		/// </summary>
		public void BusinnessEvent(string itemName, string recieptInfo, string signature)
		{
			if (!isInitialized)
			{
				return;
			}

			Billing.ProductValue productValue = Billing.GetProduct(itemName);
			InappItem inappItem = Assets.GetItem<InappItem>(itemName);

			string itemType = null;
			if (inappItem == null && productValue != null)
			{
				itemType = "Coins";
			}
			else if (inappItem != null)
			{
				itemType = inappItem.items.Count() > 0 ? (inappItem.items.First().GetType() == typeof(Package) ? "World" : "PrestigeShopUnlock") : "Coins";
			}

			if (!string.IsNullOrEmpty(itemType) && productValue != null)
				FireGameAnalyticsBisinessEvent(productValue.currency, productValue.floatPrice, itemName, itemType, recieptInfo, signature);
		}

		#endregion

		#region Video Ads

		private void OnVideoAdsEnded()
		{
			if (!isInitialized)
			{
				return;
			}

			// Every finished video ad is reported as a fixed 200-coin source.
			CurrencyFlowSource(200, "WatchAd", "Video");
		}


		#endregion

		public void UIClick(string frameName)
		{
		    if (!isInitialized)
		    {
		        return;
		    }

		    FireGameAnalyticsDesignEvent("UIClick", frameName);
		}

        public void UIClick(string category, string action)
		{
		    if (!isInitialized)
		    {
		        return;
		    }

		    FireGameAnalyticsDesignEvent("UIClick", category, action);
		}

		public void TournamentFinished(Contest contest)
		{

		}

		#region special offers

		/// <summary>
		/// Only queues the batch; Update reports it later, one batch per frame.
		/// </summary>
		public void ProcessRecievedSO(SpecialOffer[] soArray)
		{
			if (!isInitialized)
			{
				return;
			}

			if (_soChecksQueue == null)
			{
				_soChecksQueue = new Queue<SpecialOffer[]>();
			}
			_soChecksQueue.Enqueue(soArray);
		}

		/// <summary>
		/// Unlike received offers, bought offers are reported at once; only those returned by
		/// GetNotSavedBoughtSO count.
		/// </summary>
		public void ProcessBoughtSO(SpecialOffer[] soArray)
		{
			if (!isInitialized)
			{
				return;
			}

			SpecialOffer[] boughtSO = AnalyticsDataStorage.instance.GetNotSavedBoughtSO(soArray);
			boughtSO.ForEach(so =>
			{
				if (so.items != null && so.items.Count() > 0)
				{
					FireGameAnalyticsDesignEvent("SpecialOffer", string.Format("{0}~{1}", so.items[0], so.newItem), "Bought");
				}
				if (so.auto)
				{
					FireAutoSoPurchased(so);
				}
			});
		}

		/// <summary>
		/// A redemption is reported only for offers whose description parses as an auto offer.
		/// </summary>
		public void ProcessRedeemedSO(SpecialOffer so)
		{
			if (!isInitialized)
			{
				return;
			}

			int iapNum, offerNum;
			if (CheckAutoSo(so, out iapNum, out offerNum))
			{
				FireGameAnalyticsDesignEvent("SpecialOffer", iapNum + "IAP", "Offer" + offerNum, "Redeemed");
			}
		}

		/// <summary>
		/// Considers only live offers and reports the first one that parses as auto, then stops, so
		/// one click gives at most one event.
		/// </summary>
		public void ProcessClickSOButton()
		{
			if (!isInitialized)
			{
				return;
			}

			// A null offer list is treated as empty.
			var soArray = Shop.specialOffersList == null ? new SpecialOffer[0] : Shop.specialOffersList.Where(so => so.isLive).ToArray();
			foreach (SpecialOffer so in soArray)
			{
				int iapNum, offerNum;
				if (CheckAutoSo(so, out iapNum, out offerNum))
				{
					FireGameAnalyticsDesignEvent("SpecialOffer", iapNum + "IAP", "Offer" + offerNum, "ClickSoButton");
					break;
				}
			}
		}

		public void ProcessAutoSoIap(InappItem item)
		{
			if (!isInitialized)
			{
				return;
			}

			var soArray = Shop.specialOffersList == null ? new SpecialOffer[0] : Shop.specialOffersList.Where(so => so.isLive).ToArray();
			foreach (SpecialOffer so in soArray)
			{
				int iapNum, offerNum;
				if (CheckAutoSo(so, out iapNum, out offerNum))
				{
					// The IAP sum is the bought item's price, attached to the first live auto
					// offer found.
					FireGameAnalyticsDesignEvent("SpecialOffer", iapNum + "IAP", "Offer" + offerNum, "IAPsum", item.price.ToString());
					break;
				}
			}
		}

		/// <summary>
		/// Parses descriptions shaped like "auto_3_2": parts are split on '_', the first must be
		/// "auto", and the second and third must parse as positive ints. That example sets iapNum 3
		/// and offerNum 2 and returns true. "auto_3" leaves offerNum at -1, and "auto_x_2" sets
		/// iapNum to 0 because TryParse writes 0 on failure; both return false.
		/// </summary>
		private bool CheckAutoSo(SpecialOffer so, out int iapNum, out int offerNum)
		{
			// Outputs start at -1, so a missing part fails the positive check.
			iapNum = -1;
			offerNum = -1;

			if (!isInitialized)
			{
				return false;
			}

			if (string.IsNullOrEmpty(so.description))
			{
				return false;
			}
			var components = so.description.Split('_');
			if (components.Length > 1)
			{
				string stringValue = components[1];
				int.TryParse(stringValue, out iapNum);
			}
			if (components.Length > 2)
			{
				string stringValue = components[2];
				int.TryParse(stringValue, out offerNum);
			}
			return components.Length > 0 && components[0] == "auto" && iapNum > 0 && offerNum > 0;
		}
		#endregion

		#region Ads Analytics

		private void OnAdRequested(AdsProviderInfo adsProvider)
		{
			if(!isInitialized)
			{
				return;
			}

			FireGameAnalyticsDesignEvent("Ad", "Request", adsProvider.name);
		}

		#endregion

		#region Cup rewards

		private void OnRewardCup(string cupName, int coins)
		{
			if (!isInitialized)
			{
				return;
			}

			// Zero-coin cup rewards still produce a source event; only negative ones are skipped.
			if (coins >= 0)
			{
				CurrencyFlowSource(coins,"Cup", cupName);
			}
		}

		#endregion

		#region customize

		/// <summary>
		/// Reports each part's coin cost and fame cost separately, so a part with both prices
		/// produces two sink events.
		/// </summary>
		public void CustomizeRiderParts(CharacterPartInfo[] parts)
		{
			if (!isInitialized)
			{
				return;
			}

			// Any part whose character is not the guy rider is labelled "Customize Girl".
			Func<CharacterPartInfo, string> getCustomizeString = part => part.character == _guyRider ? "Customize" : "Customize Girl";
			parts.Where(p => p.priceCoins > 0).ForEach(p => 
			{
				CurrencyFlowSink(p.priceCoins, getCustomizeString(p), p.name);
			});
			parts.Where(p => p.priceFame > 0).ForEach(p =>
			{
				FameFlowSink(p.priceFame, getCustomizeString(p), p.name);
			});

		}

		#endregion

		#region KeyChange

		/// <summary>
		/// For the "league" key, the league is looked up and reported when CheckReachLeague returns
		/// true. For the "levelCups" key, the woman rider unlock event fires when CheckLevelCups
		/// returns true and the girl rider has a positive cup requirement.
		/// </summary>
		private void OnKeyChanged(string key, object value)
		{
			if (!isInitialized)
			{
				return;
			}

			if (key == "league")
			{
				// Convert.ToInt32 throws when the value cannot be converted, such as a non-numeric
				// string.
				var league = Assets.GetSingleton<Leagues>().GetLeague(Convert.ToInt32(value));

				if (AnalyticsDataStorage.instance.CheckReachLeague(league))
				{
					FireGameAnalyticsDesignEvent("Milestones","League", GetLeagueName(league), AnalyticsDataStorage.instance.totalPlayTime.ToString());
				}
			}
			else if (key == "levelCups")
			{
				var cup = Convert.ToInt32(value);
				if (AnalyticsDataStorage.instance.CheckLevelCups(cup, _girlRider.levelCups) && _girlRider.levelCups >0)
				{
					FireGameAnalyticsDesignEvent("Woman Rider", "Unlock");
				}
			}
		}

		#endregion

		#region Tutorial

		/// <summary>
		/// Static, with no isInitialized check. Values below 1 send nothing; 1 gives "1 race" and 3
		/// gives "3 races".
		/// </summary>
		public static void FireTutorialRacesEvent(long eventNumber)
		{
			if (eventNumber < 1)
			{
				return;
			}

			var eventName = eventNumber == 1 ? "race" : "races";
			FireGameAnalyticsDesignEvent("Tutorial", string.Format("{0} {1}", eventNumber, eventName));
		}
		
		#endregion

		#region reting

		/// <summary>
		/// These static checks use AnalyticsDataStorage.instance without a null check, so the
		/// storage must exist. Each storage flag makes its event fire only the first time.
		/// </summary>
		public static void CheckFirstTimeRateUs()
		{
			if (!AnalyticsDataStorage.instance.rateUsSent)
			{
				AnalyticsDataStorage.instance.rateUsSent = true;
				AnalyticsHelper.FireGameAnalyticsDesignEvent("RateUs", "AppearedFirstTime");
			}
		}

		public static void CheckRateUsYes()
		{
			if (!AnalyticsDataStorage.instance.rateUsYesSent)
			{
				AnalyticsDataStorage.instance.rateUsYesSent = true;
				AnalyticsHelper.FireGameAnalyticsDesignEvent("RateUs", "YesFirstTime");
			}
		}

		public static void CheckRateUsNo()
		{
			if (!AnalyticsDataStorage.instance.rateUsNoSent)
			{
				AnalyticsDataStorage.instance.rateUsNoSent = true;
				AnalyticsHelper.FireGameAnalyticsDesignEvent("RateUs", "NoFirstTime");
			}
		}

		#endregion

        #region Revenge

        /// <summary>
        /// Fixed two-part events; nothing is stored.
        /// </summary>
        public void FireRevengeDuelStarted()
        {
            if(!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("RevengeDuel", "Started");
        }

        public void FireRevengeDuelRejected()
        {
            if(!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("RevengeDuel", "Rejected");
        }

        #endregion

        #region AutoSo

        /// <summary>
        /// Reports the offer id under the AutoSo category. Update calls the received variant, and
        /// ProcessBoughtSO calls the purchased one, for offers flagged auto.
        /// </summary>
        public void FireAutoSoReceived(SpecialOffer so)
        {
            if(!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("AutoSo", "Received", so.id);
        }

        public void FireAutoSoPurchased(SpecialOffer so)
        {
            if (!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("AutoSo", "Purchased", so.id);
        }

        #endregion

        #region Campaign

        /// <summary>
        /// Counts watched ads in the storage and sends a Facebook event when the count reaches
        /// exactly 3, 5, 10, 15 or 20. Unlike FireUserClickedGumbler, it does not save the storage
        /// itself.
        /// </summary>
        public void FireUserWatchedAd()
        {
            if (!isInitialized)
            {
                return;
            }

            AnalyticsDataStorage.instance.adsWatched++;
            if(AnalyticsDataStorage.instance.adsWatched == 3)
            {
                FacebookService.SendSimpleEvent("User watched 3 ads");
            }
            else if(AnalyticsDataStorage.instance.adsWatched == 5)
            {
                FacebookService.SendSimpleEvent("User watched 5 ads");
            }
            else if (AnalyticsDataStorage.instance.adsWatched == 10)
            {
                FacebookService.SendSimpleEvent("User watched 10 ads");
            }
            else if (AnalyticsDataStorage.instance.adsWatched == 15)
            {
                FacebookService.SendSimpleEvent("User watched 15 ads");
            }
            else if (AnalyticsDataStorage.instance.adsWatched == 20)
            {
                FacebookService.SendSimpleEvent("User watched 20 ads");
            }
        }

        public void FireUserClickedGumbler()
        {
            if (!isInitialized)
            {
                return;
            }

            // Milestone events fire when the click count reaches exactly 5, 15 or 50.
            AnalyticsDataStorage.instance.gumblerClicked++;
            if(AnalyticsDataStorage.instance.gumblerClicked == 5)
            {
                FacebookService.SendSimpleEvent("Gumbler clicked 5 times");
            }
            else if (AnalyticsDataStorage.instance.gumblerClicked == 15)
            {
                FacebookService.SendSimpleEvent("Gumbler clicked 15 times");
            }
            else if (AnalyticsDataStorage.instance.gumblerClicked == 50)
            {
                FacebookService.SendSimpleEvent("Gumbler clicked 50 times");
            }
            AnalyticsDataStorage.instance.Save();
        }

        #endregion

        #region Subscription

        public void SubscriptionSoReceived(string userType)
        {
            if(!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("Subscription", "Received", userType);
        }

        public void SubscriptionPopupInLevelPacksReceived()
        {
            if(!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("Subscription", "PopupInLevelPacksReceived");
        }

        public void SubscriptionUnsubscribed()
        {
            if(!isInitialized)
            {
                return;
            }

            // Reports the days since subscriptionBoughtTime rounded to the nearest whole day, so
            // 10.6 days gives "11".
            FireGameAnalyticsDesignEvent("Subscription", "Unsubscribed", Mathf.RoundToInt((float)(DateTime.Now - Subscription.subscriptionBoughtTime).TotalDays).ToString());
            FacebookService.SendSimpleEvent("User unsubscribed");
        }

        /// <summary>
        /// Matches the stored subscription item name against the two configured items and sends the
        /// month count times that item's price as the value: 2 months at 5 gives 10. An unknown or
        /// empty name sends nothing.
        /// </summary>
        public void SubscriptionMonth(int month)
        {
            if(!isInitialized)
            {
                return;
            }

            if(!string.IsNullOrEmpty(Subscription.subscriptionItemName))
            {
                if (Subscription.subscriptionItemName == _subscriptionItem.name)
                {
                    FacebookService.SendEvent("User subscribed with normal price", new Dictionary<string, object>(), (float)month * _subscriptionItem.price);
                }
                else if (Subscription.subscriptionItemName == _subscriptionSoItem.name)
                {
                    FacebookService.SendEvent("User subscribed with SO price", new Dictionary<string, object>(), (float)month * _subscriptionSoItem.price);
                }
            }
        }

        #endregion

        #region Networking

        /// <summary>
        /// One fixed design event under a shared category; ServerError below is its counterpart.
        /// </summary>
        public void NetworkingError()
        {
            if(!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("DonnaMessage", "NetworkingError");
        }

        public void ServerError()
        {
            if (!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("DonnaMessage", "ServerError");
        }

        #endregion

        #region time

        /// <summary>
        /// Shared by Start and OnLogin: Start sets _startTime, and the first login sends the
        /// difference once.
        /// </summary>
        private bool _loginTimeSent = false;
        private float _startTime = 0;

        /// <summary>
        /// Sends whatever time the caller computed; OnLogin passes seconds since Start, formatted
        /// as text such as "3.5".
        /// </summary>
        public void LoginTime(float loginTime)
        {
            if(!isInitialized)
            {
                return;
            }

            FireGameAnalyticsDesignEvent("LoginTime", loginTime.ToString());
        }

        #endregion
    }
}
