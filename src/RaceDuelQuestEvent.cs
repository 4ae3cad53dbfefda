/*
 * Counts a duel toward the quest when the knockout's race result list holds four or five entries.
 */
using Vellatix.TrialXtreme;

public class RaceDuelQuestEvent : DuelQuestEvent
{
    protected override void ProcessDuel(Ride ride, Knockout knockOut)
    {
        var raceResult = knockOut.raceResults.Count;
        if (raceResult == 4 || raceResult == 5)
        {
            SendIncrement(1);
        }
    }
}
