/*
 * Achievement for coins won in contests; its listener is built with the serialized coin target.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class WinCoinsInContestsAchievementInfo : AchievementInfo
    {
        [SerializeField]
        private int _coinsToEarn;

        public override IAchievementProgressListener InitListener()
        {
            return new WinCoinsInContestsAchievementProgressListener(this, _coinsToEarn);
        }
    }
}
