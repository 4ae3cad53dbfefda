/*
 * Goal met only while the ride's state is Victory. WonRace in LevelInfo reads this task's
 * completion.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class TaskFinishFirst : Task
    {
        public override IEnumerator<bool> GetChecker(Ride ride)
        {
            while (true)
            {
                yield return ride.state == Ride.State.Victory;
            }
        }

        public override string GetDescription()
        {
            return LanguageUtils.Localize("Task_Finish_First");
        }
    }
}
