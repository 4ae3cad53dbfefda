/*
 * Adds half of each processed single-player reward to its quest using integer division, so a
 * reward of 25 adds 12.
 */
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;

public class WinCoinsInTournament : QuestEvent
{
    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();

        UIRewardList.processEvent += OnProcessEvent;
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();

        UIRewardList.processEvent -= OnProcessEvent;;
    }

    private void OnProcessEvent(ServerEvent e)
    {
        if (e.type == ServerEventType.SinglePlayerReward)
        {
            SendIncrement(e.reward/2);
        }
    }
}
