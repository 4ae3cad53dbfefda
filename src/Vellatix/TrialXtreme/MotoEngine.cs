using System.Collections;
using System.Linq;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    /// <summary>
    /// Engine sounds chosen from a time-at-throttle counter mapped onto three gear clips.
    /// </summary>
    public class MotoEngine : MonoBehaviour
    {
        public enum SoundState
        {
            EMPTY,
            IDLE,
            RIDING,
            CHANGE_GEAR,
            ACCELERATE,
            BREAKING,
            VELOCITY_LOSS
        }

        private const float MIN_TIME = 0.5f;
        private MotoDynamic _dynamic;
        private Rigidbody _wheel;
        [SerializeField]
        private AudioClip[] _gears;
        [SerializeField]
        private AudioClip[] _clutchUp;
        [SerializeField]
        private AudioClip[] _clutchDown;
        private AudioSource _engineSource;
        private AudioSource _clutchSource;
        private float _time;
        private float _throttleRandomK;
        private float speedUp;
        private float initialPitchOfEngine;
        private float initialPitchOfClutch;
        private int _currentGear = -1;
        private int gearIndex = -1;
        private bool useOriginalSound;
        private bool coolDownFromRiding;
        private Vector3 previousEuler = Vector3.zero;
        private float coolDownTimer = 30f;
        private float initialCoolDownTimerValue = 30f;
        public MotoEngine.SoundState currentState = MotoEngine.SoundState.IDLE;
        public MotoEngine.SoundState previousState;
        private float _volumeK = 1f;

        private void Start()
        {
            this._dynamic = ComponentUtils.GetParentComponent<MotoDynamic>(this);
            if (this._dynamic)
            {
                this._wheel = this._dynamic.rearWheel.GetComponent<Rigidbody>();
            }
            this._engineSource = base.gameObject.AddComponent<AudioSource>();
            this._engineSource.loop = true;
            this._clutchSource = base.gameObject.AddComponent<AudioSource>();
            this.initialPitchOfEngine = this._engineSource.pitch;
            this.initialPitchOfClutch = this._clutchSource.pitch;
            base.StartCoroutine(this.C_UpdateSfx());
        }

        private void OnGhost()
        {
            UnityEngine.Object.Destroy(this);
        }

        private void OnDestroy()
        {
            UnityEngine.Object.Destroy(this._engineSource);
            UnityEngine.Object.Destroy(this._clutchSource);
        }

        private IEnumerator C_UpdateSfx()
        {
            for (;;)
            {
                // Volume is re-read from Sfx only once per second, so toggling sound takes up to a
                // second to apply.
                this._volumeK = (Sfx.Enabled ? 0.5f : 0f);
                yield return new WaitForSeconds(1f);
            }
        }

        protected void Update()
        {
            this._engineSource.volume = this._volumeK;
            this._clutchSource.volume = this._volumeK;
            if (this._volumeK == 0f)
            {
                return;
            }
            this.useOriginalSound = true;
            if (!this._wheel)
            {
                return;
            }
            float num = 0f;
            float num2 = 0f;
            if (this._dynamic)
            {
                num = this._dynamic.throttle;
            }
            // Every 60 frames the pitch gets a random factor between 0.8 and 1.2 so the engine
            // does not sound constant.
            if (Time.frameCount % 60 == 0)
            {
                this._throttleRandomK = UnityEngine.Random.Range(0.8f, 1.2f);
            }
            float value = Mathf.Min(1f, Mathf.Abs(this._wheel.angularVelocity.x) / 60f);
            // num2 stays 0 here, so num3 is always 0.7 times the random factor.
            float num3 = Mathf.Lerp(0.7f, 1.4f, value * num2) * this._throttleRandomK;
            // _time rises while throttle is held and falls twice as fast when released, clamped to
            // 0..5 s.
            if (num > 0f)
            {
                this._time += Time.deltaTime;
            }
            else if (this._dynamic.throttle == 0f)
            {
                this._time -= Time.deltaTime * 2f;
            }
            else
            {
                this._time -= Time.deltaTime * 4f;
            }
            this._time = Mathf.Clamp(this._time, 0f, 5f);
            int num4 = 0;
            float num5 = 0f;
            float num6 = 1f;
            float num7 = 1f;
            // _time below 0.2 s is gear 0, up to 2 s gear 1, beyond that gear 2; num7 is progress
            // inside the band, e.g. _time 1.1 gives (1.1 - 0.2) / 1.8 = 0.5.
            if (this._time < 0.2f)
            {
                num4 = 0;
                num7 = 1f;
            }
            else if (this._time < 2f)
            {
                num4 = 1;
                num5 = 0.2f;
                num6 = 2f;
                num7 = (this._time - num5) / (num6 - num5);
            }
            else
            {
                num4 = 2;
                num5 = 2f;
                num6 = 4f;
                num7 = (this._time - num5) / (num6 - num5);
            }
            // Pitch mixes band progress with the random term, e.g. num7 0.5 and num3 0.7 give
            // (0.75 + 1.4) / 3 ≈ 0.72.
            float num8 = (Mathf.Lerp(0.5f, 1f, num7) + 2f * num3) / 3f;
            // A gear change plays a clutch clip and restarts the engine loop; _gears needs at
            // least three clips.
            if (this._currentGear != num4)
            {
                this._clutchSource.Stop();
                // Dropping to a lower gear plays a _clutchUp clip and rising plays a _clutchDown
                // clip.
                if (this._currentGear > num4)
                {
                    this._clutchSource.clip = ArrayUtils.RandomItem<AudioClip>(this._clutchUp);
                }
                else
                {
                    this._clutchSource.clip = ArrayUtils.RandomItem<AudioClip>(this._clutchDown);
                }
                this._clutchSource.Play();
                this._currentGear = num4;
                this._engineSource.clip = this._gears[this._currentGear];
                this._engineSource.Play();
            }
            this._engineSource.pitch = Mathf.Lerp(this._engineSource.pitch, num8, Time.deltaTime * 5f);
        }

        private void AlterNativeSoundManager()
        {
            if (this._wheel == null)
            {
                this.useOriginalSound = true;
                return;
            }
            Transform transform = this._wheel.transform;
            float newRpm = this.CalculateRPM(transform, out this.previousEuler);
            Vector3 eulerAngles = transform.rotation.eulerAngles;
            // Throttle 0..1 maps to gears 0..3, with 3 reached only at full throttle.
            this._currentGear = (int)(this._dynamic.throttle * 9f / 3f);
            if (this._dynamic.throttle <= 0.1f && !this.coolDownFromRiding)
            {
                this.currentState = MotoEngine.SoundState.IDLE;
            }
            else if (this._dynamic.throttle > 0.2f)
            {
                this.currentState = MotoEngine.SoundState.RIDING;
            }
            else if (this._dynamic.throttle <= 0.1f && this.coolDownFromRiding)
            {
                this.currentState = MotoEngine.SoundState.VELOCITY_LOSS;
            }
            if (this._currentGear != this.gearIndex)
            {
                if (this._currentGear > this.gearIndex && this._dynamic.throttle > 0f)
                {
                    this.currentState = MotoEngine.SoundState.ACCELERATE;
                }
                else if (this._currentGear < this.gearIndex)
                {
                    this.currentState = MotoEngine.SoundState.BREAKING;
                }
                this.gearIndex = this._currentGear;
            }
            bool flag = false;
            float max = 1f;
            // Wheel speed estimate is clamped to 5..100 before conversion to pitch, giving pitch
            // 0.25 to 0.4 from this path.
            float f = this._wheel.velocity.magnitude * 3.14159274f * this._wheel.gameObject.GetComponent<SphereCollider>().radius * 10f;
            float value = Mathf.Clamp(f, 5f, 100f);
            float num2 = Mathf.Clamp(value * 0.004f, 0.25f, 2.3f);
            float target = Mathf.Lerp(this._engineSource.pitch, this.initialPitchOfEngine / 2f + num2 - UnityEngine.Random.Range(0.01f, 0.05f), Time.deltaTime * 5f);
            float target2 = Mathf.Lerp(target, num2 / 2f, Time.deltaTime * 2f);
            float num3 = Mathf.Lerp(target2, target, Time.deltaTime * 5f);
            if (this.currentState != this.previousState)
            {
                switch (this.currentState)
                {
                    case MotoEngine.SoundState.IDLE:
                        this.SoundIDLE();
                        flag = true;
                        break;
                    case MotoEngine.SoundState.VELOCITY_LOSS:
                        break;
                    case MotoEngine.SoundState.RIDING:
                        this.coolDownFromRiding = true;
                        this.initialCoolDownTimerValue = this._engineSource.clip.length * 5f;
                        this.coolDownTimer = this.initialCoolDownTimerValue;
                        this.SoundRIDING(this.gearIndex);
                        flag = true;
                        break;
                    case MotoEngine.SoundState.ACCELERATE:
                        base.StartCoroutine(this.SoundACCELERATE());
                        flag = true;
                        break;
                    case MotoEngine.SoundState.BREAKING:
                        base.StartCoroutine(this.SoundBREAKING());
                        flag = false;
                        break;
                    default:
                        this.SoundIDLE();
                        flag = false;
                        break;
                }
                this.previousState = this.currentState;
            }
            if (this.currentState == MotoEngine.SoundState.IDLE)
            {
                if (newRpm <= 0.1f)
                {
                    this._engineSource.pitch = target;
                }
            }
            else if (this.currentState == MotoEngine.SoundState.RIDING)
            {
                this._engineSource.pitch = target2;
            }
            else if (this.currentState == MotoEngine.SoundState.VELOCITY_LOSS && this.coolDownFromRiding)
            {
                this.SOUNDVelocityLoss(this._currentGear, num3);
                // The cooldown drops a fixed 0.35 per call, regardless of frame time.
                this.coolDownTimer -= 0.35f;
                if (this.coolDownTimer <= 0f)
                {
                    this.coolDownFromRiding = false;
                    this.currentState = MotoEngine.SoundState.IDLE;
                }
            }
        }

        /// <summary>
        /// Returns one sixth of the change in X euler angle since the last call and stores the new
        /// angle.
        /// </summary>
        private float CalculateRPM(Transform _obj, out Vector3 _previousEuler)
        {
            Vector3 eulerAngles = _obj.rotation.eulerAngles;
            float num = Mathf.Abs(eulerAngles.x - this.previousEuler.x);
            float result = 0.16666667f * num;
            _previousEuler = eulerAngles;
            return result;
        }

        private void SoundIDLE()
        {
            this._engineSource.Stop();
            this._engineSource.volume = 0.25f;
            this._engineSource.clip = this._gears[0];
            this._engineSource.Play();
        }

        private IEnumerator SoundBREAKING()
        {
            // Clutch volume runs from 1.5 at zero throttle down to 0.5 at full throttle.
            this._clutchSource.volume = 1f - this._dynamic.throttle + 0.5f;
            this._clutchSource.clip = ArrayUtils.RandomItem<AudioClip>(this._clutchDown);
            if (!this._clutchSource.isPlaying)
            {
                this._clutchSource.Play();
            }
            yield return new WaitForSeconds(this._engineSource.clip.length);
            yield break;
        }

        private IEnumerator SoundACCELERATE()
        {
            this._clutchSource.volume = 1f - this._dynamic.throttle + 0.5f;
            this._clutchSource.clip = ArrayUtils.RandomItem<AudioClip>(this._clutchUp);
            if (!this._clutchSource.isPlaying)
            {
                this._clutchSource.Play();
            }
            yield return new WaitForSeconds(this._engineSource.clip.length);
            yield break;
        }

        private void SoundRIDING(int currentGearID)
        {
            this._engineSource.volume = this._dynamic.throttle * 2f + 1.5f;
            if (currentGearID == 0)
            {
                return;
            }
            this._engineSource.Stop();
            this._engineSource.clip = this._gears[currentGearID];
            this._engineSource.Play();
        }

        private void SOUNDVelocityLoss(int gearID, float pitch)
        {
            this._engineSource.volume = this._dynamic.throttle * 2f + 1.5f;
            this._engineSource.pitch = pitch;
            if (!this._engineSource.isPlaying)
            {
                this._engineSource.clip = this._gears[gearID];
                this._engineSource.Play();
            }
        }
    }
}
