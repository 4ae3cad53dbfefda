/*
 * Base data for one achievement: serialized store ids, texts and limits, plus read-only views of
 * its progress. Local progress is the Profile entry composed from this asset and "progress".
 * Platform progress is read and written through the static dictionary that AchievementsController
 * keeps per store id. Each subclass supplies InitListener, which builds the object that watches
 * game events.
 */
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
  public abstract class AchievementInfo : Asset, IMetaCoding
  {
    public enum AchievementState
    {
      Revealed,
      Hidden,
      Unlocked,
    }

    [SerializeField]
    private string _googleId;

    [SerializeField]
    private string _appleId;

    [SerializeField]
    private string _name;

    [SerializeField]
    private string _description;

    [SerializeField]
    private string _listOrder;

    [SerializeField]
    private bool _incremental;

    [SerializeField]
    private int _incrementalMax;

    [SerializeField]
    private AchievementState _initialState;

    [SerializeField]
    private int _coinsReward;

    public abstract IAchievementProgressListener InitListener();

    /// <summary>
    /// Hidden is never returned; only progress against the target decides. With _incremental and a
    /// max of 10, progress 7 gives Revealed and 10 gives Unlocked; otherwise progress of 1 or more
    /// unlocks.
    /// </summary>
    public AchievementState state
    {
      get
      {
        if(_incremental)
          return progress >= _incrementalMax ? AchievementState.Unlocked : AchievementState.Revealed;
        return progress >= 1 ? AchievementState.Unlocked : AchievementState.Revealed;
      }
    }

    public int progress
    {
      get
      {
        return Profile.ProfileGetInt(this, "progress");
      }
    }

    /// <summary>
    /// Returns 0 for an id that has not been loaded. The dictionary is replaced on each login, so a
    /// value set here lasts only until the next reload.
    /// </summary>
    public int googleProgress
    {
      get
      {
        return AchievementsController.achievementsProgress.ContainsKey(_googleId) ? AchievementsController.achievementsProgress[_googleId] : 0;
      }

      set
      {
        AchievementsController.achievementsProgress[_googleId] = value;
      }
    }

    public int appleProgress
    {
      get
      {
        return AchievementsController.achievementsProgress.ContainsKey(_appleId) ? AchievementsController.achievementsProgress[_appleId] : 0;
      }

      set
      {
        AchievementsController.achievementsProgress[_appleId] = value;
      }
    }

    public string title
    {
      get { return _name; }
    }

    public string description
    {
      get { return _description; }
    }

    public bool isIncremental
    {
      get { return _incremental; }
    }

    public string googleId
    {
      get { return _googleId; }
    }

    public string appleId
    {
      get { return _appleId; }
    }

    public int maxProgress
    {
      get { return _incrementalMax; }
    }

    /// <summary>
    /// The exported target is 1 for non-incremental achievements, which matches the threshold that
    /// state uses.
    /// </summary>
    public void Encode(JsonHash jsonHash)
    {
      jsonHash.Set("coinsReward", _coinsReward);
      jsonHash.Set("maxProgress", _incremental ? _incrementalMax : 1);
    }
  }
}
