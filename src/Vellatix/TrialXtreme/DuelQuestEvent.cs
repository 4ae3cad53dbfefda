/*
 * Passes finished rides whose finish-time context is a Knockout to ProcessDuel, handing it the
 * start-time context cast to Knockout.
 */
namespace Vellatix.TrialXtreme
{
public class DuelQuestEvent : RideQuestEvent
    {
        protected override void ProcessRide(Ride ride, IContext context)
        {
            if (context is Knockout && lastContext != null)
            {
                var knockout = lastContext as Knockout;
                ProcessDuel(ride, knockout);
            }
        }

        protected virtual void ProcessDuel(Ride ride, Knockout knockOut)
        {
        }
    }
}
