/*
 * Goal met after riding a set distance on one wheel: the rear wheel by default, or the front wheel
 * when backWheel is false. Each step adds the ground wheel's travel while the other wheel is up,
 * and resets the run once the balance breaks for more than 0.1 s.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class TaskOneWheel : NonCriticalTask
    {
        public bool backWheel = true;

        public float distance = 5;

        public override IEnumerator<bool> GetChecker(Ride ride)
        {
            float currentDistance = 0, time = 0;

            var moto = ride.moto.GetComponent<MotoDynamic>();

            var groundWheel = backWheel ? moto.rearWheel : moto.frontWheel;
            var groundWheelTransform = groundWheel.transform;
            var prevPos = groundWheelTransform.position;

            var airWheel = backWheel ? moto.frontWheel : moto.rearWheel;

            while (true)
            {
                // A touching air wheel sets time to 0, which makes the gap large and resets the
                // run. A touching ground wheel alone stamps the current time.
                if (airWheel.inContact)
                    time = 0;
                else if (groundWheel.inContact)
                    time = Time.time;

                // While both wheels are airborne, time keeps its last stamp, so travel still
                // counts for 0.1 s and then resets.
                if (Time.time - time > 0.1f)
                {
                    currentDistance = 0;
                }
                else
                {
                    // Adds the ground wheel's movement since the previous step. With distance 5,
                    // the goal passes once the summed travel reaches 5 m.
                    currentDistance += Vector3.Distance(groundWheelTransform.position, prevPos);
                }

                prevPos = groundWheelTransform.position;
                yield return currentDistance >= distance;
            }
        }

        public override string GetDescription()
        {
            return LanguageUtils.Localize(backWheel ? "Task_Ride_On_Back_Wheel" : "Ride_On_Forw_Wheel") + " " + distance + "m";
        }
    }
}
