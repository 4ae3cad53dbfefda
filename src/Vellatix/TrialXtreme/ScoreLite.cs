/*
 * Holds a lightweight score: the level resolved from its name through Assets.GetItem, plus profile
 * id, ids, user name and time.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class ScoreLite
    {
        public LevelInfo level;
        public string profileId;
        public string[] ids;
        public string userName;
        public float time;

        public ScoreLite(JsonHash hash)
        {
            string levelName;
            hash.TryGet("level", out levelName);
            // The level is looked up by name at parse time; what is returned for an unknown name
            // depends on Assets.GetItem.
            level = Assets.GetItem<LevelInfo>(levelName);
            hash.TryGetStrings("ids", out ids);
            hash.TryGet("profileId", out profileId);
            hash.TryGet("userName", out userName);
            hash.TryGet("time", out time);
        }
    }
}
