/*
 * Goal met when the ride's state has left Undefined and no fails were counted, so a single fail
 * keeps it false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class TaskFinishClear : Task
    {
        [SerializeField]
        bool _isCritical;

        public override IEnumerator<bool> GetChecker(Ride ride)
        {
            while (true)
            {
                yield return ride.state != Ride.State.Undefined && ride.failsCount == 0;
            }
        }

        public override string GetDescription()
        {
            return LanguageUtils.Localize("Task_No_Fail");
        }
    }
}
