/*
 * Achievement for winning duels, counted by a listener holding this info.
 */
namespace Vellatix.TrialXtreme {
public class WinRacesAchievementInfo : AchievementInfo
    {
        public override IAchievementProgressListener InitListener()
        {
            return new WinRacesAchievementProgressListener(this);
        }
    }
}
