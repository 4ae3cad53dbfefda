/*
 * Describes one daily login reward as a day number and a coin amount. It also exposes static
 * login-bonus state kept in Profile and Registry.settings. CreateFromJson builds the day list from
 * the dailyBonus integers, and GetRewardDays copies the days held by Config into a new array.
 */
using Vellatix.Json;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Vellatix.TrialXtreme
{
    public class RewardDay
    {
        private int _dayNumber;
        private int _rewardCoins;

        public RewardDay(int dayNumber, int rewardCoins)
        {
            _dayNumber = dayNumber;
            _rewardCoins = rewardCoins;
        }

        static int _loginBonus = -1;

        public int dayNumber
        {
            get
            {
                return _dayNumber;
            }
        }

        public int rewardCoins
        {
            get
            {
                return _rewardCoins;
            }

            set
            {
                // Negative amounts are ignored, and the previous value is kept.
                if (value >= 0)
                    _rewardCoins = value;
            }
        }

        public Texture icon
        {
            get
            {
                return null;
            }
        }

        public static int currentComboDay
        {
            get
            {
                // The stored day number is one-based, so a stored 3 gives combo day 2.
                return Profile.GetInt("loginDayNumber") - 1;
            }
        }

        public static bool canTakeBonus
        {
            get
            {
                // A value of -1 means not read yet, so Profile is queried once and the cached
                // value is reused after that.
                if (_loginBonus == -1)
                    _loginBonus = Profile.GetInt("loginBonus");
                return _loginBonus > 0;
            }
            set
            {
                // Any assignment, true or false, sets the cache to 0, so canTakeBonus then reads
                // false. Profile is not written here.
                _loginBonus = 0;
            }
        }

        public static int lastLoginDay
        {
            get
            {
                return Registry.settings.GetInt("lastLoginDay");
            }
            set
            {
                Registry.settings.Set("lastLoginDay", value);
            }
        }

        public static bool isPrizeDay
        {
            get
            {
                return false;
            }
        }

        public static RewardDay[] GetRewardDays()
        {
            return Config.rewardDays.ToArray();
        }

        public static List<RewardDay> CreateFromJson(JsonHash json)
        {
            int ind = 0;
            List<RewardDay> res = new List<RewardDay>();
            var dailyBonus = json.GetInts("dailyBonus");
            Debug.Log(dailyBonus);
            foreach (int coin in dailyBonus)
            {
				// Days are numbered from 1 in list order. For example, [100, 200] gives day 1 with
				// 100 coins and day 2 with 200.
				res.Add(new RewardDay(ind + 1, coin));
				ind++;
            }
            return res;
        }

    }
}
