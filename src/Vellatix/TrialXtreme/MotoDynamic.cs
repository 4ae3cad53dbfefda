/*
 * Drives a motorbike rigidbody each physics step from throttle, brake and tilt inputs, and turns
 * it into a ragdoll wreck on death. Four stat properties blend min/max pairs by Features values,
 * and FixedUpdate feeds them into pitch torque, the body-joint target and the rear wheel motor.
 * Kill broadcasts OnDie through the object's hierarchy, and OnDie tears down the rider and joints
 * and then removes this component; OnGhost removes it as well. Jump runs a coroutine that presses
 * the rider down and then throws rider and bike upward, with _isJumping blocking overlapping
 * jumps.
 */
using System;
using System.Collections;
using UnityEngine;

#region MotoDynamic
namespace Vellatix.TrialXtreme
{
    [RequireComponent(typeof(Moto))]
    public class MotoDynamic : MonoBehaviour
    {
        public Transform _motoFrame;
        /// <summary>
        /// Held in 0..1 once FixedUpdate clamps it, and scales the rear wheel's target speed.
        /// </summary>
        public float throttle;
        /// <summary>
        /// Not clamped; times 400 it becomes the braking value for both wheels.
        /// </summary>
        public float brake;
        public float powerMin = 3.5f;
        public float powerMax = 4.5f;
        public float speedMin = 1900f;
        public float speedMax = 2500f;
        public float jumpMin = 4.5f;
        public float jumpMax = 5.5f;
        public float tiltMin = 20f;
        public float tiltMax = 25f;
        /// <summary>
        /// 0.5 is neutral: FixedUpdate turns the offset from 0.5 into pitch torque and maps the
        /// value through _tiltX into the body joint's target.
        /// </summary>
        public float tilt = 0.5f;
        private Features _features;
        [SerializeField]
        private AnimationCurve _tiltX;
        [SerializeField]
        private ConfigurableJoint _bodyJoint;
        [SerializeField]
        private MotoWheel _rearWheel;
        [SerializeField]
        private MotoWheel _frontWheel;
        [SerializeField]
        private Transform _centerOfForse;
        [SerializeField]
        private Transform _centerOfMass;
        private Rigidbody _rigidbody;
        private Transform _transform;
        private Moto _moto;
        private bool _died;
        private bool _isJumping;
        private bool _zeroTilt;
        private float lengthOfRotationArm = 1f;
        private const float tiltArm = 0.6f;

        /// <summary>
        /// Mathf.Lerp clamps its factor to 0..1, so each stat stays between its min and max; for
        /// example, a Tilt value of 0.5 gives 22.5 with the defaults.
        /// </summary>
        public float tiltPower
        {
            get
            {
                return Mathf.Lerp(this.tiltMin, this.tiltMax, this._features.GetValue(Feature.Key.Tilt));
            }
        }

        public float jumpPower
        {
            get
            {
                return Mathf.Lerp(this.jumpMin, this.jumpMax, this._features.GetValue(Feature.Key.Jump));
            }
        }

        public float speed
        {
            get
            {
                return Mathf.Lerp(this.speedMin, this.speedMax, this._features.GetValue(Feature.Key.Speed));
            }
        }

        public float power
        {
            get
            {
                return Mathf.Lerp(this.powerMin, this.powerMax, this._features.GetValue(Feature.Key.Power));
            }
        }

        public MotoWheel frontWheel
        {
            get
            {
                return this._frontWheel;
            }
        }

        public MotoWheel rearWheel
        {
            get
            {
                return this._rearWheel;
            }
        }

        private void Awake()
        {
            this._rigidbody = this.rigidbody;
            // The mass centre comes from a marker transform, converted to this body's local space
            // as Rigidbody.centerOfMass expects.
            this._rigidbody.centerOfMass = base.transform.InverseTransformPoint(this._centerOfMass.position);
            // A fixed tensor that is ten times larger about x, the axis the tilt torque turns.
            this._rigidbody.inertiaTensor = new Vector3(10f, 1f, 1f);
            this._transform = base.transform;
            this._features = base.GetComponent<Features>();
            // Added when absent so that the stat properties always have a Features component to
            // read.
            if (this._features == null)
            {
                this._features = base.gameObject.AddComponent<Features>();
            }
        }

        private void Start()
        {
            this._moto = base.GetComponent<Moto>();
            Character character = base.GetComponent<Moto>().character;
            if (character != null)
            {
                CharacterRagdoll characterRagdoll = character.info.GetComponent<CharacterRagdoll>("ragdoll");
            }
        }

        private void FixedUpdate()
        {
            // Stops all driving once the bike is dead or when no body joint is assigned.
            if (!this._died && this._bodyJoint)
            {
                this.tilt = Mathf.Clamp01(this.tilt);
                this.throttle = Mathf.Clamp01(this.throttle);
                // For example, tilt 1 with tiltPower 20 gives (1 - 0.5) × 20 × 2.5 = 25, while
                // tilt 0.5 gives no torque.
                float tiltTorque = (this.tilt - 0.5f) * this.tiltPower * 2.5f;
                this._rigidbody.AddTorque(new Vector3(tiltTorque, 0f, 0f), ForceMode.Acceleration);
                // This damping opposes the current spin at ten times its rate.
                this._rigidbody.AddTorque(-this._rigidbody.angularVelocity * 10f, ForceMode.Acceleration);
                if (this._rearWheel.inContact || this._frontWheel.inContact)
                {
                    // Adds extra pull along the bike's own down direction while either wheel
                    // touches something.
                    this._rigidbody.AddForce(-this._transform.up * 2f, ForceMode.Acceleration);
                }
                // Resetting here leaves the torque above unaffected but centres the joint target
                // below.
                if (this._zeroTilt)
                {
                    this.tilt = 0.5f;
                }
                float targetValue = this._tiltX.Evaluate(this.tilt);
                this._bodyJoint.targetPosition = new Vector3(targetValue, 0f, 0f);
                // Only the rear wheel is driven; for example, throttle 1 with speed 1900 gives a
                // target of 2280. Both wheels brake alike.
                this._rearWheel.UpdateMotor(this.power, this.throttle * this.speed * 1.2f, this.brake * 400f);
                this._frontWheel.UpdateMotor(0f, 0f, this.brake * 400f);
            }
        }

        public void Kill()
        {
            Character character = base.GetComponent<Moto>().character;
            // BroadcastMessage reaches every component with OnDie on this object and its children,
            // including this one; the guard stops a dead or riderless bike from dying again.
            if (!this._died && character)
            {
                base.BroadcastMessage("OnDie", SendMessageOptions.DontRequireReceiver);
            }
        }

        private void OnDie()
        {
            // Stops any running jump coroutine.
            base.StopAllCoroutines();
            this._died = true;
            this.throttle = 0f;
            this.brake = 0f;
            this._rearWheel.UpdateMotor(0f, 0f, 0f);
            this._frontWheel.UpdateMotor(0f, 0f, 0f);
            Character rider = base.GetComponent<Moto>().character;
            // The clone is built from the rider's ragdoll template and set up from the rider's
            // transform and body before the Destroy calls below remove them.
            CharacterRagdoll ragdoll = ComponentUtils.Clone<CharacterRagdoll>(rider.info.GetComponent<CharacterRagdoll>("ragdoll"));
            ragdoll.Initialize(rider.transform, this._bodyJoint.connectedBody);
            ragdoll.Launch();
            rider.GetComponent<CharacterSkin>().CopyTo(ragdoll.GetComponent<CharacterSkin>());
            UnityEngine.Object.Destroy(rider.gameObject);
            UnityEngine.Object.Destroy(this._bodyJoint.connectedBody.gameObject);
            // Removing every joint and all rigidbody constraints lets the bike's parts move
            // freely.
            ClrUnityUtils.ForEach<Joint>(base.GetComponents<Joint>(), delegate(Joint j)
            {
            	UnityEngine.Object.Destroy(j);
            });
            foreach (Rigidbody rigidbody in base.GetComponentsInChildren<Rigidbody>())
            {
                rigidbody.constraints = RigidbodyConstraints.None;
            }
            UnityEngine.Object.Destroy(this);
        }

        private void OnGhost()
        {
            UnityEngine.Object.Destroy(this);
        }

        public void Jump()
        {
            if (!this._isJumping)
            {
                base.StartCoroutine(this.jump());
            }
        }

        private IEnumerator jump()
        {
            Rigidbody riderBody = this._bodyJoint.connectedBody;
            if (!this._isJumping)
            {
                this._isJumping = true;
                float time = 0f;
                // In the press phase, about 0.1 s of downward pull is applied to the rider, one
                // step per fixed update; the phase ends early if the rider's body is gone.
                while (time < 0.1f && riderBody)
                {
                    riderBody.AddForce(-Vector3.up * 60f, ForceMode.Acceleration);
                    time += Time.fixedDeltaTime;
                    yield return new WaitForFixedUpdate();
                }
                base.GetComponent<Moto>().character.Grunt();
                yield return new WaitForSeconds(0.01f);
                // An impulse of mass × jumpPower × 2 changes the rider's speed by twice jumpPower,
                // for example 10 for jumpPower 5; the bike then gets half that change.
                riderBody.AddForce(Vector3.up * riderBody.mass * this.jumpPower * 2f, ForceMode.Impulse);
                yield return new WaitForSeconds(0.01f);
                this._rigidbody.AddForce(Vector3.up * this._rigidbody.mass * this.jumpPower, ForceMode.Impulse);
                // This is a one-second lockout before another jump can start; if OnDie stops the
                // coroutine, the flag stays set.
                yield return new WaitForSeconds(1f);
                this._isJumping = false;
            }
            yield break;
        }
    }
}
#endregion
