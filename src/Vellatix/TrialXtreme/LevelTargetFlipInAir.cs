using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class LevelTargetFlipInAir : NonCriticalTask
    {
        public int count = 2;

        public override IEnumerator<bool> GetChecker(Ride ride)
        {
            var motoTransform = ride.moto.transform;
            var dyno = ride.moto.GetComponent<MotoDynamic>();
            var prevDirection = motoTransform.forward;
            var angle = 0f;
            while (true)
            {
                // Sums unsigned turning angles frame to frame, so the total only grows while
                // airborne.
                angle += Vector3.Angle(motoTransform.forward, prevDirection);
                prevDirection = motoTransform.forward;
                // Any wheel contact resets the count, so every turn must happen in one jump.
                if (dyno.rearWheel.inContact || dyno.frontWheel.inContact)
                    angle = 0;

                // With count 2 the total must pass 720 degrees; the angle is never negative, so a
                // negative count never passes.
                yield return count * angle > 0 && Mathf.Abs(count * 360) < Mathf.Abs(angle);
            }
        }

        public override string GetDescription()
        {
            return LanguageUtils.Localize(count < 0 ? "Task_Flip_In_Air_Back" : "Flip_In_Air_Forw") + " " + count +
                   " angle: " + count * 360;
        }
    }
}
