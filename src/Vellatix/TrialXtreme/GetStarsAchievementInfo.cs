/*
 * Achievement whose progress is the number of levels with every star task completed. After each
 * ride result, the listener recounts those levels, sends the difference to the server, and then
 * forwards the gap to Google Play as incremental steps.
 */
using System.Linq;

namespace Vellatix.TrialXtreme
{
  public class GetStarsAchievementInfo : AchievementInfo
  {
    public override IAchievementProgressListener InitListener()
    {
      return new GetStarsAchievementProgressListener(this);
    }
  }

  public class GetStarsAchievementProgressListener : IAchievementProgressListener
  {
    private readonly AchievementInfo _achievementInfo;
    private Ride.IRide _concreteRide;

    public GetStarsAchievementProgressListener(AchievementInfo achievementInfo)
    {
      _achievementInfo = achievementInfo;

      Ride.rideStarted += OnRideStarted;
    }

    private void OnRideStarted(Ride ride)
    {
      // Comparing with the stored ride prevents a second result subscription when rideStarted
      // repeats for the same concrete ride.
      if (Ride.concreteRide == _concreteRide)
        return;

      _concreteRide = Ride.concreteRide;

      var duelRide = Ride.concreteRide as DuelRide;
      var singleRide = Ride.concreteRide as SingleRide;

      if (duelRide != null)
      {
        duelRide.SubscribeResult(OnRideResultReceived);
      }
      else if (singleRide != null)
      {
        singleRide.SubscribeResult(rideResult => OnRideResultReceived(rideResult, false));
      }
    }

    private void OnRideResultReceived(RideResult rideResult, bool gotCup)
    {
      int gotStarsCount = (Assets.GetItems<LevelInfo>().Where(level => !level.stars.Any(task => !task.isCompleted))).Count();
      // Example: 14 fully starred levels and a progress of 11 give an increment of 3. A level with
      // no star tasks counts as fully starred.
      int increment = gotStarsCount - _achievementInfo.progress;
      if (increment > 0)
      {
        GameServer.IncrementAchievementProgress(_achievementInfo, increment, () =>
          {
            // progress is read again after the server increment, and googleProgress is raised by
            // the same amount, so the next result sends only the new gap.
            var googleIncrement = _achievementInfo.progress - _achievementInfo.googleProgress;
            var percents = _achievementInfo.progress * 100 / _achievementInfo.maxProgress;
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(_achievementInfo.googleId, googleIncrement, success => {});
            _achievementInfo.googleProgress += googleIncrement;
          });
      }
    }
  }
}
