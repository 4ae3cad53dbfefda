/*
 * Adds half of each processed duel reward to its quest with integer division, so a reward of 7
 * adds 3 and a reward of 1 adds 0.
 */
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;

public class WinDuelsQuestEvent : QuestEvent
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

    private void OnProcessEvent(ServerEvent e)
    {
        if (e.type == ServerEventType.DuelReward)
        {
            SendIncrement(e.reward/2);
        }

    }
}
