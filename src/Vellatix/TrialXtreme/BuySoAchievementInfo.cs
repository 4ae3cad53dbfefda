/*
 * Achievement advanced by a successful in-app purchase made while a special offer for that item is
 * active.
 */
namespace Vellatix.TrialXtreme
{
  public class BuySoAchievementInfo : AchievementInfo
  {
    public override IAchievementProgressListener InitListener()
    {
      return new BuySoAchievementProgressListener(this);
    }
  }

  public class BuySoAchievementProgressListener : IAchievementProgressListener
  {
    private BuySoAchievementInfo _achievementInfo;

    public BuySoAchievementProgressListener(BuySoAchievementInfo achievementInfo)
    {
      _achievementInfo = achievementInfo;

      Messenger.AddListener<InappItem>(Billing.EventType.Success, OnIAPSuccess);
    }

    private void OnIAPSuccess(InappItem inapp)
    {
      SpecialOffer offer = Shop.GetSpecialOffer(inapp);
      // A purchase with no matching offer, or with no time left on the offer, is ignored. Each
      // qualifying purchase adds 1 and then triggers the Google Play unlock.
      if (offer != null && offer.secondsRemain > 0f)
      {
        GameServer.IncrementAchievementProgress(_achievementInfo, 1, () =>
          {
            GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement(_achievementInfo.googleId, success => {});
          });
      }
    }
  }
}
