/*
 * Keeps the game's analytics state in memory and in one JsonHash stored in Registry settings. This
 * state covers standalone rides, duels, tournaments, counters, play time, per-package level
 * progress and the ids already reported. Awake sets the singleton, loads every field from the
 * hash, then drops finished duels and tournaments. Save writes every field back into the same hash
 * and hands it to the registry. It runs on each UI frame change, on ride finish (which also calls
 * Registry.Save), and from several recording methods. Save does nothing until Load has finished,
 * and most public methods return early until AnalyticsHelper reports it is initialized.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.TrialXtreme.Gui;
using System;
using System.Linq;
using Vellatix.Json;


namespace Vellatix.TrialXtreme.Analytics 
{
	public class AnalyticsDataStorage : MonoBehaviour
	{
		/// <summary>
		/// Load reads this key only so it can empty it.
		/// </summary>
		static string _registryDataStorageOldKey = "analyticsStorageData";
		/// <summary>
		/// All current data is read from and written to this key.
		/// </summary>
		static string _registryDataStorageKey = "analyticsStorageDataV3";
		
		/// <summary>
		/// Set by the first Awake; any later copy destroys its own GameObject.
		/// </summary>
		private static AnalyticsDataStorage _instance;
		/// <summary>
		/// Set only as the last step of Load. If Load throws partway, Save keeps refusing, so
		/// half-filled fields never replace the stored hash.
		/// </summary>
		private bool _loaded = false;
		private Ride _currentRide;
		/// <summary>
		/// CreateRide replaces this only for a fresh attempt with no fails and no restarts; retries
		/// reuse it.
		/// </summary>
		private AnalyticsRide _currentAnalyticsRide;
		private List<AnalyticsDuel> _duels;
		private List<AnalyticsTournament> _tournaments;
		/// <summary>
		/// Rides that belong to no competition, oldest first, capped by _maxSavedRides in
		/// CreateRide.
		/// </summary>
		private List<AnalyticsRide> _rides;

		[SerializeField]
		private int _maxSavedRides;

		/// <summary>
		/// Root hash: Load copies keys into fields, Save copies fields back under the same keys
		/// before storing it.
		/// </summary>
		private JsonHash _data;
		/// <summary>
		/// The "temp" child of _data, holding the offer id lists; LoadTempData resets it once it is
		/// a week old.
		/// </summary>
		private JsonHash _tempData;
		
		private AnalyticsRide.RideStatus _firstDuelStatus;
		private AnalyticsRide.RideStatus _firstTounamentRideStatus;
		
		private float _totalPlayTime;
		private float _loggedTime;
		/// <summary>
		/// Time.time at the last IncreaseTime call; the gap since then is the next amount added to
		/// play time.
		/// </summary>
		private float _lastTime;
		private float _startTime;
		
		private int _tournamentRacesCounter;
		private int _tournamentCounter;
		private int _tournamentsCounterLogged;
		
		private int _analyticsDuelCounter;
		
		private int _duelRacesCounter;
		
		private int _forCacheRidesCounter;
		private int _trainingRacesCounter;
		
		private int _forCacheRidesCounterLogged;
		private int _trainingRacesCounterLogged;
		private int _duelsCounterLogged;
		
		private long _allRidesCount;
		
		private bool _tutorialsSettingsChanged;

		/// <summary>
		/// Per package: a "levels" hash keyed by level name, plus "completed" and "master" flags,
		/// built by AddLevel.
		/// </summary>
		private JsonHash _packages;
		private int _coinsLose;
		private int _allCoinsEarnedLogged;
		private DateTime _lastLoggedTime;

		private AnalyticsAction _lastAction;

		private bool _prestigeShopUnlocked;

		private long _sessionsCount;

		private string[] _savedRecievedSO;
		private string[] _savedBoughtSO;
		/// <summary>
		/// Kept in insertion order and trimmed to the newest 100 by CleanCupsServerEventIds.
		/// </summary>
		private string[] _serverEventIds;
		private string[] _savedLeagues;
		
		private int _lastLevelCups = 0;
		private int _adsWatched;
		private int _gumblerClicked;

		private JsonHash _socialHash;
		/// <summary>
		/// Lives only in memory: neither Save nor Load touches it, so each run starts with no
		/// social marked connected.
		/// </summary>
		private Dictionary<string, bool> _connectedSocials;

		private bool _rateUsSent;
		private bool _rateUsYesSent;
		private bool _rateUsNoSent;

		private List<int> _playedBets = new List<int>();

		public List<int> playedBets { get { return _playedBets; } private set { _playedBets = value; } }

		public int maxSavedRides {get {return _maxSavedRides;}}
		public Ride currentRide { get { return _currentRide; } }
		public AnalyticsRide currentAnalyticsRide { get { return _currentAnalyticsRide; } }

		public static AnalyticsDataStorage instance { get { return _instance; } }
		/// <summary>
		/// Both return new arrays, so callers cannot add or remove entries in the stored lists
		/// through them.
		/// </summary>
		public AnalyticsDuel[] duels { get { return _duels.ToArray(); } }
		public AnalyticsTournament[] tournaments { get { return _tournaments.ToArray(); } }

		/// <summary>
		/// Duels come first, then tournaments, in a new array built on every read.
		/// </summary>
		public AnalyticsCompetition[] competitions
		{
			get
			{
				List<AnalyticsCompetition>competitions = new List<AnalyticsCompetition>();
				competitions.AddRange(duels);
				competitions.AddRange(tournaments);
				return competitions.ToArray();
			}
		}

		public AnalyticsRide.RideStatus firstDuelStatus { get { return _firstDuelStatus; } set{ _firstDuelStatus = value;} }
		public AnalyticsRide.RideStatus firstTounamentRideStatus { get { return _firstTounamentRideStatus; } set{ _firstTounamentRideStatus = value;} }
		
		/// <summary>
		/// Reads through the singleton, so it only works after some Awake has set instance.
		/// </summary>
		public static float staticTotalPlayedTime { get { return instance.totalPlayTime; }}
		public float totalPlayTime { get { return _totalPlayTime; } set { _totalPlayTime = value; } }
		
		/// <summary>
		/// Whole seconds, rounded down but typed as float: 59.9 s gives 59.
		/// </summary>
		public float totalPlayTimeRounded { get { return Mathf.FloorToInt(_totalPlayTime); }}
		
		public float loggedTime { get { return _loggedTime; } set { _loggedTime = value; } }

		/// <summary>
		/// Plain unit conversion: 7200 s gives 120 minutes, 2 hours, about 0.083 days.
		/// </summary>
		public float totalPlayMinutes { get {return totalPlayTime / 60;}}
		public float totalPlayHours { get {return totalPlayMinutes / 60;}}
		public float totalPlayDays { get {return totalPlayHours / 24;}}
		
		public int tournamentRacesCounter { get { return _tournamentRacesCounter; } set { _tournamentRacesCounter = value; } }
		public int tournamentCounter { get { return _tournamentCounter; } set { _tournamentCounter = value; } }
		public int tournamentsCounterLogged { get { return _tournamentsCounterLogged; } set { _tournamentsCounterLogged = value; } }
		
		/// <summary>
		/// Backed by _analyticsDuelCounter, which Save stores under "analyticsDuelCounter".
		/// </summary>
		public int duelRacesCounter { get { return _analyticsDuelCounter; } set { _analyticsDuelCounter = value; } }
		
		public bool tutorialsSettingsChanged { get { return _tutorialsSettingsChanged; } }

		/// <summary>
		/// Read live from Profile rather than from this storage, so it is never saved here.
		/// </summary>
		public int duelCounter { get { return Profile.GetInt("knockoutsReported"); } }
	
		/// <summary>
		/// Every assignment, even of an unchanged value, calls into AnalyticsHelper to check the
		/// new count.
		/// </summary>
		public int forCacheRidesCounter { get { return _forCacheRidesCounter; } set { _forCacheRidesCounter = value; AnalyticsHelper.instance.CheckForCacheRaces(); } }
		public int forCacheRidesCounterLogged { get { return _forCacheRidesCounterLogged; } set { _forCacheRidesCounterLogged = value; } }
		public int trainingRacesCounterLogged { get { return _trainingRacesCounterLogged; } set { _trainingRacesCounterLogged = value; } }
		public int duelsCounterLogged { get { return _duelsCounterLogged; } set { _duelsCounterLogged = value; } }
		/// <summary>
		/// Stored under "trainingRidesCounter", and like forCacheRidesCounter its setter triggers
		/// an AnalyticsHelper check.
		/// </summary>
		public int trainingRacesCounter { get { return _trainingRacesCounter; } set { _trainingRacesCounter = value; AnalyticsHelper.instance.CheckTrainingRacesCount(); } }

		/// <summary>
		/// Read live from Profile; OnProfileKeyChanged reacts when this key changes.
		/// </summary>
		public int coinsWin { get { return Profile.GetInt("moneyEarned"); } }
		public int coinsLose { get { return _coinsLose; } set { _coinsLose = value; } }

		public int coinsEarnedLogged{get{return _allCoinsEarnedLogged;} set{_allCoinsEarnedLogged = value;}}

		public DateTime lastLoggedTime{ get{ return _lastLoggedTime;} set{_lastLoggedTime = value;}}

		public bool prestigeShopUnlocked{get{return _prestigeShopUnlocked;} set{ _prestigeShopUnlocked = value;}}
		
		public AnalyticsAction lastAction{get{return _lastAction;}}

		public string[] savedSO{get {return _savedRecievedSO;} set{ _savedRecievedSO = value;}}
		
		public int lastLevelCups {get { return _lastLevelCups; } set { _lastLevelCups = value; } }
		
		public int adsWatched { get { return _adsWatched; } set { _adsWatched = value; } }
		public int gumblerClicked { get { return _gumblerClicked; } set { _gumblerClicked = value; } }

		public long sessionsCount { get { return _sessionsCount; } }

		public string[] serverEventIds{get{return _serverEventIds;}}

		public bool rateUsSent { get { return _rateUsSent; } set { _rateUsSent = value;}}
		public bool rateUsYesSent { get { return _rateUsYesSent; } set { _rateUsYesSent = value;}}
		public bool rateUsNoSent { get { return _rateUsNoSent; } set { _rateUsNoSent = value;}}


		private void Awake()
		{
			// The singleton is set before loading, and finished competitions are removed only
			// after Load has filled the lists. RemoveFinishedTournaments is skipped while
			// AnalyticsHelper is uninitialized, but RemoveFinishedDuels is not.
			CheckInstance();
			Load();
			RemoveFinishedDuels();
			RemoveFinishedTournaments();
		}
		
		void OnEnable()
		{
			// Each handler added here is removed in OnDisable, so a disabled object stops saving
			// on rides and frame changes.
			Ride.rideFinished += OnRideFinished;
			UIFrameInfo.afterShow += OnFrameChanged;
			Profile.keyChanged += OnProfileKeyChanged;
			
			Messenger.AddListener<UnityException>(UILogin.EventType.Login, OnLogin);
		}
		
		void OnDisable()
		{
			Ride.rideFinished -= OnRideFinished;
			UIFrameInfo.afterShow -= OnFrameChanged;
			Profile.keyChanged -= OnProfileKeyChanged;
			
			Messenger.RemoveListener<UnityException>(UILogin.EventType.Login, OnLogin);
		}

		public void IncreaseSessionCount()
		{
			if(!AnalyticsHelper.isInitialized) return;
			// Stored at the next Save; not incremented before AnalyticsHelper is initialized.
			_sessionsCount++;
		}

		private void CheckInstance()
		{
			if( _instance == null )
				_instance = this;
			
			else
				Destroy(gameObject);
		}
		
		/// <summary>
		/// A fresh attempt (no fails and RestartCount 0) builds a new AnalyticsRide, which also
		/// reports its competition. A retry asks the existing current ride for its competition
		/// instead, so a fresh call must come first. A null competition means a standalone race
		/// kept in _rides. Duels and tournaments only set the action type. _lastAction changes only
		/// when one of those three branches set a type.
		/// </summary>
		public AnalyticsRide CreateRide( Ride ride )
		{
			_currentRide = ride;
			AnalyticsCompetition competition;
			if (ride.failsCount == 0 && UIHelper.instance.RestartCount == 0) 
			{
				_currentAnalyticsRide = AnalyticsRide.CreateRide (ride, out competition);
			}
			else 
			{
				competition = _currentAnalyticsRide.GetCompetition();
			}
			var action = new AnalyticsAction();
			if (competition == null)
			{
				// Once the list holds _maxSavedRides, the oldest ride is dropped before the current
				// one is added. A capacity of 0 with an empty list throws in
				// First().
				if ( _rides.Count >= _maxSavedRides )
					_rides.Remove( _rides.First() );
				_rides.Add( _currentAnalyticsRide );
				action.type = AnalyticsAction.ActionType.Race;
			}
			else if (competition.type == AnalyticsCompetition.CompetitionType.Duel ) {
				action.type = AnalyticsAction.ActionType.Duel;
			}
			else if (competition.type == AnalyticsCompetition.CompetitionType.Tournament) {
				action.type = AnalyticsAction.ActionType.Tournament;
			}
			if(action.type != AnalyticsAction.ActionType.None)  _lastAction = action;
			
			return this._currentAnalyticsRide;
		}

		void OnRideFinished (Ride ride)
		{
			// Save fills the registry settings, and Registry.Save then persists them; the order
			// matters.
			if(!AnalyticsHelper.isInitialized) return;
			Save();
			Registry.Save();
		}

		void OnProfileKeyChanged (string key, object value)
		{
			if(!AnalyticsHelper.isInitialized) return;
			// Money changes and a true "contestTop3" value are forwarded to AnalyticsHelper; all
			// other keys are ignored.
			if (key == "moneyEarned")
			{
				AnalyticsHelper.instance.CheckMoney();
			}
			else if (key == "contestTop3")
			{
				if((bool)value)
				{
					AnalyticsHelper.instance.UnlockPrestigeShop();
				}
			}
		}
		
		private void OnLogin (UnityException e)
		{
		}

		private void OnFrameChanged(UIFrameInfo newFrame)
		{
			// Updates the registry settings on every shown frame but does not call Registry.Save.
			Save();
		}

		/// <summary>
		/// Searches only the list that matches T, by both id and type. A miss creates a competition
		/// and appends it, so two calls with id "x" and type Duel return the same object and add it
		/// once. Null is returned when AnalyticsHelper is uninitialized, when the id is empty, or
		/// when the types differ.
		/// </summary>
		public T GetOrCreateCompetition<T>( string id, AnalyticsCompetition.CompetitionType type ) where T : AnalyticsCompetition
		{
			if(!AnalyticsHelper.isInitialized) return null;
			if(string.IsNullOrEmpty(id))
			{
				Debug.LogWarning("Competition Id is null");
				return null;
			}
			T competition = null;
			
			if( typeof(T) == typeof(AnalyticsDuel) )
			{
				competition = _duels.Where( c => c.id == id && c.type == type ).FirstOrDefault() as T;
				if( competition == null )
				{
					var newDuel = AnalyticsCompetition.CreateCompetition( id, type ) as AnalyticsDuel;
					_duels.Add( newDuel );
					competition = newDuel as T;
				}
			}
			else if( typeof(T) == typeof(AnalyticsTournament) )
			{
				competition = _tournaments.Where( c => c.id == id && c.type == type ).FirstOrDefault() as T;
				if( competition == null )
				{
					var newTournament = AnalyticsCompetition.CreateCompetition( id, type ) as AnalyticsTournament ;
					_tournaments.Add( newTournament );
					competition = newTournament as T;
				}
			}

			if(competition.type != type)
			{
				Debug.LogWarning("Competition type and requested type is not equal");
				return null;
			}
			return competition;
		}

		public AnalyticsCompetition GetCompetition(AnalyticsRide ride)
		{
			// Matches by membership in each competition's ride list, checking tournaments before
			// duels; GetRideCompetition below matches by ride id and checks duels first.
			AnalyticsCompetition competition = _tournaments.Where(t => t.GetRides().Contains(ride)).FirstOrDefault() as AnalyticsCompetition;
			if( competition == null )
				competition = _duels.Where( d => d.GetRides().Contains( ride ) ).FirstOrDefault() as AnalyticsCompetition;
			return  competition;
		}

		public void Save()
		{
			// Any exception is logged and swallowed. Keys not yet reached keep the values from the
			// previous Save, and the registry is not updated for that call.
			try
			{
				if (!_loaded)
				{
					Debug.LogWarning("STOP SAVING");
					return;
				}
				List < JsonHash > ridesList = new List< JsonHash >();
				_rides.ForEach( r => ridesList.Add( r.ToHash() ) );
				_data.AddOrSet<string, object>("rides", ridesList.ToArray());
				
				List < JsonHash > competitionsList = new List< JsonHash >();
				if (_duels != null)
				{
					// Null entries are skipped, so they vanish from the stored lists.
					_duels.SelectNotNull().ForEach(d => competitionsList.Add(d.ToHash()));
				}
				_data.AddOrSet<string, object>("duels", competitionsList.ToArray());
				
				competitionsList = new List< JsonHash >();
				if (_tournaments != null)
				{
					_tournaments.SelectNotNull().ForEach(c => competitionsList.Add(c.ToHash()));
				}
				_data.AddOrSet<string, object>("tournaments", competitionsList.ToArray());
				
				//save logic status
				_data.AddOrSet<string, object>("firstDuelStatus", _firstDuelStatus.ToString());
				// Enums are stored by name; Load turns them back with Enum.Parse.
				_data.AddOrSet<string, object>("firstTounamentRideStatus", _firstTounamentRideStatus.ToString());
				
				// Runs before writing time so the stored total includes play since the last call.
				IncreaseTime();
				_data.AddOrSet<string, object>("totalPlayTime1", _totalPlayTime);
				_data.AddOrSet<string, object>("loggedTime1", _loggedTime);
				
				_data.AddOrSet<string, object>("tournamentRacesCounter", _tournamentRacesCounter);
				_data.AddOrSet<string, object>("tournamentCounter", _tournamentCounter);
				_data.AddOrSet<string, object>("tournamentsCounterLogged", _tournamentsCounterLogged);
				
				_data.AddOrSet<string, object>("forCacheRidesCounter", _forCacheRidesCounter);
				_data.AddOrSet<string, object>("trainingRidesCounter", _trainingRacesCounter);
				
				_data.AddOrSet<string, object>("forCacheRidesCounterLogged", _forCacheRidesCounterLogged);
				_data.AddOrSet<string, object>("trainingRacesCounterLogged", _trainingRacesCounterLogged);
				_data.AddOrSet<string, object>("duelsCounterLogged", _duelsCounterLogged);
				
				_data.AddOrSet<string, object>("analyticsDuelCounter", _analyticsDuelCounter);
				
				_data.AddOrSet<string, object>("allRidesCount", _allRidesCount);

				_data.AddOrSet<string, object>("tutorialsSettingsChanged", _tutorialsSettingsChanged);

				_data.AddOrSet<string, object>("packages", _packages);
				_data.AddOrSet<string, object>("coinsLose", _coinsLose);
				_data.AddOrSet<string, object>("allCoinsEarnedLogged", _allCoinsEarnedLogged);
				// Written in the current culture's format, which DateTime.Parse in Load reads
				// back.
				_data.AddOrSet<string, object>("lastLoggedTime", _lastLoggedTime.ToString());

				// When no action has been recorded, whatever "lastAction" already holds in _data
				// stays there.
				if(_lastAction != null)_data.AddOrSet<string, object>("lastAction", _lastAction.ToHash());

				_data.AddOrSet<string, object>("prestigeShopUnlocked", _prestigeShopUnlocked);

				_data.AddOrSet<string, object>("sessionsCount", _sessionsCount);
				_data.AddOrSet<string, object>("serverEventIds", serverEventIds);
				
				
				_data.AddOrSet<string, object>("lastLevelCups", _lastLevelCups);
				
				_data.AddOrSet<string, object>("adsWatched", _adsWatched);
				_data.AddOrSet<string, object>("gumblerClicked", _gumblerClicked);

				_data.AddOrSet<string, object>("savedLeagues", _savedLeagues);
				
				_data.AddOrSet<string, object>("social", _socialHash);
				
				_data.AddOrSet<string, object>("rateUsSent", _rateUsSent);
				_data.AddOrSet<string, object>("rateUsYesSent", _rateUsYesSent);
				_data.AddOrSet<string, object>("rateUsNoSent", _rateUsNoSent);
				
				_data.AddOrSet<string, object>("playedBets", playedBets);

				// Puts the offer id lists into _tempData before _data is handed to the registry.
				SaveTempData();

				Debug.Log(">>>SAVE:::" + _data.ToString());
	            // This only updates Registry.settings in memory; the data is written to storage
	            // only where Registry.Save is called.
	            RegistrySet(_registryDataStorageKey, _data);
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
				Debug.LogError(e.StackTrace);
			}
			
		}
		private void Load()
		{
			// Data under the old key is logged and overwritten with an empty hash, not migrated.
			_data = RegistryGetChild( _registryDataStorageOldKey, new JsonHash() );
            if (_data.Count > 0)
            {
                Debug.Log("Analytics:::REMOVE OLD ANALYTICS DATA: " + _data.ToString());
                RegistrySet(_registryDataStorageOldKey, new JsonHash());
            }
			// RegistryGetChild returns its default only when reading settings throws.
			_data = RegistryGetChild( _registryDataStorageKey, _data == null ?  new JsonHash() : _data );
			// Load does not wait for this coroutine; it continues in the same frame.
			StartCoroutine( C_WaitProfileId() );

			_rides = new List<AnalyticsRide>();
			var ridesList = _data.GetEnum<JsonHash>("rides");
			if( ridesList != null) ridesList.ForEach( r => _rides.Add( AnalyticsRide.FromHash( r ) ) );
			
			_duels = new List<AnalyticsDuel>();
			var duelsList = _data.GetEnum<JsonHash>("duels");
			if( duelsList != null) duelsList.ForEach( c => _duels.Add( AnalyticsCompetition.FromHash<AnalyticsDuel>( c ) ) );

			_tournaments = new List<AnalyticsTournament>();
			// The duels variable is reused here for the tournament entries.
			duelsList = _data.GetEnum<JsonHash>("tournaments");
			if( duelsList != null) duelsList.ForEach( c => _tournaments.Add( AnalyticsCompetition.FromHash<AnalyticsTournament>( c ) ) );

			_firstDuelStatus = (AnalyticsRide.RideStatus) Enum.Parse(typeof(AnalyticsRide.RideStatus), _data.GetString("firstDuelStatus", AnalyticsRide.RideStatus.None.ToString() ) ) ;
			_firstTounamentRideStatus = (AnalyticsRide.RideStatus) Enum.Parse(typeof(AnalyticsRide.RideStatus), _data.GetString("firstTounamentRideStatus", AnalyticsRide.RideStatus.None.ToString() ) ) ;
			
			_totalPlayTime = _data.GetSingle("totalPlayTime1", 0);
			_loggedTime = _data.GetSingle("loggedTime1", 0);
			// Play-time counting restarts from this moment, so time while the game was closed is
			// never added.
			_startTime = Time.time;
			_lastTime = _startTime;
			
			_tournamentRacesCounter = _data.GetInt("tournamentRacesCounter", 0);
			_tournamentCounter = _data.GetInt("tournamentCounter", 0);
			_tournamentsCounterLogged = _data.GetInt("tournamentsCounterLogged", 0);
			
			_forCacheRidesCounter = _data.GetInt("forCacheRidesCounter", 0);
			_trainingRacesCounter = _data.GetInt("trainingRidesCounter", 0);
			
			_forCacheRidesCounterLogged = _data.GetInt("forCacheRidesCounterLogged", 0);
			_trainingRacesCounterLogged = _data.GetInt("trainingRacesCounterLogged", 0);
			_duelsCounterLogged = _data.GetInt("duelsCounterLogged", 0);
			
			_analyticsDuelCounter = _data.GetInt("analyticsDuelCounter", 0);
			
			_allRidesCount = _data.GetLong("allRidesCount", 0);
			
			// The two-argument GetChild is used for packages, social and temp, whereas lastAction
			// is checked for null before use.
			_packages = _data.GetChild("packages", true);
			_coinsLose = _data.GetInt("coinsLose", 0);
			_allCoinsEarnedLogged = _data.GetInt("allCoinsEarnedLogged", 0);
			
			_tutorialsSettingsChanged = _data.GetBool("tutorialsSettingsChanged", false);
			
			// A missing value becomes the current time.
			_lastLoggedTime = DateTime.Parse( _data.GetString( "lastLoggedTime", DateTime.Now.ToString() ) );
			
			_lastAction = _data.GetChild( "lastAction" ) == null ? null : AnalyticsAction.FromHash( _data.GetChild( "lastAction" ) );
			
			_prestigeShopUnlocked = _data.GetBool( "prestigeShopUnlocked", false );

			_sessionsCount = _data.GetLong( "sessionsCount", 0 );

			_lastLevelCups = _data.GetInt( "lastLevelCups", 0);

			_adsWatched = _data.GetInt( "adsWatched", 0);
			_gumblerClicked = _data.GetInt( "gumblerClicked", 0);
			
			// Both arrays are empty if AnalyticsHelper is uninitialized at load or the key is
			// absent.
			GetArray("serverEventIds", out _serverEventIds);
			GetArray("savedLeagues", out _savedLeagues);
			
			_socialHash = _data.GetChild("social", true);
			
			_rateUsSent = _data.GetBool("rateUsSent");
			_rateUsYesSent = _data.GetBool("rateUsYesSent");
			_rateUsNoSent = _data.GetBool("rateUsNoSent");
			
			var bets = new List<int>();
			if(_data.ContainsKey("playedBets"))
			{
				// Stored entries come back as untyped objects, so each is converted to int.
				foreach(var o in _data.GetList("playedBets"))
				{
					bets.Add(Convert.ToInt32(o));
				}
			}
			playedBets = new List<int>(bets);
			
			// Must follow the rest of Load because it reads from the already loaded _data.
			LoadTempData();

			_loaded = true;
		}

		/// <summary>
		/// Adds a "lastSaveData" stamp of now if it is missing. Once the stamp is 7 or more whole
		/// days old, replaces the temp hash with a new one stamped now, which forgets the received
		/// and bought offer ids. For example, 8 days gives Days 8 and clears; 6 days 23 hours gives
		/// Days 6 and keeps. The stamp moves only on a clear, so the week counts from the last
		/// clear, not from the last save.
		/// </summary>
		private void LoadTempData()
		{
			_tempData = _data.GetChild("temp", true);
			DateTime lastSaveData = DateTime.Parse(_tempData.GetString("lastSaveData", DateTime.Now.ToString()));
			if(!_tempData.ContainsKey("lastSaveData"))
				_tempData.AddOrSet<string, object>("lastSaveData", lastSaveData.ToString());
			if( (DateTime.Now - lastSaveData).Days >= 7 )
			{
				// clear
				_tempData = new JsonHash();
				_tempData.AddOrSet<string, object>("lastSaveData", DateTime.Now.ToString());
				_data.AddOrSet<string, object>("temp", _tempData);
			}

			
			_savedRecievedSO = _tempData.GetEnum<string>("savedRecievedSO").ToArray();
			_savedBoughtSO = _tempData.GetEnum<string>("savedBought").ToArray();
		}
		private void SaveTempData()
		{
			_tempData.AddOrSet<string, object>("savedRecievedSO", _savedRecievedSO);
			_tempData.AddOrSet<string, object>("savedBought", _savedBoughtSO);
		}

		
		IEnumerator C_WaitProfileId()
		{
			// Yields once per frame until the profile id is non-empty; nothing runs after the
			// loop.
			while(ArrayUtils.IsNullOrEmpty(GameServer.profileId))
			{
				yield return 0;
			}
		}



		/// <summary>
		/// Duels are searched before tournaments, and the first competition that has a ride with
		/// this id wins.
		/// </summary>
		public AnalyticsCompetition GetRideCompetition( AnalyticsRide ride )
		{
			foreach( var duel in _duels )
			{
				if( duel.GetRide(ride.id) != null )
				{
					return duel;
				}
			}
			foreach( var t in _tournaments )
			{
				if( t.GetRide(ride.id) != null )
				{
					return t;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Matches competition ids, with duels first, so a duel shadows a tournament with the same
		/// id.
		/// </summary>
		public AnalyticsCompetition GetRideCompetition( string id )
		{
			foreach( var duel in _duels )
			{
				if( duel.id == id )
				{
					return duel;
				}
			}
			foreach( var t in _tournaments )
			{
				if( t.id == id )
				{
					return t;
				}
			}
			return null;
		}
		
		public void IncreaseTime()
		{
			// Time.time is scaled game time: with _lastTime 100 and Time.time 160, 60 s is added.
			// Time with timeScale 0 adds nothing.
			totalPlayTime += (Time.time - _lastTime);
			_lastTime = Time.time;
			AnalyticsHelper.instance.CheckTime();
		}

		public void ChangedTutorialSettings(bool changed)
		{
			if(!AnalyticsHelper.isInitialized) return;
			_tutorialsSettingsChanged = changed;
		}

		/// <summary>
		/// Builds or updates packages[package].levels[level]. Task flags and gotCup are only ever
		/// set to true. LevelMasterEvent, CompletePack and PackageMasterEvent each fire once per
		/// level or package because their stored flag is checked first. For example, a 5-level
		/// package with all 5 completed fires CompletePack and stores "completed" true, so later
		/// calls skip it.
		/// </summary>
		public void AddLevel(LevelInfo level, bool completed)
		{
			if(!AnalyticsHelper.isInitialized) return;
			var levelPackage = level.package;
			var packageHash = _packages.GetChild(levelPackage.name, true);
			var levels = packageHash.GetChild("levels", true);
			var levelHash = levels.GetChild(level.name, true);

			levelHash.AddOrSet("name", level.name);
			// Overwritten on every call, unlike the task flags, so it can go back to false.
			levelHash.AddOrSet("completed", completed);
			
			level.allTasks.ForEach(t =>
			{
				if(t.isCompleted)
				{
					if(!levelHash.GetBool(t.name, false))
					{
						levelHash.Set(t.name, t.isCompleted);
					}
				}
			});
			
			if(level.gotCup)
			{
				if(!levelHash.GetBool("gotCup", false))
				{
					AnalyticsHelper.instance.LevelMasterEvent(level);
					levelHash.Set("gotCup", true);
				}
			}
			
			levels.AddOrSet(level.name, levelHash);
			
			packageHash.Set("levels", levels);
			
			
			var completePack = packageHash.GetBool("completed", false);

			if(!completePack)
			{
				if(levelPackage.levels.Where(l => l.isCompleted).Count() == levelPackage.levels.Count)
				{
					completePack = true;
					AnalyticsHelper.instance.CompletePack(levelPackage);
				}
			}
			packageHash.Set("completed", completePack);
			
			var master = packageHash.GetBool("master", false);
			// The stored master flag is set once all cups are held, so PackageMasterEvent
			// fires once.
			if(levelPackage.levelCups == levelPackage.levels.Count && !master)
			{
				master = true;
				AnalyticsHelper.instance.PackageMasterEvent(levelPackage);
			}
			packageHash.Set("master", master);
			
			_packages.Set(levelPackage.name, packageHash);
		}

		public void RemoveFinishedTournaments()
		{
			if(!AnalyticsHelper.isInitialized) return;
			// Finished items are removed from a copy while iterating the original, so the list
			// being walked by ForEach is not changed.
			var tournamentsClone = _tournaments.ToArray().ToList();
			_tournaments.ForEach(t =>
			                     {
				if(t.status == AnalyticsTournament.TournamentStatus.Finished)
				{
					tournamentsClone.Remove(t);
				}
			});
			_tournaments = tournamentsClone.ToArray().ToList();
		}

		public void RemoveFinishedDuels()
		{
			var duelsClone = _duels.ToArray().ToList();
			_duels.ForEach(d =>
			               {
				if(d.status == AnalyticsDuel.DuelStatus.Finished)
				{
					duelsClone.Remove(d);
				}
			});
			_duels = duelsClone.ToArray().ToList();
		}

		/// <summary>
		/// Returns offers whose id is not yet recorded, records their ids and saves. With saved [a]
		/// and input [a, b], it returns [b] and saved becomes [a, b]. A duplicate new id in one
		/// input is returned and recorded twice. Nothing is recorded when AnalyticsHelper is
		/// uninitialized.
		/// </summary>
		public SpecialOffer[] GetNotSavedRecievedSO(SpecialOffer[] soArray)
		{
			if(!AnalyticsHelper.isInitialized) return new SpecialOffer[0];
			var tempList = new List<string>();
			tempList.AddRange(_savedRecievedSO);
			var recievedSONotSaved = soArray.Where(so => !_savedRecievedSO.Contains(so.id)).ToArray();
			var ids = recievedSONotSaved.Select(so => so.id);
			tempList.AddRange(ids);
			_savedRecievedSO = tempList.ToArray();
			Save();
			return recievedSONotSaved;
		}
		
		public SpecialOffer[] GetNotSavedBoughtSO(SpecialOffer[] soArray)
		{
			if(!AnalyticsHelper.isInitialized) return new SpecialOffer[0];
			var tempList = new List<string>();
			tempList.AddRange(_savedBoughtSO);
			// Null offers are dropped here before their ids are read.
			soArray = soArray.Where(so => so != null).ToArray();
			var boughtSONotSaved = soArray.Where(so => !_savedBoughtSO.Contains(so.id)).ToArray();
			var ids = boughtSONotSaved.Select(so => so.id);
			tempList.AddRange(ids);
			_savedBoughtSO = tempList.ToArray();
			Save();
			return boughtSONotSaved;
		}

		/// <summary>
		/// Ignores ids already present; a new id is appended and the list is trimmed.
		/// </summary>
		public void AddServerEventId(string newId)
		{
			if(!AnalyticsHelper.isInitialized) return;
			if(!_serverEventIds.Contains(newId))
			{
				var tempList = _serverEventIds.ToList();
				tempList.Add(newId);
				_serverEventIds = tempList.ToArray();

				CleanCupsServerEventIds();
			}
		}

		private void CleanCupsServerEventIds()
		{
			if(!AnalyticsHelper.isInitialized) return;
			// The filter drops the oldest ids in order and keeps the last 100. With 101 ids, the
			// oldest one is dropped.
			var cleanIdsCount = 100;
			if(_serverEventIds.Length > cleanIdsCount)
			{
				int removeValue = _serverEventIds.Length - cleanIdsCount;
				// removeValue is captured and counted down inside the predicate, so it rejects the
				// first removeValue elements it sees.
				_serverEventIds = _serverEventIds.ToList().Where(id =>
				{
					var removeId = removeValue > 0;
					removeValue--;
					return !removeId;
				}).ToArray();
			}
		}

		/// <summary>
		/// Returns true only the first time a league name is seen; the name is saved by the next
		/// Save.
		/// </summary>
		public bool CheckReachLeague(LeagueInfo league)
		{
			if(!AnalyticsHelper.isInitialized) return false;
			if(!_savedLeagues.Contains(league.name))
			{
				var tempList = _savedLeagues.ToList();
				tempList.Add(league.name);
				_savedLeagues = tempList.ToArray();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Not gated on AnalyticsHelper. It fires the tutorial event on the 1st, 3rd, 5th, 7th and
		/// 9th ride and saves after each increment.
		/// </summary>
		public void IncrementAllRidesCountAndCheck()
		{
			_allRidesCount++;
			if(_allRidesCount == 1 ||
			   _allRidesCount == 3 ||
			   _allRidesCount == 5 ||
			   _allRidesCount == 7 ||
			   _allRidesCount == 9)
			{
				AnalyticsHelper.FireTutorialRacesEvent(_allRidesCount);
			}
			Save();
		}

		/// <summary>
		/// Each stored element is turned into a string with ToString; a missing or null entry gives
		/// an empty array.
		/// </summary>
		private void GetArray(string key, out string[] array)
		{
			if(!AnalyticsHelper.isInitialized)
			{
				array = new string[0]; return;
			}
			IList dataArray;
			if(_data.TryGet(key, out dataArray))
			{
				if(dataArray == null)array = new string[0];
				else
				{
					var list = new List<string>();
					
					foreach (var ss in dataArray)
					{
						list.Add(ss.ToString());
					}
					array = list.ToArray();
				}
			}
			else{ array = new string[0]; }
		}

		/// <summary>
		/// True only when the cup count rises across targetCups. Last 4, new 6, target 5 gives true
		/// and last 6. Last 6, new 8, target 5 gives false and last 8. A lower count is ignored and
		/// does not reduce _lastLevelCups.
		/// </summary>
		public bool CheckLevelCups(int newLevelCups, int targetCups)
		{
			if(!AnalyticsHelper.isInitialized) return false;
			if(_lastLevelCups < newLevelCups)
			{
				if(_lastLevelCups < targetCups && newLevelCups >= targetCups)
				{
					_lastLevelCups = newLevelCups;
					return true;
				}
				else _lastLevelCups = newLevelCups;
			}
			return false;
		}

		public bool CheckSocialAction(string socialName, string action)
		{
			if(!AnalyticsHelper.isInitialized) return false;
			// The key joins name and action with "@"; it is saved in the social hash, so each pair
			// reports true once across runs.
			var key = string.Format("{0}@{1}", socialName, action);
			if(!_socialHash.ContainsKey(key))
			{
				_socialHash.AddOrSet(key, true);
				return true;
			}
			return false;
		}


		public bool CheckSocialConnected(string social)
		{
			if(!AnalyticsHelper.isInitialized) return false;
			if(_connectedSocials == null)_connectedSocials = new Dictionary<string, bool>();
			// True only on a change to connected; a repeated connect returns false until a
			// disconnect is recorded.
			if(!_connectedSocials.ContainsKey(social) || !_connectedSocials[social])
			{
				_connectedSocials.AddOrSet(social, true);
				return true;
			}
			return false;
		}
		
		public bool CheckSocialDisconnected(string social)
		{
			if(!AnalyticsHelper.isInitialized) return false;
			if(_connectedSocials == null)_connectedSocials = new Dictionary<string, bool>();
			// True only when the social was marked connected; unknown socials return false.
			if(_connectedSocials.ContainsKey(social) && _connectedSocials[social])
			{
				_connectedSocials.AddOrSet(social, false);
				return true;
			}
			return false;
		}
		
		
		/// <summary>
		/// Stores an empty hash and persists it, then reloads, so every field falls back to its
		/// Load default before the message is shown.
		/// </summary>
		private void ClearData()
		{
			if(!AnalyticsHelper.isInitialized) return;
			try
			{
				_data = new JsonHash();
				RegistrySet(_registryDataStorageKey, _data);
				
				Registry.Save();
				Load();
				Debug.Log("Analytics data is cleared");
				UI.instance.ShowUnifiedMessage("Analytics data is cleared", ()=>{});
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
				Debug.LogError(e.StackTrace);
			}
		}

		/// <summary>
		/// Shows the debug Clear Data button in OnGUI when set.
		/// </summary>
		public bool showGUI;
		public int lastRideFailures;

		void OnGUI()
		{
			if(showGUI)
			{
				if (GUI.Button(new Rect(10, 40, 150, 50), "Clear Data"))
				{
					ClearData();
				}
			}
		}

		#region Registry

		/// <summary>
		/// Any settings error is logged and defaultValue is returned; otherwise the settings child
		/// is returned and defaultValue is not used.
		/// </summary>
		private static JsonHash RegistryGetChild( string key, JsonHash defaultValue)
		{
			try
			{
				JsonHash child = Registry.settings.GetChild( key, true );
				return child;
			}
			catch ( Exception e )
			{
				Debug.LogError( e.Message );
				Debug.LogError( e.StackTrace );
				return defaultValue;
			}
		}

		/// <summary>
		/// Errors are logged instead of thrown, so Save and ClearData go on after a failed write.
		/// </summary>
		public  static void RegistrySet( string key, object value)
		{
			try
			{
				Registry.settings.Set( key, value );
			}
			catch ( Exception e )
			{
				Debug.LogError( e.Message );
				Debug.LogError( e.StackTrace );
			}
		}

		/// <summary>
		/// Returns defaultValue both when the key is missing and when reading throws.
		/// </summary>
		private static int RegistryGetInt( string key, int defaultValue)
		{
			try
			{
				int value = Registry.settings.GetInt( key, defaultValue );
				return value;
			}
			catch ( Exception e )
			{
				Debug.LogError( e.Message );
				Debug.LogError( e.StackTrace );
			}
			return defaultValue;
		}

		/// <summary>
		/// Same fallback as RegistryGetInt, for floats.
		/// </summary>
		private static float RegistryGetSingle( string key, float defaultValue)
		{
			try
			{
				float val = Registry.settings.GetSingle( key, defaultValue );
				return val;
			}
			catch ( Exception e )
			{
				Debug.LogError( e.Message );
				Debug.LogError( e.StackTrace );
			}
			return defaultValue;
		}

		#endregion
	}
}
