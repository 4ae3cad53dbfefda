/*
 * Daily login reward asset named DayNN, holding a coin amount and an optional prize asset. Static
 * helpers map a login day to one of these assets and list the first seven of them. They also read
 * login state: the combo day and pending bonus come from Profile, and the last login day comes
 * from Registry settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class RewardDayInfo : Asset, IMetaCoding
    {
        [SerializeField] int _rewardCoins = 0;
        [SerializeField] Asset _prize = null;
        
        
        public void Encode(JsonHash hash)
        {
            hash.Set("rewardCoins", _rewardCoins);
            hash.Set("prize", _prize);
        }
        
        public void GetReward()
        {
        }
        
        public int dayNumber
        {
            get
            {
                // Example: the name Day03 yields 3. If other text remains after removing Day,
                // int.Parse throws.
                return int.Parse(name.Replace("Day", string.Empty));
            }
        }
        
        public int rewardCoins
        {
            get { return _rewardCoins; }
            set
            {
                // A negative amount is ignored and the old value is kept.
                if(value >= 0)
                {
                    _rewardCoins = value;
                }
            }
        }

        public Asset prize { get { return _prize; } }
        
        public Texture icon
        {
            get
            {
                if(prize != null)
                {
                    return prize.GetIcon();
                }
                return null;
            }
        }
        
        public static RewardDayInfo GetRewardDay(int dayNumber)
        {
            IEnumerable<RewardDayInfo> rewardDays = Assets.GetItems<RewardDayInfo>();
            // Example: with 5 reward assets, day 9 is clamped to 7, and 7 - 7 % 5 = 5 selects
            // Day05. The format pads the number to two digits.
            if(dayNumber > 7)
            {
                dayNumber = 7;
            }
            if(dayNumber>rewardDays.Count())
            {
                dayNumber -= dayNumber%rewardDays.Count();
            }
            return Assets.GetItem<RewardDayInfo>(string.Format("Day{0:00}", dayNumber));
        }

        private static int _loginBonus = -1;

        public static int currentComboDay
        {
            get {   return Profile.GetInt("loginDayNumber"); }
        }

        public static bool canTakeBonus
        {
            get
            {
                // Reads the Profile value on every get. Assigning any value only zeroes the static
                // cache, which the next read overwrites.
                _loginBonus = Profile.GetInt("loginBonus");
                return _loginBonus > 0;
            }
            set
            {
                _loginBonus = 0;
            }
        }
        
        public static int lastLoginDay
        {
            get { return Registry.settings.GetInt("lastLoginDay"); }
            set { Registry.settings.Set("lastLoginDay", value); }
        }

        public static int allRewardDaysCount
        {
            get {   return Assets.GetItems<RewardDayInfo>().Count(); }
        }

		public static bool isPrizeDay
		{
			get { return false; }
		}
        
        public static RewardDayInfo[] GetRewardDays()
        {
            IEnumerable<RewardDayInfo> rewardDays = Assets.GetItems<RewardDayInfo>();
            int firstDayInWeek = 0;
            // Returns Day01 to Day07 only when at least seven reward assets exist, otherwise null.
            // Each asset is looked up by its padded name.
            if(firstDayInWeek + 7 <= rewardDays.Count())
            {
                RewardDayInfo[] days = new RewardDayInfo[7];
                int idx = 0;
                for(int i = firstDayInWeek + 1; i <= firstDayInWeek + 7; i++)
                {
                    var item = Assets.GetItem<RewardDayInfo>(string.Format("Day{0:00}", i));
                    days[idx] = item;
                    ++idx;
                }
                return days;   
            }
            return null;
        }
    }
}
