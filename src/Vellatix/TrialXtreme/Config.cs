/*
 * Static access point for player state and settings. Character, moto, currencies, league and
 * tutorial data are read through Profile. Device-local options and counters live in
 * Registry.settings, and only some setters call Registry.Save. Remote A/B switches come from
 * globalSettings and globalStrings, each with a fallback when the key is absent. The device id is
 * resolved from the platform wrapper, the Android id, a stored id list or a new GUID, and then
 * cached. The OfflineMode region builds a JSON snapshot of purchases, customization and level
 * progress under "offlineProfile" and merges it into Profile.
 */
using System.Collections.Generic;
using System;
using Vellatix.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Vellatix.TrialXtreme
{
  public static class Config
  {
    /// <summary>
    /// Raised only by the enableShadows setter, after the new value has been saved.
    /// </summary>
    public static event Action shadowsEnabledChanged;

    public static CharacterInfo character
    {
      get
      {
        return Profile.GetAsset<CharacterInfo>("character", CharacterInfo.GetDefault());
      }
    }

    public static CharacterInfo.Descriptor currentCharacterDescriptor
    {
      get { return GetCharacterDescriptor(character); }
    }

    /// <summary>
    /// The fallback depends on mode. When logged in, or after SaveDataForOffline, it is a
    /// descriptor built from the character; otherwise it is the default offline descriptor.
    /// Profile.GetCoding reads the key composed from the character and "descriptor", using this
    /// fallback.
    /// </summary>
    public static CharacterInfo.Descriptor GetCharacterDescriptor(CharacterInfo characterInfo)
    {
      var descriptor = GameServer.loggedIn || offlineConfigSaved ? new CharacterInfo.Descriptor(characterInfo) : CharacterInfo.Descriptor.GetDefaultOfflineDescriptor(characterInfo);
      var result = Profile.GetCoding(characterInfo.ComposedKey("descriptor"), descriptor);
      return result;
    }

    /// <summary>
    /// Kept only in memory; unlike moto, it is never read from or written to Profile.
    /// </summary>
    public static MotoInfo testDriveMoto { get; set; }
    
    public static MotoInfo moto
    {
      get { return Profile.GetAsset<MotoInfo>("moto", MotoInfo.GetDefault()); }
    }

    public static MotoInfo.Descriptor currentMotoDescriptor
    {
      get { return GetMotoDescriptor(moto); }
    }

    /// <summary>
    /// Unlike characters, the fallback is always a full descriptor, with no offline variant.
    /// </summary>
    public static MotoInfo.Descriptor GetMotoDescriptor(MotoInfo moto)
    {
      return Profile.GetCoding(moto.ComposedKey("descriptor"), new MotoInfo.Descriptor(moto));
    }

    public static int coins
    {
      get { return Profile.GetInt("coins"); }
    }

    public static int elo
    {
      get { return Profile.GetInt("elo"); }
    }

    public static int levelCups
    {
      get { return Profile.GetInt("levelCups"); }
    }

    public static int fame
    {
      get { return Profile.GetInt("fame"); }
    }

    public static int teamPoints
    {
      get { return Profile.GetInt("teamPoints"); }
    }

    public static float rating
    {
      get { return Profile.GetSingle("rating"); }
    }

    public static int leagueIndex
    {
      get { return Profile.GetInt("league"); }
    }

    public static LeagueInfo league
    {
      get { return Assets.GetSingleton<Leagues>().GetLeague(Profile.GetInt("league")); }
    }

    /// <summary>
    /// Returns the larger of Profile's levelsReported (also used by racesCount) and the local
    /// counter, so 12 and 5 give 12. The setter does not call Registry.Save.
    /// </summary>
    public static int launchCount
    {
      get
      {
        return Mathf.Max(Profile.GetInt("levelsReported"), Registry.settings.GetInt("launchCount", 0));
      }
      set { Registry.settings.Set("launchCount", value); }
    }

    public static int racesCount
    {
      get { return Profile.GetInt("levelsReported"); }
    }

    /// <summary>
    /// The setter saves immediately, as do enableShadows, useBigButtons and totalRevenue.
    /// </summary>
    public static bool useAccelerometer
    {
      get { return Registry.settings.GetBool("UseAccelerometer"); }
      set
      {
        Registry.settings.Set("UseAccelerometer", value);
        Registry.Save();
      }
    }

    /// <summary>
    /// Defaults to true when never set. The save comes before the event, so handlers see the
    /// persisted value.
    /// </summary>
    public static bool enableShadows
    {
      get { return Registry.settings.GetBool("enableShadows", true); }
      set
      {
        Registry.settings.Set("enableShadows", value);
        Registry.Save();

        if (shadowsEnabledChanged != null)
        {
          shadowsEnabledChanged();
        }
      }
    }

    public static bool useBigButtons
    {
      get { return Registry.settings.GetBool("UseBigButtons"); }
      set
      {
        Registry.settings.Set("UseBigButtons", value);
        Registry.Save();
      }
    }

    /// <summary>
    /// True only while logged in and before the profile records tutorialComplete above 0.
    /// </summary>
    public static bool needShowTutorial
    {
      get { return GameServer.loggedIn && !gotTutorialMoney; }
    }

    public static float legalTermsShownVersion
    {
      get { return Registry.settings.GetSingle("legalTermsShown", 0f); }
      set { Registry.settings.Set("legalTermsShown", value); }
    }

    public static bool gotTutorialMoney
    {
      get { return Profile.GetInt("tutorialComplete") > 0; }
    }

    //This variable stores all iap revenue. Used for spend money achievement.
    public static float totalRevenue
    {
      get { return Registry.settings.GetSingle("totalRevenue", 0f); }
      set
      {
        Registry.settings.Set("totalRevenue", value);
        Registry.Save();
      }
    }



    /// <summary>
    /// Acts only when the wrapper has no user id. The id is chosen in this order: the Android id
    /// after EscapeFifteenZeros, the first stored deviceUids entry, or a new GUID. The last two are
    /// written to both AndroidId and the wrapper; the first is written only to the wrapper.
    /// </summary>
    public static void FixLegacyUDID()
    {
      if (string.IsNullOrEmpty(VellatixCommonWrapper.GetUserUDID()))
      {
        var androidId = AndroidId.Get();
        androidId = EscapeFifteenZeros(androidId);
        if (!string.IsNullOrEmpty(androidId))
        {
          VellatixCommonWrapper.SetUserUDID(androidId);
        }
        else if (Registry.settings.ContainsKey("deviceUids") && Registry.settings.GetList("deviceUids").Count > 0)
        {
          // The stored list has at least one entry here.
          List<string> ids = new List<string>(Registry.settings.GetList("deviceUids").Cast<string>());
          AndroidId.Set(ids[0]);
          VellatixCommonWrapper.SetUserUDID(ids[0]);
        }
        else
        {
          var id = System.Guid.NewGuid().ToString();
          AndroidId.Set(id);
          VellatixCommonWrapper.SetUserUDID(id);
        }
      }
    }

     /// <summary>
     /// Per-process cache filled by DeviceUid; an empty value triggers another lookup.
     /// </summary>
     private static string _deviceUid;
    private const string KEYCHAIN_UDID_KEY = "TX4_deviceUid";
    public static string DeviceUid
    {
      get
      {
        if (string.IsNullOrEmpty(_deviceUid))
        {
          _deviceUid = DeviceUidInternal;
        }
        return _deviceUid;
      }
    }

    /// <summary>
    /// FixLegacyUDID normally leaves an id in the wrapper, so the first return is the usual path.
    /// The later branches repeat its choices only if the wrapper still returns nothing. The final
    /// GUID is kept only in the _deviceUid cache.
    /// </summary>
    private static string DeviceUidInternal
    {
      get
      {
        FixLegacyUDID();
        var  key = VellatixCommonWrapper.GetUserUDID();
        if (!string.IsNullOrEmpty(key))
        {
          return key;
        }
        var androidId = AndroidId.Get();
        androidId = EscapeFifteenZeros(androidId);
        if (!string.IsNullOrEmpty(androidId))
        {
          VellatixCommonWrapper.SetUserUDID(androidId);
          return androidId;
        }
        if (Registry.settings.ContainsKey("deviceUids"))
        {
          List<string> ids = new List<string>(Registry.settings.GetList("deviceUids").Cast<string>());
          Debug.Log("IDSLISTCOUNT::" + ids.Count);
          if (ids.Count > 0)
          {
            AndroidId.Set(ids[0]);
            return ids[0];
          }

        }

        return System.Guid.NewGuid().ToString();
      }
    }

    /// <summary>
    /// Replaces one fixed id with a new random GUID, a different one on each call. Any other input,
    /// null included, is returned unchanged.
    /// </summary>
    private static string EscapeFifteenZeros(string id)
    {
      var idToReturn = id;
      if (id == "5284047f4ffb4e04824a2fd1d1f0cd62")
      {
        idToReturn = System.Guid.NewGuid().ToString();
      }
      return idToReturn;
    }

    /// <summary>
    /// These must be assigned before any ab property or enableUnlockLevelForAds is read, because
    /// those call ContainsKey on them directly.
    /// </summary>
    public static Dictionary<string, float> globalSettings { get; set; }
    public static Dictionary<string, string> globalStrings { get; set; }
    public static List<RewardDay> rewardDays { get; set; }
    public static Dictionary<string, IEnumerable<string>> iapVisibility { get; set; }

    /// <summary>
    /// Counts the children of the profile's googleQuests node, or 0 when the node is absent. The
    /// incomplete count below leaves out entries whose value is 3.
    /// </summary>
    public static int googleQuestsTotalCount
    {
      get
      {
        var quests = Profile.Get().GetChild("googleQuests");
        return quests == null ? 0 : quests.Count();
      }
    }

    public static int googleQuestsIncompleteCount
    {
      get
      {
        var quests = Profile.Get().GetChild("googleQuests");
        return quests == null ? 0 : quests.Where(quest => (long)quest.Value != 3).Count();
      }
    }

    /// <summary>
    /// With no stored value, the bet follows the current moto's name: "01" gives 2500, "02" 5000,
    /// "03" 10000 and "04" 25000. A name matching none of these falls through to reading the absent
    /// key. The setter only ever raises the stored value: with 5000 current, assigning a 2500 bet
    /// is ignored.
    /// </summary>
    public static BetInfo lastWonBet
    {
      get
      {
        if (!Registry.settings.ContainsKey("lastWonBet"))
        {
          if (moto.name.Contains("01")) return BetInfo.GetByAmmount(2500);
          if (moto.name.Contains("02")) return BetInfo.GetByAmmount(5000);
          if (moto.name.Contains("03")) return BetInfo.GetByAmmount(10000);
          if (moto.name.Contains("04")) return BetInfo.GetByAmmount(25000);
        }
        return BetInfo.GetByAmmount(Registry.settings.GetInt("lastWonBet"));
      }
      set
      {
        if (value.value > lastWonBet.value)
          Registry.settings.Set("lastWonBet", value.value);
      }
    }

    /// <summary>
    /// -1 means no position has ever been stored.
    /// </summary>
    public static int lastLocalPosition
    {
      get
      {
        if (!Registry.settings.ContainsKey("lastLocalPosition"))
          return -1;
        return Registry.settings.GetInt("lastLocalPosition", 0);
      }
      set
      {
        Registry.settings.Set("lastLocalPosition", value);
      }
    }

    /// <summary>
    /// Defaults to 1 when never set.
    /// </summary>
    public static int leaderboardToShow
    {
      get
      {
        return Registry.settings.GetInt("leaderboardToShow", 1);
      }
      set
      {
        Registry.settings.Set("leaderboardToShow", value);
      }
    }

    /// <summary>
    /// Stored with DateTime.ToBinary. With no stored value, FromBinary(0) yields DateTime.MinValue,
    /// which is earlier than any real time.
    /// </summary>
    public static DateTime lastTimeAdsWatched
    {
      get
      {
        return DateTime.FromBinary(Registry.settings.GetLong("lastTimeAdsWatched", 0));
      }
      set
      {
        Registry.settings.Set("lastTimeAdsWatched", value.ToBinary());
      }
    }

    public static DateTime lastCompetitiveStorylinePlayed
    {
      get
      {
        return DateTime.FromBinary(Registry.settings.GetLong("lastCompetitiveStorylinePlayed", 0));
      }
      set
      {
        Registry.settings.Set("lastCompetitiveStorylinePlayed", value.ToBinary());
      }
    }



    /// <summary>
    /// Together with failsCount, this tracks consecutive failures on a single level.
    /// </summary>
    private static string lastPlayedLevel
    {
      get { return Registry.settings.GetString("lastPlayedLevel"); }
      set { Registry.settings.Set("lastPlayedLevel", value); }
    }

    private static int failsCount
    {
      get { return Registry.settings.GetInt("failsCount"); }
      set { Registry.settings.Set("failsCount", value); }
    }

    /// <summary>
    /// Example: failing A three times in a row gives a count of 3; failing B next resets the count
    /// to 1 for B.
    /// </summary>
    public static void UpdateLevelFails(string levelName)
    {
      if (levelName == lastPlayedLevel)
      {
        failsCount++;
      }
      else
      {
        lastPlayedLevel = levelName;
        failsCount = 1;
      }
    }

    /// <summary>
    /// After three straight fails on A, this is true for A and false for any other name.
    /// </summary>
    public static bool GetLevelFailsStreak(string levelName)
    {
      if (levelName == lastPlayedLevel)
      {
        return failsCount >= 3;
      }
      else return false;
    }

    /// <summary>
    /// Falls back to a built-in product id when the remote strings lack the key.
    /// </summary>
    public static string abTutorialIap
    {
      get
      {
        if (globalStrings.ContainsKey("abTutorialIap"))
          return globalStrings["abTutorialIap"];
        return "tx4_20k_coins_tutorial_1";
      }
    }

    /// <summary>
    /// Each A/B flag treats any remote value above 0 as on. Defaults differ when the key is absent:
    /// train, competitive race and both banners are off, while revenge duels and the ad after the
    /// first tutorial are on.
    /// </summary>
    public static bool abTutorialTrain
    {
      get
      {
        if (globalSettings.ContainsKey("abTutorialTrain"))
          return globalSettings["abTutorialTrain"] > 0;
        return false;
      }
    }

    public static bool abRevengeAvailable
    {
      get
      {
        if (globalSettings.ContainsKey("abRevengeDuels"))
          return globalSettings["abRevengeDuels"] > 0;
        return true;
      }
    }

    public static bool abCompetitiveRace
    {
      get
      {
        if (globalSettings.ContainsKey("abCompetitiveRace"))
          return globalSettings["abCompetitiveRace"] > 0;
        return false;
      }
    }

    public static bool abAdAfterFirstTutorial
    {
      get
      {
        if (globalSettings.ContainsKey("abAdAfterFirstTutorial"))
          return globalSettings["abAdAfterFirstTutorial"] > 0;
        return true;
      }
    }

    public static bool abSmartBannerAvailable
    {
      get 
      {
        if (globalSettings.ContainsKey("abSmartBannerAvailable"))
          return globalSettings["abSmartBannerAvailable"] > 0;
        return false;
      }
    }

    public static bool abCenterBannerAvailable
    {
      get 
      {
        if (globalSettings.ContainsKey("abCenterBannerAvailable"))
          return globalSettings["abCenterBannerAvailable"] > 0;
        return false;
      }
    }

    /// <summary>
    /// Off unless the remote value exists and is above 0.
    /// </summary>
    public static bool enableUnlockLevelForAds
    {
      get
      {
        return globalSettings.ContainsKey("enableUnlockLevelForAds") && globalSettings["enableUnlockLevelForAds"] > 0;
      }
    }

    #region OfflineMode
    /// <summary>
    /// Set only by SaveDataForOffline and never cleared in this class. It makes
    /// GetCharacterDescriptor fall back to the full descriptor even when not logged in.
    /// </summary>
    public static bool offlineConfigSaved { get; private set; }

    /// <summary>
    /// Each access goes back to Registry.settings under "offlineProfile"; the setter replaces that
    /// node.
    /// </summary>
    private static JsonHash offlineProfile
    {
      get { return Registry.settings.GetChild("offlineProfile", true); }
      set { Registry.settings.Set("offlineProfile", value); }
    }

    /// <summary>
    /// Merges the stored snapshot into Profile; when there is no snapshot, only an error is logged.
    /// </summary>
    public static void ApplyOfflineProfile()
    {
      if (offlineProfile == null)
      {
        Debug.LogError("Offline profile is empty...");
        return;
      }
      Debug.LogError(offlineProfile);
      Profile.ApplyChanges(offlineProfile);
    }

    /// <summary>
    /// Empties the snapshot but leaves offlineConfigSaved set.
    /// </summary>
    public static void CleanupOfflineData()
    {
      offlineProfile.Clear();
    }

    /// <summary>
    /// The flag is set last, so it stays false if either save throws.
    /// </summary>
    public static void SaveDataForOffline()
    {
      if (offlineProfile == null)
      {
        offlineProfile = new JsonHash();
      }

      SaveCustomizationForOffline();
      SaveLevelsForOffline();

      offlineConfigSaved = true;
    }

    /// <summary>
    /// Writes each package's bought state and the progress of each of its levels into the snapshot.
    /// </summary>
    public static void SaveLevelsForOffline()
    {
      if (offlineProfile == null)
      {
        offlineProfile = new JsonHash();
      }

      foreach (var package in Package.all)
      {
        package.EncodeBought(offlineProfile);
        foreach (var level in package.levels)
        {
          level.EncodeProgress(offlineProfile);
        }
      }
    }

    /// <summary>
    /// Records the user name and only bought parts: those of the current moto and those belonging
    /// to the current character.
    /// </summary>
    public static void SaveCustomizationForOffline()
    {
      if (offlineProfile == null)
      {
        offlineProfile = new JsonHash();
      }
      offlineProfile.AddOrSet("userName", GameServer.userName);
      foreach (var part in moto.parts.Where(part => part.isBought))
      {
        part.EncodeBought(offlineProfile);
      }

      foreach (var part in Assets.GetItems<CharacterPartInfo>().Where(p => p.character == character && p.isBought))
      {
        part.EncodeBought(offlineProfile);
      }
    }

    /// <summary>
    /// Marks every TaskFinish task of the level as completed in the snapshot, then merges the whole
    /// snapshot into Profile. There is no null check here, so a snapshot must already exist.
    /// </summary>
    public static void LevelCompleteOffline(LevelInfo levelComplete)
    {
      foreach (var task in levelComplete.allTasks)
      {
        if (task is TaskFinish)
        {
          offlineProfile.AddOrSet(task.ComposedKey("completed"), true);
        }
      }

      Profile.ApplyChanges(offlineProfile);
    }

    #endregion
  }
}
