/*
 * Achievement earned once the recorded purchase revenue reaches a configured amount.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
  public class SpendMoneyAchievementInfo : AchievementInfo
  {
    [SerializeField]
    private int _moneyToSpend;

    public int moneyToSpend {
      get { return _moneyToSpend; }
    }
        
    public override IAchievementProgressListener InitListener()
    {
      return new SpendMoneyAchievementProgressListener(this);
    }
  }

  public class SpendMoneyAchievementProgressListener : IAchievementProgressListener
  {
    private SpendMoneyAchievementInfo _achievementInfo;

    public SpendMoneyAchievementProgressListener(SpendMoneyAchievementInfo achievementInfo)
    {
      _achievementInfo = achievementInfo;

      Messenger.AddListener<InappItem>(Billing.EventType.Success, OnIAPSuccess);
    }

    private void OnIAPSuccess(InappItem inapp)
    {
      // Checked after every successful purchase against the locally stored Config.totalRevenue.
      // Each purchase made after the threshold is reached adds 1 to server progress again before
      // the Google Play unlock.
      if (Config.totalRevenue >= _achievementInfo.moneyToSpend)
      {
        GameServer.IncrementAchievementProgress(_achievementInfo, 1, () =>
          {
            GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement(_achievementInfo.googleId, success => {});
          });
      }
    }
  }
}
