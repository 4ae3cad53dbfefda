/*
 * Tracks coins won from single-player reward claims toward an achievement, keeping the running
 * total in settings under a key prefixed with the achievement name. Each claim turns the total
 * into a whole percentage of the coin target and pushes any rise to the game server. It then
 * forwards the unsent part to Google Play Games.
 */
using Vellatix.TrialXtreme.Gui;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Vellatix.TrialXtreme
{
	public class WinCoinsInContestsAchievementProgressListener : IAchievementProgressListener
    {
        private readonly AchievementInfo _achievementInfo;
        private readonly int _coinsToEarn;

        int cashEarnedInContests
        {
            get { return Registry.settings.GetInt(_achievementInfo.name + "cashEarnedInContests", 0); }
            set { Registry.settings.Set(_achievementInfo.name + "cashEarnedInContests", value); }
        }

        public WinCoinsInContestsAchievementProgressListener(AchievementInfo achievementInfo, int coinsToEarn)
        {
            _achievementInfo = achievementInfo;
            _coinsToEarn = coinsToEarn;

            // If the stored coins imply less than the achievement's progress, the total is raised
            // to match; progress 40 with a target of 500 sets 200 coins. A zero target throws
            // DivideByZeroException here.
            int currentProgress = 100 * cashEarnedInContests / _coinsToEarn;

            if (currentProgress < _achievementInfo.progress)
            {
                cashEarnedInContests = Mathf.FloorToInt(_achievementInfo.progress * 0.01f * _coinsToEarn);
            }

            UIRewardList.claimPrize += OnClaimPrize;
        }

        void OnClaimPrize(ServerEvent serverEvent)
        {
            if (serverEvent.type != ServerEventType.SinglePlayerReward)
            {
                return;
            }

            cashEarnedInContests += serverEvent.reward;

            // Integer percent with truncation: 1230 of 5000 coins gives 24.
            int currentProgress = 100 * cashEarnedInContests / _coinsToEarn;
            int incrementVal = (int) (currentProgress - _achievementInfo.progress);

            if (incrementVal > 0)
            {
                GameServer.IncrementAchievementProgress(_achievementInfo, incrementVal,
                () =>
                {
                    // Reuses incrementVal for the gap between local and Google progress, so Google
                    // receives only what it has not yet counted.
                    incrementVal = _achievementInfo.progress - _achievementInfo.googleProgress;

                    int percentProgress = _achievementInfo.progress;

                    PlayGamesPlatform.Instance.IncrementAchievement(_achievementInfo.googleId, incrementVal, (success =>
                        {
                        }));

                    _achievementInfo.googleProgress += incrementVal;
                });
            }
        }
    }
}
