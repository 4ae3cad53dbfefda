/*
 * Orbits a camera transform around a key point's transform in two modes. ChangeTargetOfView must
 * run before either rotate call, since it supplies the frame, the key point, the pivot and the
 * angle limits, and it resets the accumulated offset in _curDelta. SpringRotate yaws and pitches
 * with growing resistance and a hard stop at the limits, keeping its running total in _curDelta so
 * SpringBack can hand the view back to the frame's key point and zero that total. FreeRotate keeps
 * no running total; it yaws freely and undoes any pitch step that leaves the allowed band. Both
 * rotate calls do nothing until rotationEnabled is set, and Awake clears it.
 */
using System.Collections;
using Vellatix.Gui;
using UnityEngine;
using System.Collections.Generic;

namespace Vellatix
{
    namespace TrialXtreme
    {
        public class RotatingCamera : MonoBehaviour
        {
            Transform _rotationCenter;
            Transform _transform;
            /// <summary>
            /// Accumulated spring offset in degrees, x for yaw and y for pitch; SpringRotate keeps
            /// each component within plus or minus the matching _maxAngleDelta component.
            /// </summary>
            Vector2 _curDelta = Vector2.zero;

            Vellatix.Gui.UIFrame _frame;
            KeyPoint _keyPoint;
            /// <summary>
            /// Per-axis limits for the spring offset; ChangeTargetOfView replaces this starting
            /// value, using 55 and 30 when no limits are given.
            /// </summary>
            Vector2 _maxAngleDelta = new Vector2(20, 10);

            public bool rotationEnabled { get; set; }

            protected void Awake()
            {
                _transform = transform;
                rotationEnabled = false;
            }

            public void SpringBack()
            {
                _frame.ShowKeyPoint(_keyPoint);
                // Clearing the offset makes the next SpringRotate measure its resistance from zero
                // again.
                _curDelta = Vector2.zero;
            }

            IEnumerator springPos(Vector3 pos, Quaternion rot, float dur)
            {
                float time = 0f;
                while (time < dur)
                {
                    // Each frame lerps from the current pose rather than a saved start, by a
                    // fraction time/dur that grows toward 1, so motion is front-loaded and the
                    // assignments after the loop close any remaining gap.
                    _transform.position = Vector3.Lerp(_transform.position, pos, time / dur);
                    _transform.rotation = Quaternion.Lerp(_transform.rotation, rot, time / dur);

                    yield return null;
                    time += Time.deltaTime;
                }

                _transform.position = pos;
                _transform.rotation = rot;
                _curDelta = Vector2.zero;
            }

            public void SpringRotate(Vector2 delta)
            {
                if (!rotationEnabled) return; 

                _frame.ShowKeyPoint(null);

                delta *= 0.3f;
                // Resistance applies only when the step pushes that axis further from zero; steps
                // back toward the centre keep their full size.
                if (Mathf.Abs((delta + _curDelta).x) > Mathf.Abs(_curDelta.x))
                {
                    // The damping factor is the squared share of range still left. Example with
                    // limit 55: an offset of 27.5 leaves half the range, so the factor is 0.25 and
                    // a raw 10 becomes 3 after the 0.3 scale, then 0.75.
                    delta.x *= Mathf.Pow(Mathf.Clamp((_maxAngleDelta.x - Mathf.Abs(_curDelta.x)) / _maxAngleDelta.x, 0, 1), 2f);
                }
                if (Mathf.Abs((delta + _curDelta).y) > Mathf.Abs(_curDelta.y))
                {
                    delta.y *= Mathf.Pow(Mathf.Clamp((_maxAngleDelta.y - Mathf.Abs(_curDelta.y)) / _maxAngleDelta.y, 0, 1), 2f);
                }

                Vector2 add = _curDelta + delta;
                // On overshoot the step is cut to exactly what reaches the limit, keeping its
                // sign, and the offset is pinned there. Example: limit 30, offset 29, step 3 gives
                // add 32, so the step becomes 1 and the offset 30.
                if (Mathf.Abs(add.x) >= _maxAngleDelta.x)
                {
                    delta.x = _maxAngleDelta.x * Mathf.Sign(add.x) - _curDelta.x;
                    _curDelta.x = _maxAngleDelta.x * Mathf.Sign(add.x);
                }
                else
                {
                    _curDelta.x = add.x;
                }

                if (Mathf.Abs(add.y) >= _maxAngleDelta.y)
                {
                    delta.y = _maxAngleDelta.y * Mathf.Sign(add.y) - _curDelta.y;
                    _curDelta.y = _maxAngleDelta.y * Mathf.Sign(add.y);
                }
                else
                {
                    _curDelta.y = add.y;
                }

                // Pitch about the camera's own right axis runs before yaw about world up, and both
                // pivot on the key point's position.
                _transform.RotateAround(_rotationCenter.position, -_transform.right, -delta.y);
                _transform.RotateAround(_rotationCenter.position, Vector3.up, delta.x);
            }

            public void FreeRotate(Vector2 delta)
            {
                if (!rotationEnabled)
                {
                    return;
                }

                _frame.ShowKeyPoint(null);

                // Yaw is applied unconditionally; only the pitch that follows can be undone.
                _transform.RotateAround(_rotationCenter.position, Vector3.up, delta.x * 0.3f);

                // The pose is saved after the yaw and before the pitch, so a rejected pitch
                // restores exactly this pose.
                Vector3 p = _transform.position;
                Quaternion r = _transform.rotation;
                _transform.RotateAround(_rotationCenter.position, _transform.right, delta.y * 0.2f);

                float yRot = _transform.eulerAngles.y;
                float xRot = _transform.eulerAngles.x;
                // eulerAngles.x lies in 0 to 360; mapping values above 180 to negatives gives a
                // signed pitch, e.g. 350 becomes -10.
                if (xRot > 180)
                {
                    xRot -= 360;
                }
                if (xRot < -180)
                {
                    xRot += 360;
                }
                // Pitch must stay strictly between -15 and 70 degrees; e.g. 340 maps to -20, so
                // the pitch step is reverted.
                if (xRot <= -15 || xRot >= 70)
                {
                    _transform.position = p;
                    _transform.rotation = r;
                }
            }

            public void ChangeTargetOfView(KeyPoint keyPoint, Vellatix.Gui.UIFrame frame)
            {
                ChangeTargetOfView(keyPoint, frame, 55, 30);
            }

            public void ChangeTargetOfView(KeyPoint keyPoint, Vellatix.Gui.UIFrame frame, float maxHorAngle, float maxVertAngle)
            {
                _keyPoint = keyPoint;
                _frame = frame;
                // Zeroing the offset starts the spring range fresh around the new target.
                _curDelta = Vector2.zero;

                _rotationCenter = keyPoint.transform;
                _maxAngleDelta = new Vector2(maxHorAngle, maxVertAngle);
            }
        }
    }
}
