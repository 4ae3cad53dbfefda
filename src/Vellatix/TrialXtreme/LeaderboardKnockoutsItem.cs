/*
 * Parses one knockout leaderboard row from a JSON hash into readonly fields and exposes them
 * through read-only properties. Values are fixed after construction: position, profile id, ids,
 * user name, rating, country, division and league. It implements no identity interface, so callers
 * read profileId, ids and userName directly.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class LeaderboardKnockoutsItem
    {
        private readonly int _position;
        private readonly string _profileId;
        private readonly string[] _ids;
        private readonly string _userName;
        private readonly float _rating;
        private readonly string _country;
        private readonly int _division;
        private readonly int _league;

        public LeaderboardKnockoutsItem(JsonHash hash)
        {
            hash.TryGet("position", out _position);
            // "_id" is read as the profile id.
            hash.TryGet("_id", out _profileId);
            hash.TryGetStrings("ids", out _ids);
            hash.TryGet("userName", out _userName);
            hash.TryGet("rating", out _rating);
            hash.TryGet("country", out _country);
            hash.TryGet("division", out _division);
            hash.TryGet("league", out _league);
        }

        public string profileId { get { return _profileId; } }
        public string[] ids { get { return _ids; } }
        public string userName { get { return _userName; } }
        public int position { get { return _position; } }
        public int division { get { return _division; } }
        public float rating { get { return _rating; } }
        public string country { get { return _country; } }
        public int league { get { return _league; } }
    }
}
