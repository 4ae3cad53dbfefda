/*
 * Counts contest prizes won at or above a place threshold toward an achievement. The constructor
 * subscribes to prize claims. Each qualifying single-player reward increments progress on the game
 * server, whose callback then forwards the change to Google Play Games.
 */
using Vellatix.TrialXtreme.Gui;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace Vellatix.TrialXtreme
{
	public class RankInContestAchievementProgressListener : IAchievementProgressListener
    {
        private AchievementInfo _achievementInfo;
        private int _contestToRank;
        private int _placeToWin;

        public RankInContestAchievementProgressListener(AchievementInfo achievementInfo, int contestsToRank, int placeToWin)
        {
            _achievementInfo = achievementInfo;
            _contestToRank = contestsToRank;
            _placeToWin = placeToWin;
            UIRewardList.claimPrize += OnClaimPrize;
        }

        void OnClaimPrize(ServerEvent serverEvent)
        {
            if (serverEvent.type != ServerEventType.SinglePlayerReward)
            {
                return;
            }

            // Lower positions are better, so with _placeToWin 3 the positions 1, 2 and 3 count and
            // 4 does not.
            if (serverEvent.position <= _placeToWin)
            {
                GameServer.IncrementAchievementProgress(_achievementInfo, 1,
                    () =>
                    {
                        // Sends only the progress Google has not yet seen, the gap between local
                        // and Google progress, and records it right away so a later call does not
                        // resend it. For example, progress 5 with googleProgress 3 sends 2.
                        int incrementVal = _achievementInfo.progress - _achievementInfo.googleProgress;
                        int percentProgress = _achievementInfo.progress * 100 / _achievementInfo.maxProgress;

                        if (_achievementInfo.isIncremental)
                        {
                            PlayGamesPlatform.Instance.IncrementAchievement(
                                _achievementInfo.googleId, incrementVal,
                                (success =>
                            {
                            }));

                            _achievementInfo.googleProgress += incrementVal;
                        }
                        else
                        {
                            // Non-incremental achievements are unlocked outright on any qualifying
                            // claim.
                            PlayGamesPlatform.Instance.UnlockAchievement(
                                _achievementInfo.googleId,
                                (qwe =>
                                {
                                }));
                        }
                    });
            }
        }
    }
}
