/*
 * Parses one leaderboard row from a JSON hash and exposes its profile id, ids and user name as a
 * player identity. The hash's "_id" holds the profile id, not a row id. Rating (elo) and money
 * earned are floats; points, victories and position are ints.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class LeaderboardItem : IIdentity
    {
        public int position;
        public string profileId;
        public string[] ids;
        public string userName;
        public int points;
        public int victories;
        public float elo;
        public float moneyEarned;
        public string country;

        public LeaderboardItem(JsonHash hash)
        {
            hash.TryGet("position", out position);
            // "_id" here is the profile id, which playerId returns.
            hash.TryGet("_id", out profileId);
            hash.TryGetStrings("ids", out ids);
            hash.TryGet("userName", out userName);
            hash.TryGet("points", out points);
            hash.TryGet("elo", out elo);
            hash.TryGet("victories", out victories);
            hash.TryGet("moneyEarned", out moneyEarned);
            hash.TryGet("country", out country);
        }

        #region IIdentity Members

        public string playerId
        {
            get
            {
                return profileId;
            }
        }

        public string[] playerIds
        {
            get
            {
                return ids;
            }
        }

        public string playerName
        {
            get
            {
                return userName;
            }
        }

        #endregion
    }
}
