/*
 * Adds the opponent's record, moto and character to a knockout so the opponent can be replayed as
 * a ghost. Identity and ghost members forward to the opponent-side fields that Knockout already
 * oriented around the current profile. The ghost time comes from the latest race result.
 */
using Vellatix.Json;
using UnityEngine;
using Vellatix;

namespace Vellatix.TrialXtreme
{
    public class KnockoutFull : Knockout, IContext, IIdentity, IRider, IGhost
    {
        private byte[] _record;
        private MotoInfo.Descriptor _moto;
        private CharacterInfo.Descriptor _character;

        public KnockoutFull(JsonHash hash)
            : base(hash)
        {
            hash.TryGet("record", out _record);
            hash.TryGetCoding("moto", out _moto);
            hash.TryGetCoding("character", out _character);
        }

        #region IGhost Members

        /// <summary>
        /// Knockout ghosts always report league 0.
        /// </summary>
        int IGhost.league{ get{ return 0; } }
        string IGhost.level{ get{ return level; } }
        int IGhost.bet { get { return bet; } }
        /// <summary>
        /// The ghost prize is the raw fund, not the scaled actualFund.
        /// </summary>
        int IGhost.prize { get { return fund; } }
        public byte[] record{ get{ return _record; } }
        public string country{ get{ return opponentCountry; } }
        public string playerId{ get{ return opponentId; } }
        public string[] playerIds { get { return opponentIds; } }
        public string playerName { get { return opponentName; } }
        public MotoInfo.Descriptor moto { get { return _moto; } }
        public CharacterInfo.Descriptor character { get { return _character; } }
        public float time
        {
            get
            {
                // With no race results the time is int.MaxValue, so the ghost ranks slower than
                // any real time; otherwise it is the most recent result.
                return raceResults.Count <= 0 ? int.MaxValue : raceResults[raceResults.Count - 1];
            }
        }

        #endregion
    }
}
