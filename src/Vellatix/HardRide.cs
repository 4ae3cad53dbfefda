/*
 * A leaderboard ride that forbids continuing and forbids restarting for any restart count, and
 * passes its score to the LeaderboardRide base.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        public class HardRide : LeaderboardRide
        {
            public HardRide(Score score) : base(score)
            {

            }

            public override bool CanContinue()
            {
                return false;
            }

            public override bool CanRestart(int restartCounter)
            {
                return false;
            }
        }
    }
}
