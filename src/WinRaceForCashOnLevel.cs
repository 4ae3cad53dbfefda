/*
 * Counts one for each won betting Score2 ride whose level's package matches the serialized
 * package.
 */
using Vellatix.TrialXtreme;
using UnityEngine;

public class WinRaceForCashOnLevel : RideQuestEvent
{
    [SerializeField]
    private Package _package;

    protected override void ProcessRide(Ride ride, IContext context)
    {
        if (context is Score2)
        {
            Score2 score = context as Score2;

            if (score.bet > 0 &&
                ride.level.package == _package &&
                ride.state == Ride.State.Victory)
            {
                SendIncrement(1);
            }   
        }
    }
}
