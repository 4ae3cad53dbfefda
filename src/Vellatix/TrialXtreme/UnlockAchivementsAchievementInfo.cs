/*
 * Achievement earned once all other achievements are unlocked. Its listener recounts unlocked
 * achievements whenever the server reports a progress update.
 */
using System.Linq;

namespace Vellatix.TrialXtreme
{
  public class UnlockAchivementsAchievementInfo : AchievementInfo
  {
    public override IAchievementProgressListener InitListener()
    {
      return new UnlockAchivementsAchievementProgressListener(this);
    }
  }

  public class UnlockAchivementsAchievementProgressListener : IAchievementProgressListener
  {
    private UnlockAchivementsAchievementInfo _achievementInfo;

    public UnlockAchivementsAchievementProgressListener(UnlockAchivementsAchievementInfo achievementInfo)
    {
      _achievementInfo = achievementInfo;

      GameServer.achievementProgressUpdated += OnAchievementProgressUpdated;
    }

    private void OnAchievementProgressUpdated()
    {
      var achievements = Assets.GetItems<AchievementInfo>();

      int unlockedCount = achievements.Where(achievement => achievement.state == AchievementInfo.AchievementState.Unlocked).Count();
      // The total includes this achievement itself, so count minus one means all the others: with
      // 10 achievements, 9 unlocked is enough. Once the threshold is met, every later update adds
      // 1 again.
      if (unlockedCount >= achievements.Count() - 1)
      {
        GameServer.IncrementAchievementProgress(_achievementInfo, 1, () =>
          {
            GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement(_achievementInfo.googleId, success => {});
          });
      }
    }
  }
}
