/*
 * Tracks one competition, a tournament or a duel, for analytics: its rides keyed by ride id, the
 * bet, the reward and the league index at start. CreateCompetition builds the right subclass from
 * the current ride context and raises newCompetitionJoined. ToHash and FromHash<T> convert to and
 * from a JsonHash, and FromHash calls the virtual FromHashAdvanced so subclasses read their own
 * keys. Ride lookups log a warning and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vellatix.Json;
using Vellatix.TrialXtreme.Gui;

namespace Vellatix.TrialXtreme.Analytics {
	public class AnalyticsCompetition {
		public enum CompetitionType {
			Tournament,
			Duel
		}

		public string id;
		public CompetitionType type;
		protected Dictionary<string, AnalyticsRide> rides;

		public int bet;
		public int reward;
		public bool playerWinner;

		public int leagueOnStart;

		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public static event Action<AnalyticsCompetition> newCompetitionJoined = 
			(AnalyticsCompetition competition) => { };

		public AnalyticsCompetition(string id, CompetitionType type) {
			this.rides = new Dictionary<string, AnalyticsRide> ();
			this.id = id;
			this.type = type;
			// Captured at construction, so later league changes do not alter it; FromHash replaces
			// it with the stored value.
			this.leagueOnStart = Config.leagueIndex;
		}

		public virtual void AddRide(AnalyticsRide ride) {
			if(ride == null) {
				Debug.LogWarning("Ride is null");
				return;
			}

			if(string.IsNullOrEmpty(ride.id)) {
				Debug.LogWarning("Ride id is null");
				return;
			}

			if(rides.ContainsKey(ride.id)) {
				Debug.LogWarning("Ride already contains: " + ride.id);
			}

			if(rides == null) {
				rides = new Dictionary<string, AnalyticsRide>();
			}

			rides.Add(ride.id, ride);
		}

		public AnalyticsRide GetRide(string id) {
			if(string.IsNullOrEmpty(id)) {
				Debug.LogWarning("Id is null");
				return null;
			}

			if(!rides.ContainsKey(id)) {
				Debug.LogWarning(string.Format("Ride with id {0} doesnt exist", id));
				return null;
			}

			return rides[id];
		}

		public AnalyticsRide[] GetRides() {
			return ClrUnityUtils.ToArray (rides.Values);
		}

		/// <summary>
		/// Each ride is written as its own hash inside an array; playerWinner is not included.
		/// </summary>
		public virtual JsonHash ToHash () {
			var ridesList = new List<JsonHash> ();
			ClrUnityUtils.ForEach(rides.Values, r => ridesList.Add(r.ToHash()));

			var hash = new JsonHash () {
				{"id", id},
				{"type", type},
				{"rides", ridesList.ToArray()},
				{"bet", bet},
				{"reward", reward},
				{"leagueOnStart", leagueOnStart},
			};

			return hash;
		}

		public static T FromHash <T>(JsonHash hash) where T: AnalyticsCompetition {
			AnalyticsCompetition comp;

			// Any T other than AnalyticsDuel yields an AnalyticsTournament.
			if (typeof(T) == typeof(AnalyticsDuel)) {
				comp = new AnalyticsDuel(hash.GetString("id", null), 
				                                (AnalyticsCompetition.CompetitionType)Enum.Parse(typeof (AnalyticsCompetition.CompetitionType), hash.GetString("type", null)));
			} else {
				comp = new AnalyticsTournament(hash.GetString("id", null), 
				                                (AnalyticsCompetition.CompetitionType)Enum.Parse(typeof (AnalyticsCompetition.CompetitionType), hash.GetString("type", null)));
			}
		
			var rideHashes = hash.GetEnum<JsonHash>("rides");
		
			comp.bet = hash.GetInt("bet", 0);
			comp.reward = hash.GetInt("reward", 0);
			ClrUnityUtils.ForEach(rideHashes, r => comp.AddRide(AnalyticsRide.FromHash(r)));

			// Subclass data is read after bet, reward and rides are set, so an override can rely
			// on them; leagueOnStart is restored afterwards and replaces the value the constructor
			// took from Config.
			comp.FromHashAdvanced(hash);

			comp.leagueOnStart = hash.GetInt("leagueOnStart", 0);

			return (T) comp;
		}

		public virtual int ridesCount {
			get { return rides.Count; }
		}

		/// <summary>
		/// Looked up from the stored index on every access, not cached.
		/// </summary>
		public LeagueInfo league {
			get { return Assets.GetSingleton<Leagues> ().GetLeague (leagueOnStart); }
		}

		protected virtual void FromHashAdvanced(JsonHash hash) { }

		/// <summary>
		/// A null context gives a plain AnalyticsCompetition. A duel treats the context as a
		/// Knockout and copies its bet, and a tournament converts the context to a contest and
		/// copies its bet. Any other type falls back to a plain competition.
		/// </summary>
		public static AnalyticsCompetition CreateCompetition(string id, CompetitionType type) {
			IContext ctx = Ride.context;
			AnalyticsCompetition comp = null;

			if (ctx == null) {
				comp = new AnalyticsCompetition(id, type);
			} else if (type == CompetitionType.Duel) {
				var knockout = ctx as Knockout;
				comp = new AnalyticsDuel(id, type, knockout);
				comp.bet = knockout.bet;
			} else if(type == CompetitionType.Tournament) {
				var contest = UIHelper.ContextAsContest(ctx);
				comp = new AnalyticsTournament(id, type, contest);
				comp.bet = contest.bet;
			}

			if (comp == null) { comp = new AnalyticsCompetition (id, type); }

			// Raised for every competition made here, including the plain fallback.
			newCompetitionJoined(comp);

			return comp;
		}
	}
}
