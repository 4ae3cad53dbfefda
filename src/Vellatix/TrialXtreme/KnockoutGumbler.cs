/*
 * Represents a single opponent ghost parsed from a JSON hash, carrying a match id, record, moto,
 * character, level and time. Unlike Knockout it does no orientation: the hash's "player", "name",
 * "country" and "ids" keys are taken directly as the opponent's identity. It serves as context,
 * identity, rider and ghost through one set of members, and the knockout id is its context id.
 */
using Vellatix.Json;
using UnityEngine;
using Vellatix;

namespace Vellatix.TrialXtreme
{
    public class KnockoutGumbler : IContext, IIdentity, IRider, IGhost
    {
        public string knockoutId;
        public string opponentName;
        public string opponentId;
        public string[] opponentIds;
        public string opponentCountry;
        public string matchId;

        private byte[] _record;
        private MotoInfo.Descriptor _moto;
        private CharacterInfo.Descriptor _character;
        private string _level;
        private float _time;

        public KnockoutGumbler(JsonHash hash)
        {
            hash.TryGet("_id", out knockoutId);
            // The "player" key is the opponent here, not the current profile.
            hash.TryGet("player", out opponentId);
            hash.TryGet("name", out opponentName);
            hash.TryGet("country", out opponentCountry);
            hash.TryGetStrings("ids", out opponentIds);
            hash.TryGetCoding("moto", out _moto);
            hash.TryGetCoding("character", out _character);
            hash.TryGet("time", out _time);
            hash.TryGet("record", out _record);
            hash.TryGet("level", out _level);
            hash.TryGet("matchId", out matchId);
        }

        #region IGhost Members

        /// <summary>
        /// Reading bet or prize throws NotImplementedException, so callers holding this as an
        /// IGhost must not read them.
        /// </summary>
        public int bet { get { throw new System.NotImplementedException(); } }
        public int prize { get { throw new System.NotImplementedException(); } }
        public string level { get { return _level; } }
        public byte[] record { get { return _record; } }
        /// <summary>
        /// A missing or non-positive time reads as int.MaxValue, placing the ghost after every real
        /// time.
        /// </summary>
        public float time { get { return _time <= 0 ? int.MaxValue : _time; } }
        public string country { get { return opponentCountry; } }
        /// <summary>
        /// League is always 0 for this ghost.
        /// </summary>
        public int league { get { return 0; } }
        public string playerId { get { return opponentId; } }
        public string[] playerIds { get { return opponentIds; } }
        public string playerName { get { return opponentName; } }
        public MotoInfo.Descriptor moto { get { return _moto; } }
        public CharacterInfo.Descriptor character { get { return _character; } }
        public string contextId { get { return knockoutId; } }

        #endregion
    }
}
