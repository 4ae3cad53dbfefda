/*
 * Extends a contest score with the moto and character descriptors and the raw record bytes, so the
 * score can be replayed as a ghost rider. The base constructor parses the shared fields first,
 * then this one adds the three extra keys. Several ghost members read the base contest, which must
 * be assigned before they are used.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class ContestScore2 : ContestScore, IContext, IIdentity, IRider, IGhost
    {
        private MotoInfo.Descriptor _moto;
        private CharacterInfo.Descriptor _character;
        private byte[] _record;

        public ContestScore2(JsonHash hash)
            : base(hash)
        {
            hash.TryGetCoding("moto", out _moto);
            hash.TryGetCoding("character", out _character);
            hash.TryGet("record", out _record);
        }

        #region IGhost Members

        /// <summary>
        /// Explicit implementations that forward to the inherited time field and level property.
        /// </summary>
        float IGhost.time { get { return time; } }
        string IGhost.level { get { return level; } }
        /// <summary>
        /// Hides the inherited country field with a property that returns it.
        /// </summary>
        public string country { get { return base.country; } }
        /// <summary>
        /// Requires contest to be set; reads the bet from the contest, not from the score hash.
        /// </summary>
        public int bet { get { return contest.bet; } }
        public int prize { get { return contest.bet; } }
        /// <summary>
        /// Record, moto and character are writable, so a caller can replace what the hash supplied.
        /// </summary>
        public byte[] record { get { return _record; } set { _record = value; } }
        public MotoInfo.Descriptor moto { get { return _moto; } set { _moto = value; } }
        public CharacterInfo.Descriptor character { get { return _character; } set { _character = value; } }

        #endregion

        int IGhost.league
        {
            get { return league; }
        }
    }
}
