/*
 * A single ride that always reports the Single state and whose Finish only writes an error-level
 * log entry, without calling the base Finish.
 */
using System;
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        public class PracticeRide : SingleRide
        {
            public override Ride.State state
            {
                get
                {
                    return Ride.State.Single;
                }
            }

            public override void Finish()
            {
                Debug.LogError("Finish practice ride");
            }
        }
    }
}
