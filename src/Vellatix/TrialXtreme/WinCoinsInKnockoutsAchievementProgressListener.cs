/*
 * Tracks coins won from knockout reward claims toward an achievement, persisting the total in
 * settings under a key prefixed with the achievement name. Each claim converts the total to a
 * whole percentage of the target and sends any rise to the game server. The server callback
 * forwards the part Google lacks.
 */
using Vellatix.TrialXtreme.Gui;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
namespace Vellatix.TrialXtreme
{
	public class WinCoinsInKnockoutsAchievementProgressListener : IAchievementProgressListener
    {
        private readonly AchievementInfo _achievementInfo;
        private readonly int _coinsToEarn;

        int cashEarnedInKnockouts
        {
            get { return Registry.settings.GetInt(_achievementInfo.name + "cashEarnedInKnockouts", 0); }
            set { Registry.settings.Set(_achievementInfo.name + "cashEarnedInKnockouts", value); }
        }

        public WinCoinsInKnockoutsAchievementProgressListener(AchievementInfo achievementInfo, int coinsToEarn)
        {
            _achievementInfo = achievementInfo;
            _coinsToEarn = coinsToEarn;

            // Raises stored coins when they lag the achievement's progress; progress 25 with a
            // target of 1000 stores 250. A zero target throws DivideByZeroException.
            int currentProgress = 100 * cashEarnedInKnockouts / _coinsToEarn;

            if (currentProgress < _achievementInfo.progress)
            {
                cashEarnedInKnockouts = Mathf.FloorToInt(_achievementInfo.progress * 0.01f * _coinsToEarn);
            }

            UIRewardList.claimPrize += OnClaimPrize;
        }

        void OnClaimPrize(ServerEvent serverEvent)
        {
            if (serverEvent.type != ServerEventType.KnockoutReward)
            {
                return;
            }

            cashEarnedInKnockouts += serverEvent.reward;

            // Percent truncates, so 999 of 1000 coins gives 99 and no increment is sent until
            // 1000.
            int currentProgress = 100 * cashEarnedInKnockouts / _coinsToEarn;
            int incrementVal = (int)(currentProgress - _achievementInfo.progress);

            if (incrementVal > 0)
            {
                GameServer.IncrementAchievementProgress(_achievementInfo, incrementVal,
                () =>
                {
                    // The Google gap is measured after the server callback, so earlier unsent
                    // steps are included.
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
