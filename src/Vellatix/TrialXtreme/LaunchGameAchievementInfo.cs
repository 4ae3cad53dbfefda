/*
 * Achievement earned once the analytics session count reaches a configured number of launches. On
 * every login, the listener requests the count asynchronously. When the count is at least
 * launchesNeeded, it adds 1 to server progress and then unlocks the Google Play achievement, and
 * each later qualifying login adds 1 again.
 */
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
  public class LaunchGameAchievementInfo : AchievementInfo
  {
    [SerializeField]
    private int _launchesNeeded;

    public int launchesNeeded
    {
      get { return _launchesNeeded; }
    }

    public override IAchievementProgressListener InitListener()
    {
      return new LaunchGameAchievementProgressListener(this);
    }
  }

  public class LaunchGameAchievementProgressListener : IAchievementProgressListener
  {
    private LaunchGameAchievementInfo _achievementInfo;

    public LaunchGameAchievementProgressListener(LaunchGameAchievementInfo achievementInfo)
    {
      _achievementInfo = achievementInfo;

      GameServer.userLogged += OnLoggedIn;
    }

    private void OnLoggedIn()
    {
      AnalyticsHelper.GetSessionCount(sessionsCount =>
        {
          if (sessionsCount >= _achievementInfo.launchesNeeded)
          {
            GameServer.IncrementAchievementProgress(_achievementInfo, 1, () =>
              {
                GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement(_achievementInfo.googleId, success => {});
              });
          }
        });
    }
  }
}
