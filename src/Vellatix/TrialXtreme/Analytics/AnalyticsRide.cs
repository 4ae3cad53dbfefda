/*
 * Analytics record of a single ride: a new GUID id, ride type, bet, status, level name and a time
 * value, convertible to and from a JsonHash. CreateRide classifies a game ride by inspecting
 * Ride.context. For duels and tournaments it adds the record to the competition obtained from
 * AnalyticsDataStorage and returns that competition through its out parameter.
 */
using System;
using Vellatix.Json;
using UnityEngine;
using Vellatix.TrialXtreme.Gui;

namespace Vellatix.TrialXtreme.Analytics {
	public class AnalyticsRide {
		public enum RideType {
			Tutorial,
			Tutorial2,
			Single,
			ForCash,
			VsFriend,
			Duel,
			Tournament
		}

		public enum RideStatus {
			None,
			Created,
			Started,
			CheckPoint,
			Finished
		}

		public string id;
		public RideType type;
		public int bet;
		public RideStatus status;
		public float createSecondsSinceFirstStart;
		public string levelName;

		public AnalyticsRide() { }

		/// <summary>
		/// The time value is stored under the key "time", not under its field name.
		/// </summary>
		public JsonHash ToHash() {
			JsonHash hash = new JsonHash() {
				{"id", id},
				{"type", type},
				{"bet", bet},
				{"status", status},
				{"time", createSecondsSinceFirstStart},
				{"levelName", levelName}
			};

			return hash;
		}

		/// <summary>
		/// type and status must be present and hold enum names, because Enum.Parse throws on null
		/// or unknown text; id and levelName may be null, and bet and time default to 0.
		/// </summary>
		public static AnalyticsRide FromHash(JsonHash hash) {
			AnalyticsRide analyticsRide = new AnalyticsRide() {
				id = hash.GetString("id", null),
				type = (RideType)Enum.Parse(typeof(RideType), hash.GetString("type", null)),
				bet = hash.GetInt("bet", 0),
				status = (RideStatus)Enum.Parse(typeof(RideStatus), hash.GetString("status", null)),
				createSecondsSinceFirstStart = hash.GetSingle("time", 0),
				levelName = hash.GetString("levelName", null)
			};
		
			return analyticsRide;
		}

		public static AnalyticsRide CreateRide(Ride ride, out AnalyticsCompetition competition) {
			competition = null;
			AnalyticsRide analyticsRide = new AnalyticsRide{
				id = System.Guid.NewGuid().ToString(),
				status = RideStatus.Created,
				levelName = ride.level.name
			};
			
			// Without a context, the ride is a tutorial while Config reports a pending tutorial,
			// and a single ride otherwise.
			if (Ride.context == null) {
				if (Config.needShowTutorial) {
					analyticsRide.type = RideType.Tutorial;
				} else {
					analyticsRide.type = RideType.Single;
				}
			} else {
				// The branches are tried in order, so a LocalGhost context during the tutorial
				// becomes Tutorial2 before any other check. A context that matches none of them
				// leaves type at its default, Tutorial, with bet 0 and competition null.
				if (Config.needShowTutorial && Ride.context is LocalGhost) {
					analyticsRide.type = RideType.Tutorial2;
				} else if(Ride.context is Knockout) {
					var knockout = Ride.context as Knockout;
					analyticsRide.type = RideType.Duel;
					analyticsRide.bet = knockout.bet;
					competition = AnalyticsDataStorage.instance.GetOrCreateCompetition<AnalyticsDuel>(knockout.contextId, AnalyticsCompetition.CompetitionType.Duel);
					competition.AddRide(analyticsRide);
				} else if(Ride.context is Score) {
					var score = Ride.context as Score;
					if (Ride.context is Score2) {
						score = Ride.context as Score2;
					}

					// A zero bet marks a friend match and any other bet a cash ride; for example,
					// bet 50 gives ForCash.
					analyticsRide.type = score.bet == 0 ? RideType.VsFriend : RideType.ForCash;
					analyticsRide.bet = score.bet;
				} else if(UIHelper.ContextIsContest(Ride.context)) {
					var contest = UIHelper.ContextAsContest(Ride.context);	
					analyticsRide.type = RideType.Tournament;
					analyticsRide.bet = contest.bet;
					competition = AnalyticsDataStorage.instance.GetOrCreateCompetition<AnalyticsTournament>(contest.contextId, AnalyticsCompetition.CompetitionType.Tournament);
					competition.AddRide(analyticsRide);
				}
			}

			

			return analyticsRide;
		}

		/// <summary>
		/// The record holds no link to its competition, so the lookup goes through
		/// AnalyticsDataStorage each time.
		/// </summary>
		public AnalyticsCompetition GetCompetition() {
			return AnalyticsDataStorage.instance.GetCompetition(this);
		}

		public void ChangeStatus(RideStatus newStatus) {
			status = newStatus;
		}
	}
}
