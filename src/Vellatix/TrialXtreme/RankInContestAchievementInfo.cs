/*
 * Achievement configured with a contest count and a finishing place, which InitListener passes to
 * its listener's constructor.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
  public class RankInContestAchievementInfo : AchievementInfo
  {
    [SerializeField]
    private int _contestsToRank;

    [SerializeField]
    private int _placeToWin;

    public override IAchievementProgressListener InitListener()
    {
      return new RankInContestAchievementProgressListener(this, _contestsToRank, _placeToWin);
    }
  }
}
