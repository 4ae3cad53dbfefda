/*
 * For each won Score2 ride with a positive bet, adds the bet itself, so winning a bet of 50 adds
 * 50.
 */
using Vellatix.TrialXtreme;

public class WinRaceForCashEvent : RideQuestEvent
{
    protected override void ProcessRide(Ride ride, IContext context)
    {
        if (context is Score2)
        {
            Score2 score = context as Score2;

            if (score.bet > 0 && ride.state == Ride.State.Victory)
            {
                SendIncrement(score.bet);
            }   
        }
    }
}
