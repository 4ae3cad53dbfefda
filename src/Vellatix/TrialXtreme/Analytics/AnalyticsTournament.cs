/*
 * Records analytics for one tournament entry: it keeps only the latest ride in the inherited ride
 * list while counting every ride, and stores the contest title, status and fame. Both constructors
 * capture the contest name and the league at start. ToHash and FromHashAdvanced save and restore
 * the extra fields under matching keys.
 */
using System;
using Vellatix.Json;

namespace Vellatix.TrialXtreme.Analytics
{
    public class AnalyticsTournament : AnalyticsCompetition
    {
        public enum TournamentStatus
        {
            Joined,
            Closed,
            Finished
        }

        private Contest _contest;

        private int _tournamentRidesCount;

        private string _tournamentName;

        public AnalyticsTournament(string id, CompetitionType type) :
            base(id, type)
        {
            // Without a ride context, the tournament name stays null and only the starting league
            // is recorded.
            if (Ride.context != null)
            {
                _contest = Ride.context as Contest;
                _tournamentName = _contest.title;
            }
            leagueOnStart = Config.leagueIndex;
        }

        public AnalyticsTournament(string id, CompetitionType type, Contest contest) :
            base(id, type)
        {
            _contest = contest;
            _tournamentName = _contest.title;
            leagueOnStart = Config.leagueIndex;
        }


        public string tournamentName
        {
            get
            {
                return _tournamentName;
            }
        }

        public int tournamentRidesCount
        {
            get
            {
                return _tournamentRidesCount;
            }
        }

        public TournamentStatus status;
        public int fame;

        public override void AddRide(AnalyticsRide ride)
        {
            // Clearing before the base add keeps just the newest ride, while the counter keeps the
            // total; after three rides, rides holds one and tournamentRidesCount is 3.
            rides.Clear();
            base.AddRide(ride);
            _tournamentRidesCount++;
        }

        protected override void FromHashAdvanced(JsonHash hash)
        {
            _tournamentRidesCount = hash.GetInt("ridesCount", 0);
            _tournamentName = hash.GetString("tournamentName", null);
            // Status is stored by its enum name, and a missing key falls back to "Joined";
            // Enum.Parse throws on any other unknown name.
            status = (TournamentStatus)Enum.Parse(typeof(TournamentStatus), hash.GetString("status", TournamentStatus.Joined.ToString()));
            fame = hash.GetInt("fame", 0);
        }

        public override JsonHash ToHash()
        {
            var hash = base.ToHash();

            // These keys must match the ones read in FromHashAdvanced so that a saved tournament
            // restores its count, name, status and fame.
            hash.AddOrSet("ridesCount", _tournamentRidesCount);
            hash.AddOrSet("tournamentName", _tournamentName);
            hash.AddOrSet("status", status.ToString());
            hash.AddOrSet("fame", fame);
            return hash;
        }
    }
}
