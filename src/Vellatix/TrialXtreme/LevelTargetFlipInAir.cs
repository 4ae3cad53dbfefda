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
                // Sums signed turning angles about the bike's right axis frame to frame, so
                // forward and backward rotation accumulate with opposite signs while airborne.
                angle += Vector3.Angle(prevDirection, motoTransform.forward) * Mathf.Sign(Vector3.Dot(Vector3.Cross(prevDirection, motoTransform.forward), motoTransform.right));
                prevDirection = motoTransform.forward;
                // Any wheel contact resets the count, so every turn must happen in one jump.
                if (dyno.rearWheel.inContact || dyno.frontWheel.inContact)
                    angle = 0;

                // With count 2 the total must pass 720 degrees; a negative count needs the angle
                // to pass the same total in the opposite direction.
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
