/*
 * Holds one player's contest score parsed from a JSON hash: identity, time, points, bike stats,
 * rating, country, awards and place. It exposes the score id as its context and the profile id,
 * ids and user name as the player identity. The contest reference is never set by the constructor,
 * so members that read it depend on a caller assigning contest first.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class ContestScore : IContext, IIdentity
    {
        public string id;
        public string profileId;
        public string[] ids;
        public string userName;
        public float time;
        public int points;
        public Contest contest;

        public float bikePower;
        public float bikeSpeed;
        public float bikeJump;

        public int elo;
        public string country;
        public float award;
        public float awardFame;
        public int place;

        //cvc
        public int firstTop;
        /// <summary>
        /// Parsed neither here nor by the constructor; both stay 0 unless set elsewhere.
        /// </summary>
        public int secondTop;

        private int _league;

        public ContestScore(JsonHash hash)
        {
            hash.TryGet("_id", out id);
            hash.TryGet("profileId", out profileId);
            hash.TryGetStrings("ids", out ids);
            hash.TryGet("userName", out userName);
            hash.TryGet("time", out time);
            hash.TryGet("points", out points);

            hash.TryGet("bikePower", out bikePower);
            hash.TryGet("bikeSpeed", out bikeSpeed);
            hash.TryGet("bikeJump", out bikeJump);

            hash.TryGet("elo", out elo);
            hash.TryGet("country", out country);
            hash.TryGet("award", out award);
            hash.TryGet("awardFame", out awardFame);
            // place gets -1 when "position" is absent.
            hash.TryGet("position", out place, -1);

            // Stored privately and exposed read-only through league.
            hash.TryGet("league", out _league);
        }

        /// <summary>
        /// Throws NullReferenceException if contest has not been assigned.
        /// </summary>
        public string level
        {
            get
            {
                return contest.level;
            }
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

        #endregion

        /// <summary>
        /// Not read from the hash; defaults to false until a caller sets it.
        /// </summary>
        public bool isBotScore { get; set; }

        public bool isTopScore { get; set; }
    }
}
