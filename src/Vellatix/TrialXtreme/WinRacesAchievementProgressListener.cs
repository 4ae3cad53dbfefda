/*
 * Counts each duel victory as one achievement step. The game server increments progress, and its
 * callback forwards to Google Play Games the part of progress not yet sent.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace Vellatix.TrialXtreme
{
	public class WinRacesAchievementProgressListener : IAchievementProgressListener
    {
        private AchievementInfo _achievementInfo;
        private Ride.IRide _concreteRide;

        public WinRacesAchievementProgressListener(AchievementInfo achievementInfo)
        {
            _achievementInfo = achievementInfo;
            Ride.rideFinished += OnRideFinished;
        }

        void OnRideFinished(Ride ride)
        {
            if (!(Ride.concreteRide is DuelRide))
            {
                return;
            }

            if (Ride.concreteRide.state == Ride.State.Victory)
            {
                GameServer.IncrementAchievementProgress(_achievementInfo, 1,
                    () =>
                    {
                        // The gap also covers earlier steps Google missed: progress 7 with
                        // googleProgress 5 sends 2 and then records 7.
                        int incrementVal = _achievementInfo.progress - _achievementInfo.googleProgress;

                        int percentProgress = _achievementInfo.progress * 100 / _achievementInfo.maxProgress;

                        PlayGamesPlatform.Instance.IncrementAchievement(_achievementInfo.googleId, incrementVal, (success =>
                        {
                        }));

                        _achievementInfo.googleProgress += incrementVal;
                    });
            }
        }
    }
}
