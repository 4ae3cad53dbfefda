/*
 * Achievement unlocked once every listed item has been bought. The listener watches Profile key
 * changes and reacts only to the "bought" keys of the listed items while logged in. When all items
 * are bought, it adds 1 to server progress and then unlocks the Google Play achievement.
 */
using System.Linq;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
  public class BuyItemsAchievementInfo : AchievementInfo
  {
    [SerializeField]
    private Asset[] _itemsToBuy;

    public Asset[] itemsToBuy
    {
      get { return _itemsToBuy; }
    }

    public override IAchievementProgressListener InitListener()
    {
      return new BuyItemsAchievementProgressListener(this);
    }
  }

  public class BuyItemsAchievementProgressListener : IAchievementProgressListener
  {
    private BuyItemsAchievementInfo _achievementInfo;

    public BuyItemsAchievementProgressListener(BuyItemsAchievementInfo achievementInfo)
    {
      _achievementInfo = achievementInfo;

      Profile.keyChanged += ProfileKeyChanged;
    }

    private void ProfileKeyChanged(string key, object value)
    {
      if (!GameServer.loggedIn || !_achievementInfo.itemsToBuy.Select(item => item.ComposedKey("bought")).Contains(key))
      {
        return;
      }

      if (_achievementInfo.itemsToBuy.Count() > 0)
      {
        // Only CharacterPartInfo items can count as bought; any other Asset type in the list keeps
        // this false. Each later change to a listed key while all items are bought adds 1 again.
        var isAllItemsBought = !_achievementInfo.itemsToBuy.Any(item =>
          {
            var characterPart = item as CharacterPartInfo;
            return characterPart == null || !characterPart.isBought;
          });
        if (isAllItemsBought)
        {
          GameServer.IncrementAchievementProgress(_achievementInfo, 1, () =>
            {
              GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement(_achievementInfo.googleId, success => {});
            });
        }
      }
    }
  }
}
