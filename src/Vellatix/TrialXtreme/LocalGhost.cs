/*
 * Wraps a locally held replay as a ghost rider, built from a moto, character, time, level info,
 * record bytes and one external id. Explicit interface members forward to public fields, so those
 * fields can be changed after construction. Members without local data log an error and return a
 * neutral value; the player name is a random pick cached on first read.
 */
using Vellatix;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class LocalGhost : IContext, IIdentity, IRider, IGhost
    {
        #region IGhost Members

        /// <summary>
        /// Explicit members forward to the public fields below; changing a field changes what the
        /// interfaces report.
        /// </summary>
        byte[] IGhost.record { get { return record; } }
        float IGhost.time { get { return time; } }
        MotoInfo.Descriptor IRider.moto { get { return moto; } }
        CharacterInfo.Descriptor IRider.character { get { return character; } }

        #endregion

        public MotoInfo.Descriptor moto;
        public CharacterInfo.Descriptor character;
        public float time;
        public LevelInfo levelInfo;
        public byte[] record;

        private string _playerNameCached;
        /// <summary>
        /// The only id known for this ghost; playerIds wraps it in a one-element array.
        /// </summary>
        private string _someonesFbId;

        public LocalGhost(MotoInfo.Descriptor moto, CharacterInfo.Descriptor character, float time, LevelInfo levelInfo, byte[] record, string someonesFbId)
        {
            this.moto = moto;
            this.character = character;
            this.time = time;
            this.levelInfo = levelInfo;
            this.record = record;
            _someonesFbId = someonesFbId;
        }

        #region IGhost Members

        /// <summary>
        /// bet, prize and playerId log an error and return 0 or an empty string instead of
        /// throwing.
        /// </summary>
        public int bet { get { Debug.LogError("Someone asks for bet in local ghost"); return 0; } }
        public int prize { get { Debug.LogError("Someone asks for prize in local ghost"); return 0; } }
        /// <summary>
        /// Throws if levelInfo was passed as null.
        /// </summary>
        public string level { get { return levelInfo.name; } }
        /// <summary>
        /// Every local ghost shares this fixed context id.
        /// </summary>
        public string contextId { get { return "LocalGhost"; } }
        public string playerId { get { Debug.LogError("Someone asks for playerId in local ghost"); return string.Empty; } }
        /// <summary>
        /// A new array is built on each read.
        /// </summary>
        public string[] playerIds { get { return new[] {_someonesFbId}; } }

        public string playerName
        {
            get
            {
                // On first read a random name is picked from the fixed list and cached, so
                // repeated reads on one instance give the same name.
                string[] names = new string[] { "Max", "Alex", "Roman", "Jaffar", "Sol", "Brad", "Tom", "Daemon" };
                _playerNameCached = string.IsNullOrEmpty(_playerNameCached) ? names.RandomItem() : _playerNameCached;
                return _playerNameCached;
            }
        }

        /// <summary>
        /// Country is always empty and league always 0 for a local ghost.
        /// </summary>
        public string country { get { return string.Empty; } }
        public int league { get { return 0; } }

        #endregion
    }
}
