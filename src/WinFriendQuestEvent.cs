/*
 * Counts one for each won Score2 ride with no bet, the counterpart of the betting quests.
 */
using Vellatix.TrialXtreme;

public class WinFriendQuestEvent : RideQuestEvent
{
    protected override void ProcessRide(Ride ride, IContext context)
    {
        if (context is Score2)
        {
            Score2 score = context as Score2;

            if (score.bet == 0 && ride.state == Ride.State.Victory)
            {
                SendIncrement(1);
            }   
        }
    }
}
