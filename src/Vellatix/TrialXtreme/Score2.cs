/*
 * Extends a score with moto and character descriptors and the raw record bytes so it can be
 * replayed as a ghost. Parsing and encoding both run the base step first and then add the three
 * ghost keys. Explicit interface members forward to the inherited time, level, bet, prize and
 * league.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class Score2 : Score, IContext, IIdentity, IRider, IGhost
    {
        private MotoInfo.Descriptor _moto;
        private CharacterInfo.Descriptor _character;
        private byte[] _record;

        /// <summary>
        /// Parameterless form lets a caller fill fields, including the settable record, moto and
        /// character, before Encode.
        /// </summary>
        public Score2()
        {
        }

        public Score2(JsonHash hash)
            : base(hash)
        {
            hash.TryGetCoding("moto", out _moto);
            hash.TryGetCoding("character", out _character);
            hash.TryGet("record", out _record);
        }

        #region IGhost Members

        float IGhost.time { get { return time; } }
        string IGhost.level { get { return level; } }
        /// <summary>
        /// Hides the inherited country field with a property returning the same value.
        /// </summary>
        public string country { get { return base.country; } }
        public byte[] record { get { return _record; } set { _record = value; } }
        public MotoInfo.Descriptor moto { get { return _moto; } set { _moto = value; } }
        public CharacterInfo.Descriptor character { get { return _character; } set { _character = value; } }

        #endregion

        /// <summary>
        /// Base fields go first, then moto, character and record, so the output holds every key
        /// this constructor reads.
        /// </summary>
        public override void Encode(JsonHash hash)
        {
            base.Encode(hash);
            hash.Set("moto", moto);
            hash.Set("character", character);
            hash.Set("record", record);
        }

        int IGhost.bet
        {
            get { return bet; }
        }

        int IGhost.prize
        {
            get { return prize; }
        }

        int IGhost.league
        {
            get { return league; }
        }
    }
}
