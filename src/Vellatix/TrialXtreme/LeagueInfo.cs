/*
 * League asset holding rating, cup, division, bet and coin reward figures plus display data. It
 * localizes its name key, exposes its texture as the sprite name, and reports its position in the
 * Leagues singleton's list.
 */
using UnityEngine;
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class LeagueInfo : Asset, IMetaCoding
    {
        public int rating;
        public int levelCups;
        public string texture;
        public string nameKey;
        public string frame;
        public int division2;
        public int division1;
        public int knockoutBet;
        public int knockoutCoins;
        public int fastBet;
        public int fastCoins;
        public string cupName;
        public int seasonReward;
        public int freeCoins;
        public Color color;

        public string GetSpriteName()
        {
            return texture;
        }

        public string GetName()
        {
            return LanguageUtils.Localize(nameKey);
        }

        /// <summary>
        /// Only the numeric figures and cupName are written; texture, nameKey, frame and color are
        /// left out of the hash.
        /// </summary>
        public void Encode(JsonHash hash)
        {
            hash.Set("rating", rating);
            hash.Set("levelCups", levelCups);
            hash.Set("division2", division2);
            hash.Set("division1", division1);
            hash.Set("knockoutBet", knockoutBet);
            hash.Set("knockoutCoins", knockoutCoins);
            hash.Set("fastBet", fastBet);
            hash.Set("fastCoins", fastCoins);
            hash.Set("cupName", cupName);
            hash.Set("seasonReward", seasonReward);
            hash.Set("freeCoins", freeCoins);
        }

        public int index
        {
            // Computed on every read by searching the list, so its cost grows with the number of
            // leagues.
            get { return Assets.GetSingleton<Leagues>().all.IndexOf(this); }
        }
    }
}
