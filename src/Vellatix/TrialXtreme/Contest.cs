/*
 * Builds one contest from a server JSON hash, copying scalar fields, the prize asset, the allowed
 * countries and optional two-sided score lists. The receive time is recorded at construction so
 * that remainTime can count down locally without another server call. The contest id also serves
 * as its context id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class Contest : IContext
    {
        public string id;
        public string title;
        public string level;
        public int bet;
        public int secondBet;
        public int remain;
        public int grade;
        public Asset prize;
        public int numberOfParticipants;
        public List<string> countries;
        public string bike;
        public int maxRiders;
        public int myPosition;
        public int myPrize;
        public int myPrizeFame;
        public int firstPrize;
        public int firstPrizeFame;
        public string customIconUrl;
        public ContestType contestType;
        public int topScoresCount;
        public CvcScores cvcScores;
        public string chatLink;
        public int topShadowPrice;

        private readonly DateTime _receiveTime;
        /// <summary>
        /// Static, so every Contest instance shares one texture cache keyed by string.
        /// </summary>
        public static Dictionary<string, CachedResource<Texture2D>> cachedTextures = new Dictionary<string, CachedResource<Texture2D>>();

        /// <summary>
        /// Leaves every field at its default and _receiveTime at DateTime.MinValue, so remainTime
        /// is only meaningful for contests built from a hash.
        /// </summary>
        public Contest()
        {
        }

        public Contest(JsonHash hash)
        {
            // Captured before parsing so remainTime measures elapsed time from when the data
            // arrived.
            _receiveTime = DateTime.Now;

            hash.TryGet("_id", out id);
            hash.TryGet("title", out title);
            hash.TryGet("level", out level);
            hash.TryGet("bet", out bet);
            hash.TryGet("secondBet", out secondBet);
            hash.TryGet("grade", out grade);
            hash.TryGetAsset("prize", out prize);
            hash.TryGet("remain", out remain);
            hash.TryGet("playersCount", out numberOfParticipants);
            string[] cs;
            hash.TryGetStrings("countries", out cs);
            // countries stays null, not an empty list, when the key is missing or has no entries.
            if (cs != null && cs.Count() > 0)
            {
                countries = new List<string>(cs);
            }
            hash.TryGet("bike", out bike);
            hash.TryGet("maxRiders", out maxRiders);
            // The three "my" values get -1 as the fallback value passed to TryGet, distinguishing
            // "absent" from a real zero.
            hash.TryGet("myPosition", out myPosition, -1);
            hash.TryGet("myPrize", out myPrize, -1);
            hash.TryGet("myPrizeFame", out myPrizeFame, -1);
            hash.TryGet("firstPrize", out firstPrize);
            hash.TryGet("firstPrizeFame", out firstPrizeFame);
            hash.TryGet("customIconUrl", out customIconUrl);
            int type;
            hash.TryGet("contestType", out type);
            // The cast is unchecked, so any integer from the server becomes a ContestType even if
            // no named member matches it.
            contestType = (ContestType)type;
            hash.TryGet("topScoresCount", out topScoresCount);
            var cvcScoresHash = hash.GetChild("cvcScores");
            // cvcScores stays null unless the hash has a "cvcScores" child.
            if (cvcScoresHash != null)
            {
                var scoresFirst = cvcScoresHash.GetList<ContestScore>("scoresFirst");
                var scoresSecond = cvcScoresHash.GetList<ContestScore>("scoresSecond");
                var firstTop = cvcScoresHash.GetInt("firstTop");
                var secondTop = cvcScoresHash.GetInt("secondTop");
                ContestScore myScore = null;
                // myScore stays null when the child hash is missing.
                if (cvcScoresHash.GetChild("myScore") != null)
                {
                    myScore = new ContestScore(cvcScoresHash.GetChild("myScore"));
                }
                cvcScores = new CvcScores
                {
                    scoresFirst = scoresFirst,
                    scoresSecond = scoresSecond,
                    firstTop = firstTop,
                    secondTop = secondTop,
                    myScore = myScore
                };
            }
            hash.TryGet("chatLink", out chatLink);
            hash.TryGet("topShadowPrice", out topShadowPrice);
        }

        public string contextId
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Subtracts local elapsed time and a fixed 600000 from the server's remain value; e.g.
        /// remain 3600000 read 1000000 ms ago gives 3600000 - 1000000 - 600000 = 2000000. The
        /// result can go negative.
        /// </summary>
        public float remainTime
        {
            get
            {
                TimeSpan diff = DateTime.Now - _receiveTime;
                return remain - (float)diff.TotalMilliseconds - 600000;
            }
        }

        public bool isReadonly { get; set; }
    }
}
