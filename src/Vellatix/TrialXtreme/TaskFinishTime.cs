/*
 * Goal met when the ride's state has left Undefined and its distance time is within the limit.
 * Encode adds the limit after the base prize field.
 */
using System.Collections.Generic;
using Vellatix.Json;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class TaskFinishTime : NonCriticalTask
    {
        public float time = 90;

        public override IEnumerator<bool> GetChecker(Ride ride)
        {
            while (true)
            {
                // With the default 90, a distance time of 85 passes and 95 fails. Equality also
                // passes.
                yield return ride.state != Ride.State.Undefined && ride.distanceTime <= time;
            }
        }

        public override string GetDescription()
        {
            return LanguageUtils.Localize("Task_Beat_Time") + " " + StringUtils.SecondsToString(time);
        }

        public override void Encode(JsonHash hash)
        {
            base.Encode(hash);
            hash.Set("time", time);
        }
    }
}
