/*
 * Tracks consecutive duel wins toward an achievement, persisting the streak and an unfinished-ride
 * flag in settings under keys prefixed with the achievement name. Rides that are not duels are
 * ignored at both start and finish.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Vellatix.TrialXtreme
{
	public class WinInRowAchievementProgressListener : IAchievementProgressListener
    {
        private WinInRowAchievementInfo _achievementInfo;

        public WinInRowAchievementProgressListener(WinInRowAchievementInfo achievementInfo)
        {
            _achievementInfo = achievementInfo;

            Ride.rideStarted += OnRideStarted;
            Ride.rideFinished += OnRideFinished;
        }

        int winsInRow
        {
            get { return Registry.settings.GetInt(_achievementInfo.name + "_winsInRow", 0); }
            set { Registry.settings.Set(_achievementInfo.name + "_winsInRow", value); }
        }

        bool rideNotFinished
        {
            get { return Registry.settings.GetBool(_achievementInfo.name + "rideNotFinished", false); }
            set { Registry.settings.Set(_achievementInfo.name + "rideNotFinished", value); }
        }

        void OnRideStarted(Ride obj)
        {
            if (!(Ride.concreteRide is DuelRide))
            {
                return;
            }

            // A flag still set from the previous duel start means that duel never reached a finish
            // event, which resets the streak.
            if (rideNotFinished)
            {
                winsInRow = 0;
            }

            rideNotFinished = true;
        }

        void OnRideFinished(Ride ride)
        {
            if (!(Ride.concreteRide is DuelRide))
            {
                return;
            }
            rideNotFinished = false;

            // Any end state other than Victory resets the streak to zero.
            if (Ride.concreteRide.state == Ride.State.Victory)
            {
                ++winsInRow;
            }
            else
            {
                winsInRow = 0;
            }

            // Once the target is reached, every further win in the streak increments again and
            // requests the unlock. With racesToWin 3, the third, fourth and fifth straight wins
            // each fire.
            if (winsInRow >= _achievementInfo.racesToWin)
            {
                GameServer.IncrementAchievementProgress(_achievementInfo, 1,
                    () =>
                    {
                        PlayGamesPlatform.Instance.UnlockAchievement(_achievementInfo.googleId, (
                            success =>
                            {
                            }));
                    });
            }
        }
    }
}
