/*
 * Achievement for coins won in knockouts; its listener is built with the serialized coin target.
 */
using UnityEngine;
namespace Vellatix.TrialXtreme
{
public class WinCoinsInKnockoutsAchievementInfo : AchievementInfo
    {
        [SerializeField]
        private int _coinsToEarn;

        public override IAchievementProgressListener InitListener()
        {
            return new WinCoinsInKnockoutsAchievementProgressListener(this, _coinsToEarn);
        }
    }
}
