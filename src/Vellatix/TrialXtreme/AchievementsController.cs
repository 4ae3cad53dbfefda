/*
 * Connects every achievement asset to its progress listener at startup and caches per-id step
 * counts from Google Play Games. The listeners subscribe to game events in their constructors, so
 * the returned objects are not stored here. After each user login the shared dictionary is rebuilt
 * from the platform, and AchievementInfo reads it through googleProgress and appleProgress.
 */
using System.Collections.Generic;
using System.Collections;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Vellatix.TrialXtreme
{
  public class AchievementsController : MonoBehaviour
  {
    void Start()
    {
      IEnumerable<AchievementInfo> achievements = Assets.GetItems<AchievementInfo>();
      foreach (var achievementInfo in achievements)
      {
        achievementInfo.InitListener();
      }

      GameServer.userLogged += UpdateAchievementsMetadata;
    }

    private static Dictionary<string, int> _achievementsProgress = new Dictionary<string, int>();
    public static Dictionary<string, int> achievementsProgress
    {
      get { return _achievementsProgress; }
    }

    private void UpdateAchievementsMetadata()
    {
      // A fresh dictionary is installed before loading. It stays empty when the player is not
      // authenticated and is filled only when the asynchronous LoadAchievements callback runs.
      _achievementsProgress = new Dictionary<string, int>();
      if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
      {
        GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements(achievements =>
          {
            foreach (var achievement in achievements)
            {
              if (achievement != null)
              {
                var googleAchievement = GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(achievement.id);
                if (googleAchievement != null)
                {
                  _achievementsProgress.Add(achievement.id, GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(achievement.id).CurrentSteps);
                }
              }
            }
          });
      }
    }
  }
}
