/*
 * Duel-specific analytics record that adds a status, opponent id, rating difference, knockout type
 * and a list of float results to the base competition data. When bound to a Knockout it takes the
 * opponent and type from it and derives the ride count from its race results. It extends the base
 * JsonHash with its own keys and reads them back in FromHashAdvanced.
 */
using System;
using System.Collections.Generic;
using Vellatix.Json;

namespace Vellatix.TrialXtreme.Analytics {
	public class AnalyticsDuel:AnalyticsCompetition {
		public enum DuelStatus {
			Created,
			Started,
			Closed,
			Finished
		}

		public Knockout knockOut;
		public DuelStatus status;
		public string opponentId;
		public int ratingDiff;
		public KnockoutType knockoutType;

		/// <summary>
		/// Starts empty instead of null; results still guards against null because SetResults
		/// stores whatever array it is given.
		/// </summary>
		private float[] _results = new float[0];

		/// <summary>
		/// A non-Knockout context leaves knockOut null.
		/// </summary>
		public AnalyticsDuel (string id, CompetitionType type) : base(id, type) {
			if (Ride.context is Knockout) {
				knockOut = Ride.context as Knockout;
				opponentId = knockOut.opponentId;
				knockoutType = knockOut.knockoutType;
			}
		}

		public AnalyticsDuel (string id, CompetitionType type, Knockout knockout) : base(id, type) {
			knockOut = knockout;
			opponentId = knockOut.opponentId;
			knockoutType = knockout.knockoutType;
		}

		public float[] results { get { return _results == null ? new float[0] : _results; } }

		public string knockoutTypeString {
			get { return "Duel"; }
		}

		/// <summary>
		/// Relies on knockOut being set, which only happens for a Knockout context.
		/// </summary>
		public override int ridesCount {
			get { 
				var knockOutRides = knockOut.raceResults.Count * 1f;
				// Player rides are half the results, rounded up when the player moved first; e.g. 5
				// results, first turn gives 3.
				var alt = knockOut.myTurnIsFirst ? (knockOut.raceResults.Count + 1) / 2 : knockOut.raceResults.Count / 2;

				var baseRides = base.ridesCount;

				// Returns the larger of the derived count and the recorded rides; for example, 3
				// derived and 2 recorded gives 3.
				return alt > baseRides ? alt : baseRides;
			}
		}

		/// <summary>
		/// The duel keys are added on top of the base hash, so one hash carries both levels.
		/// </summary>
		public override JsonHash ToHash () {
			var hash = base.ToHash();
			
			hash.AddOrSet ("status", status);
			hash.AddOrSet ("opponentId", opponentId);
			hash.AddOrSet ("results", _results);
			hash.AddOrSet ("ratingDiff", ratingDiff);
			hash.AddOrSet ("knockoutType", knockoutType);

			return hash;
		}

		protected override void FromHashAdvanced (JsonHash hash) {
			if (hash.ContainsKey ("status")) {
				// The stored values "PlayersTurn" and "OpponentsTurn" are not DuelStatus names, so
				// they are rewritten to "Started" in the passed hash itself before parsing.
				if (hash.GetString ("status", null) == "PlayersTurn" || hash.GetString ("status", null) == "OpponentsTurn") {
					hash.AddOrSet ("status", "Started");
				}
			}

			// A missing status defaults to Finished and a missing knockout type to
			// KnockoutType.Default; any other unknown name makes Enum.Parse throw.
			status =  (DuelStatus)Enum.Parse(typeof (DuelStatus), hash.GetString("status", "Finished"));
			opponentId = hash.GetString("opponentId", null);
			ratingDiff = hash.GetInt("ratingDiff", 0);
			knockoutType = (KnockoutType) Enum.Parse(typeof(KnockoutType), 
			                                        hash.GetString("knockoutType", KnockoutType.Default.ToString()));

			System.Collections.IList rList;
			// Each element is parsed from its string form, so stored numbers of any numeric type
			// are accepted; a missing key and a null list both give an empty array.
			if (hash.TryGet ("results", out rList, null)) {
				if (rList == null) {
					_results = new float[0];
				} else {
					var rs = new List<float> ();
					foreach (var r in rList) { rs.Add (float.Parse (r.ToString ())); }
					_results = rs.ToArray ();
				}
			} else {
				_results = new float[0];
			}
		}

		public void SetResults(float[] results) {
			_results = results;
		}
	}
}
