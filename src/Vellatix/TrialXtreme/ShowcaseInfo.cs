/*
 * Builds a player showcase from a profile JSON hash, keeping the whole hash alongside parsed
 * fields for identity, league, rating, cups, position and division. The moto and character
 * descriptors are found indirectly: the hash's "moto" and "character" strings name other keys in
 * the same hash. Values are fixed after construction and exposed read-only; the parsed profile id
 * has no public accessor.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class ShowcaseInfo : ICoding
    {
        /// <summary>
        /// The full source hash, exposed as profile for callers that need fields not parsed here.
        /// </summary>
        private JsonHash _profile;
        private string _profileId;
        private string[] _playerIds;
        private string _playerName;
        private string _country;
        private int _league;
        private MotoInfo.Descriptor _moto;
        private CharacterInfo.Descriptor _character;
        private float _rating;
        private int _levelCups;
        private int _position;
        private int _division;

        public ShowcaseInfo(JsonHash hash)
        {
            _profile = hash;
            hash.TryGet("_id", out _profileId);
            hash.TryGetStrings("ids", out _playerIds);
            hash.TryGet("userName", out _playerName);
            hash.TryGet("country", out _country);
            hash.TryGet("league", out _league);
            hash.TryGet("rating", out _rating);
            hash.TryGet("levelCups", out _levelCups);
            // The "leaguePos" key fills position.
            hash.TryGet("leaguePos", out _position);
            hash.TryGet("division", out _division);

            // The descriptor key is the stored name plus "@descriptor"; e.g. a "moto" value of
            // "m1" reads the coding at key "m1@descriptor" in the same hash.
            _moto = hash.GetCoding<MotoInfo.Descriptor>(hash.GetString("moto") + "@descriptor");
            _character = hash.GetCoding<CharacterInfo.Descriptor>(hash.GetString("character") + "@descriptor");
        }

        public JsonHash profile { get { return _profile; } }
        public string[] playerIds { get { return _playerIds; } }
        public string playerName { get { return _playerName; } }
        public string country { get { return _country; } }
        public int league { get { return _league; } }
        public MotoInfo.Descriptor moto { get { return _moto; } }
        public CharacterInfo.Descriptor character { get { return _character; } }
        public float rating { get { return _rating; } }
        public int levelCups { get { return _levelCups; } }
        public int position { get { return _position; } }
        public int division { get { return _division; } }
        public void Encode(JsonHash jsonHash)
        {
        }
    }
}
