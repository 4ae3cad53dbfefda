/*
 * Parses one server notification from a JSON hash into its type, sender, reward, level, league,
 * rating and timing fields. The context is kept both as an id and as the raw nested hash, left for
 * callers to interpret according to type.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class ServerEvent
    {
        public string id;
        public string profileId;
        public ServerEventType type;
        public string level;
        public int position;
        public string senderId;
        public string senderName;
        public string[] senderIds;
        public int reward;
        public string title;
        public float createdAt;
        public int league;
        public int division;
        public int fame;
        public int rating;
        public int bet;

        public string contextId;
        public JsonHash contextObject;

        public ServerEvent(JsonHash hash)
        {
            hash.TryGet("_id", out id);
            hash.TryGet("profileId", out profileId);
            int type;
            hash.TryGet("type", out type);
            // Unchecked cast: any integer from the server becomes a ServerEventType.
            this.type = (ServerEventType)type;
            hash.TryGet("level", out level);
            hash.TryGet("position", out position);
            hash.TryGet("senderId", out senderId);
            hash.TryGet("senderName", out senderName);
            hash.TryGetStrings("senderIds", out senderIds);
            hash.TryGet("reward", out reward);
            hash.TryGet("title", out title);
            hash.TryGet("league", out league);
            hash.TryGet("division", out division);
            hash.TryGet("fame", out fame);
            hash.TryGet("rating", out rating);
            // bet defaults to -1 when absent, so 0 still means an explicit zero bet.
            hash.TryGet("bet", out bet, -1);
            hash.TryGet("contextId", out contextId);
            // Kept as an unparsed JsonHash.
            hash.TryGet("contextObject", out contextObject);
            hash.TryGet("createdAt", out createdAt);
        }
    }
}
