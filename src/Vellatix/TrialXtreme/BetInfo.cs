/*
 * Describes a bet tier asset: its stake, a doubled revenge stake, an 85% pot label and a per-bet
 * cooldown timed from a creation timestamp stored in Registry settings. A bet is playable only
 * when the current moto's bet list contains it and its cooldown has run out. GetByAmmount maps any
 * amount to the matching tier or the nearest one.
 */
using System.Linq;
using UnityEngine;
using System;

namespace Vellatix.TrialXtreme
{
	public class BetInfo : Asset
	{
		public int value;
		/// <summary>
		/// A negative cooldown means the bet never goes on cooldown. Otherwise it is a length in
		/// seconds that remain is measured against.
		/// </summary>
		public int cooldown = -1;

		public bool canPlay
		{
			get { return !onCooldown && availableForBike; }
		}

		public string pot85Percent
		{
            get
            {
                // Example: a value of 100 gives 100*2*0.85 = 170, formatted. A zero or negative
                // stake shows a fixed 1500.
                return (value > 0) ? (StringUtils.FormatPrice(value*2*0.85f)) : (StringUtils.FormatPrice(1500));
            }
		}

		public bool onCooldown
		{
            get
            {
                if(cooldown < 0)
                {
                    return false;
                }
                return remain > 0;
            }
		}

		public bool availableForBike
		{
			get
			{
				return Config.moto.bets.Contains(this);
			}
		}

		public int revengeValue { get { return value*2; } }

		public void RegisterCreation()
		{
			string key = name + "Create";
			Registry.settings.Set(key, DateTime.Now.Ticks);
			Registry.Save();
		}

		public DateTime GetLastCreation()
		{
			string key = name + "Create";
			long ticks = Registry.settings.GetLong(key);
            // Zero ticks means no creation was recorded. Treating that as 30 days ago ends any
            // cooldown shorter than 2,592,000 seconds.
            if(ticks == 0)
            {
                return DateTime.Now.AddDays(-30);
            }
            else
            {
            	DateTime date = new DateTime(ticks);
            	return date;
            }
		}

		public int remain
		{
			get
			{
				// Example: with cooldown 600 and a creation 200 s ago, time is 200 and 400 is
				// returned. After 600 s it returns 0.
				int time = Mathf.FloorToInt((float)(DateTime.Now - GetLastCreation()).TotalSeconds);
				if(time <= cooldown)
                {
                    return cooldown - time;
                }
				return 0;
			}
		}
        
		public static BetInfo GetByAmmount(int ammount)
		{
			// An exact match returns at once. Otherwise the smallest absolute difference wins, and
			// a tie keeps the earlier item. Example: tiers 100, 500 and 1000 with amount 600 give
			// 500 and log an error.
			BetInfo closest = Assets.GetItems<BetInfo>().FirstOrDefault();
            foreach(BetInfo item in Assets.GetItems<BetInfo>())
            {
                if(item.value == ammount)
                {
                    return item;
                }
                if(Mathf.Abs(item.value-ammount) < Mathf.Abs(closest.value-ammount))
                {
                    closest = item;
                }
            }
            Debug.LogError( string.Format(
                    "Exact bet wasn't found for ammout {0}   Closest bet is {1}", 
                    ammount,
                    closest.value));
			return closest;
		}
	}
}
