/*
 * Holds one world-cup tournament read from a JSON hash: the countries at each bracket stage, the
 * contest ids of each knockout round, the finals id, and betting and timing data. Elapsed time is
 * measured from construction, so the countdowns count from when the data was parsed.
 * GetMyCurrentContest picks the most advanced round that has ids and looks for a matching contest
 * in a list the caller supplies.
 */
using Vellatix.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class WorldCup {
		public string winner;
		public List<string> contests8;
		public List<string> contests4;
		public List<string> contests2;
		public string finals;
		public int roundMin;
		/// <summary>
		/// Country lists start empty and contest lists start null, and the constructor replaces
		/// either one only when the JSON holds a non-empty array.
		/// </summary>
		public List<string> countries16 = new List<string>();
		public List<string> countries8 = new List<string>();
		public List<string> countries4 = new List<string>();
		public List<string> countries2 = new List<string>();

		public string id;
		public string title;
		public int bet;
		public int fund;
		public int remainMsec;
		public string bike;
		public int maxRiders;
		public string customIconUrl;
		public ContestType contestType;

		/// <summary>
		/// Local clock time at parse, which is combined with remainMsec to derive both countdowns.
		/// </summary>
		private readonly DateTime _receiveTime;

		public WorldCup(JsonHash hash) {
			_receiveTime = System.DateTime.Now;

			string[] strs;
			hash.TryGetStrings("countries16", out strs);
			if(strs != null && strs.Count() > 0) {
				countries16 = new List<string>(strs);
			}
			hash.TryGetStrings("countries8", out strs);
			if(strs != null && strs.Count() > 0) {
				countries8 = new List<string>(strs);
			}
			hash.TryGetStrings("countries4", out strs);
			if(strs != null && strs.Count() > 0) {
				countries4 = new List<string>(strs);
			}
			hash.TryGetStrings("countries2", out strs);
			if(strs != null && strs.Count() > 0) {
				countries2 = new List<string>(strs);
			}
			hash.TryGet("winner", out winner);
			hash.TryGetStrings("contests8", out strs);
			if(strs != null && strs.Count() > 0) {
				contests8 = new List<string>(strs);
			}
			hash.TryGetStrings("contests4", out strs);
			if(strs != null && strs.Count() > 0) {
				contests4 = new List<string>(strs);
			}
			hash.TryGetStrings("contests2", out strs);
			if(strs != null && strs.Count() > 0) {
				contests2 = new List<string>(strs);
			}
			hash.TryGet("finals", out finals);
			hash.TryGet("_id", out id);
			hash.TryGet("title", out title);
			hash.TryGet("bet", out bet, 0);
			hash.TryGet("fund", out fund, 0);
			hash.TryGet("remainMsec", out remainMsec, 0);
			hash.TryGet("bike", out bike);
			hash.TryGet("maxRiders", out maxRiders, 0);
			hash.TryGet("customIconUrl", out customIconUrl);
			int type;
			// A missing contestType becomes 0 before the enum cast.
			hash.TryGet("contestType", out type, 0);
			contestType = (ContestType)type;
		}

		public float remainTime {
			get {
				TimeSpan diff = DateTime.Now - _receiveTime;
				// Example: remainMsec 900000 with 60 s elapsed gives 900000 − 60000 − 600000 =
				// 240000 ms, and the value goes negative once elapsed time passes remainMsec minus
				// ten minutes.
				return remainMsec - (float)diff.TotalMilliseconds - (10*60*1000);//-10분
			}
		}

		public float timeToNextRound {
			get {
				return remainTime+10*60*1000;//+10분
			}
		}

		public Contest GetMyCurrentContest(IEnumerable<Contest> contests) {
			if(contests == null) {
				return null;
			}
			// A finals id wins over any round list. Otherwise contests2, then contests4, then
			// contests8 is searched, and the first contest in the caller's order whose id it
			// contains is returned.
			if(!string.IsNullOrEmpty(finals)) {
				return contests.FirstOrDefault(contest => contest.id == finals);
			}
			IList<string> currentRountContests = null;
			if(contests2 != null && contests2.Count > 0) {
				currentRountContests = contests2;
			} else if(contests4 != null && contests4.Count > 0) {
				currentRountContests = contests4;
			} else if(contests8 != null && contests8.Count > 0) {
				currentRountContests = contests8;
			}
			if(currentRountContests == null) {
				return null;
			}
			return contests.FirstOrDefault(contest => currentRountContests.Contains(contest.id));
		}
	}
}
