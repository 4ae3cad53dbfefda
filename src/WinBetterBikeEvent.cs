/*
 * Counts a Score2 victory against a ghost on a pricier bike. The number after the last underscore
 * in each bike name is taken as its cost.
 */
using Vellatix.TrialXtreme;
using UnityEngine;

public class WinBetterBikeEvent : RideQuestEvent
{
    protected override void ProcessRide(Ride ride, IContext context)
    {
        if (context is Score2 && ride.state == Ride.State.Victory)
        {
                Score2 score = context as Score2;

                var moto = Config.moto.name.Split('_');
                int playerBikeCost;
                // A suffix that is not a number parses as 0. Names ending _1200 and _1500 compare
                // 1200 against 1500.
                int.TryParse(moto[moto.Length - 1], out playerBikeCost);
                
                moto = Ride.concreteRide.ghost.moto.info.name.Split('_');
                int ghostBikeCost;
                int.TryParse(moto[moto.Length - 1], out ghostBikeCost);

                if (playerBikeCost < ghostBikeCost)
                {
                    SendIncrement(1);
                }
        }
    }
}
