/*
 * Holds one player's score on a level, parsed from a JSON hash or built empty, with rating, bike
 * stats, country, a locked flag and position. It serves as context (score id) and identity
 * (profile id, ids, user name), and keeps league, bet and prize privately. Encode writes back a
 * subset of the fields, and Score2 overrides it to append ghost data after calling this version.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class Score : IContext, IIdentity
    {
        public string id;
        public string profileId;
        public string[] ids;
        public string userName;
        public float time;
        public float elo;
        public float bikePower;
        public float bikeSpeed;
        public float bikeJump;
        public string level;
        public string country;
        public bool locked;
        public int position;

        private int _league;
        private int _bet;
        private int _prize;

        /// <summary>
        /// Leaves all fields at defaults so a caller can fill them and then call Encode.
        /// </summary>
        public Score()
        {
        }

        public Score(JsonHash hash)
        {
            hash.TryGet("_id", out id);
            hash.TryGet("profileId", out profileId);
            hash.TryGetStrings("ids", out ids);
            hash.TryGet("userName", out userName);
            hash.TryGet("time", out time);
            hash.TryGet("elo", out elo);
            hash.TryGet("bikePower", out bikePower);
            hash.TryGet("bikeSpeed", out bikeSpeed);
            hash.TryGet("bikeJump", out bikeJump);
            hash.TryGet("level", out level);
            hash.TryGet("country", out country);
            hash.TryGet("locked", out locked);
            hash.TryGet("bet", out _bet);
            // Both _bet and _prize are read from the "bet" key.
            hash.TryGet("bet", out _prize);
            hash.TryGet("league", out _league);
            hash.TryGet("position", out position);
        }

        public int league
        {
            get
            {
                return _league;
            }
        }

        #region IContext Members

        public string contextId
        {
            get
            {
                return id;
            }
        }

        #endregion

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

        /// <summary>
        /// Both bet and prize have setters, so a caller can replace the parsed values.
        /// </summary>
        public int bet
        {
            get { return _bet; }
            set { _bet = value; }
        }

        public int prize
        {
            get { return _prize; }
            set { _prize = value; }
        }

        #endregion

        /// <summary>
        /// Writes id, ids, profile, name, time, rating, bike stats, level, country and locked;
        /// position, league, bet and prize are not written, so they do not survive an Encode then
        /// parse cycle.
        /// </summary>
        public virtual void Encode(JsonHash hash)
        {
            hash.Set("_id", id);
            hash.Set("ids", ids);
            hash.Set("profileId", profileId);
            hash.Set("userName", userName);
            hash.Set("time", time);
            hash.Set("elo", elo);
            hash.Set("bikePower", bikePower);
            hash.Set("bikeSpeed", bikeSpeed);
            hash.Set("bikeJump", bikeJump);
            hash.Set("level", level);
            hash.Set("country", country);
            hash.Set("locked", locked);
        }
    }
}
