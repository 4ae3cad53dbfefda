/*
 * Adds one to the quest for each finished ride whose concrete ride is a tournament ride.
 */
using Vellatix.TrialXtreme;

public class RaceInTournamentQuestEvent : RideQuestEvent
{
    protected override void ProcessRide(Ride ride, IContext context)
    {
        if (Ride.concreteRide is TournamentRide)
        {
            Contest contest = (Ride.concreteRide as TournamentRide).contest;
            SendIncrement(1);
        }
    }
}
