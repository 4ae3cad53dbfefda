/*
 * Abstract base for level goals. Completion is stored in the profile under the task's composed
 * "completed" key. Each constructed task subscribes to Profile.keyChanged and records a recent
 * completion while a ride exists; ConsumePrize reports that flag once and clears it. Subclasses
 * override GetChecker to yield one completion check per step.
 */
using System.Collections.Generic;
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public abstract class Task : Asset, IMetaCoding
    {

        protected Task()
            : base()
        {
            // Each instance subscribes for its whole lifetime, so every profile key change reaches
            // every task.
            Profile.keyChanged += CheckTaskCompleted;
        }

        void CheckTaskCompleted(string key, object completedObject)
        {
            if (ComposedKey("completed") != key)
                return;

            if (Ride.instance != null)
            {
                // The stored value must be a bool, or the cast throws. Changes made when no ride
                // exists are ignored.
                _isRecentlyCompleted = (bool)completedObject;
            }
        }

        bool _isRecentlyCompleted;

        /// <summary>
        /// Returns true at most once per recorded completion, because the flag is cleared before
        /// returning.
        /// </summary>
        public bool ConsumePrize()
        {
            var isRecentlyCompleted = _isRecentlyCompleted;
            _isRecentlyCompleted = false;
            return isRecentlyCompleted;
        }

        public int prize = 100;

        public abstract string GetDescription();

        public virtual void Encode(JsonHash hash)
        {
            hash.Set("prize", prize);
        }

        public bool isCompleted
        {
            get
            {
                return Profile.ProfileGetBool(this, "completed");
            }
        }

        /// <summary>
        /// Default checker that never reports completion.
        /// </summary>
        public virtual IEnumerator<bool> GetChecker(Ride ride)
        {
            while (true)
            {
                yield return false;
            }
        }
    }
}
