/*
 * Feeds its quest from two independent paths. It adds one per won Score2 ride with a bet above
 * zero. It also adds one per processed single-player or duel reward event.
 */
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;

public class WinCoinsQuestEvent : RideQuestEvent
{
    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();

        UIRewardList.processEvent += OnProcessEvent;
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();

        UIRewardList.processEvent -= OnProcessEvent;
    }

    protected override void ProcessRide(Ride ride, IContext context)
    {
        if (context is Score2)
        {
            Score2 score = context as Score2;

            if (score.bet > 0 && ride.state == Ride.State.Victory)
            {
                SendIncrement(1);
            }   
        }
    }

    private void OnProcessEvent(ServerEvent e)
    {
        if (e.type == ServerEventType.SinglePlayerReward || e.type == ServerEventType.DuelReward)
        {
            SendIncrement(1);
        }
    }
}
