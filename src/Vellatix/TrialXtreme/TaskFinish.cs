/*
 * Goal met as soon as the ride's state is anything other than Undefined. The check repeats on
 * every step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class TaskFinish : Task
    {
        public override IEnumerator<bool> GetChecker(Ride ride)
        {
            while (true)
            {
                yield return ride.state != Ride.State.Undefined;
            }
        }

        public override string GetDescription()
        {
            return LanguageUtils.Localize("Task_Finish_Ride");
        }
    }
}
