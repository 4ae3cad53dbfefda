/*
 * Plays engine and gear-shift sounds for the bike whose MotoDynamic sits above this object. Start
 * adds two AudioSources, a looping engine source and a clutch source, and starts a coroutine that
 * refreshes the volume from Sfx.Enabled once a second. Update builds a rev timer from throttle and
 * splits it into three gear bands. When the band changes, it swaps the engine clip and plays a
 * clutch sound, and it eases the pitch every frame. A separate state-machine path,
 * AlterNativeSoundManager, picks a SoundState from throttle and gear and calls one helper per
 * state.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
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
        /// <summary>
        /// Rev timer in seconds, kept in 0..5; it rises with throttle, falls without it, and picks
        /// the gear band.
        /// </summary>
        private float _time;
        /// <summary>
        /// Random pitch factor in 0.8..1.2, redrawn on every 60th frame.
        /// </summary>
        private float _throttleRandomK;
        private float speedUp;
        private float initialPitchOfEngine;
        private float initialPitchOfClutch;
        /// <summary>
        /// Starts at -1 so that the first full Update sees a band change and starts the engine
        /// clip.
        /// </summary>
        private int _currentGear = -1;
        private int gearIndex = -1;
        private bool useOriginalSound;
        /// <summary>
        /// Set on entering RIDING; while it is set, low throttle gives VELOCITY_LOSS rather than
        /// IDLE until coolDownTimer runs out.
        /// </summary>
        private bool coolDownFromRiding;
        private Vector3 previousEuler = Vector3.zero;
        private float coolDownTimer = 30f;
        private float initialCoolDownTimerValue = 30f;
        public MotoEngine.SoundState currentState = MotoEngine.SoundState.IDLE;
        public MotoEngine.SoundState previousState;
        /// <summary>
        /// Holds 0.5 when Sfx is enabled and 0 otherwise, as written by C_UpdateSfx.
        /// </summary>
        private float _volumeK = 1f;

        private void Start()
        {
            this._dynamic = ComponentUtils.GetParentComponent<MotoDynamic>(this);
            if (this._dynamic)
            {
                // The rear wheel's spin and speed drive the sound; with no MotoDynamic, _wheel
                // stays unset and Update returns early.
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
            // Start added these sources, so they are removed together with this component, for
            // example after OnGhost.
            UnityEngine.Object.Destroy(this._engineSource);
            UnityEngine.Object.Destroy(this._clutchSource);
        }

        private IEnumerator C_UpdateSfx()
        {
            for (;;)
            {
                this._volumeK = (Sfx.Enabled ? 0.5f : 0f);
                yield return new WaitForSeconds(1f);
            }
        }

        protected void Update()
        {
            this._engineSource.volume = this._volumeK;
            this._clutchSource.volume = this._volumeK;
            // When muted, the volumes are still written but nothing else runs.
            if (this._volumeK == 0f)
            {
                return;
            }
            this.useOriginalSound = true;
            if (!this._wheel)
            {
                return;
            }
            float throttle = 0f;
            float speedWeight = 0f;
            if (this._dynamic)
            {
                throttle = this._dynamic.throttle;
            }
            if (Time.frameCount % 60 == 0)
            {
                this._throttleRandomK = UnityEngine.Random.Range(0.8f, 1.2f);
            }
            float wheelSpin = Mathf.Min(1f, Mathf.Abs(this._wheel.angularVelocity.x) / 60f);
            // speedWeight stays 0 here, so randomPitch is always 0.7 times the random factor.
            float randomPitch = Mathf.Lerp(0.7f, 1.4f, wheelSpin * speedWeight) * this._throttleRandomK;
            // Throttle builds the timer at real time, while releasing drains it twice as fast and
            // the last branch four times; for example, from 5 s at zero throttle it reaches 0 in
            // 2.5 s.
            if (throttle > 0f)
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
            int gear = 0;
            float bandStart = 0f;
            float bandEnd = 1f;
            float bandProgress = 1f;
            // _time below 0.2 s is gear 0, up to 2 s gear 1, beyond that gear 2; bandProgress is
            // progress inside the band, e.g. _time 1.1 gives (1.1 - 0.2) / 1.8 = 0.5.
            if (this._time < 0.2f)
            {
                gear = 0;
                bandProgress = 1f;
            }
            else if (this._time < 2f)
            {
                gear = 1;
                bandStart = 0.2f;
                bandEnd = 2f;
                bandProgress = (this._time - bandStart) / (bandEnd - bandStart);
            }
            else
            {
                gear = 2;
                bandStart = 2f;
                bandEnd = 4f;
                // In gear 2, _time up to 5 gives progress up to 1.5, but Mathf.Lerp clamps that,
                // so the pitch stops rising at 4 s.
                bandProgress = (this._time - bandStart) / (bandEnd - bandStart);
            }
            // Pitch mixes band progress with the random term, e.g. bandProgress 0.5 and randomPitch
            // 0.7 give (0.75 + 1.4) / 3 ≈ 0.72.
            float pitch = (Mathf.Lerp(0.5f, 1f, bandProgress) + 2f * randomPitch) / 3f;
            // On a band change a clutch clip plays, from _clutchUp when dropping to a lower band
            // and from _clutchDown otherwise; the engine then loops _gears[gear], so _gears needs
            // at least three clips.
            if (this._currentGear != gear)
            {
                this._clutchSource.Stop();
                if (this._currentGear > gear)
                {
                    this._clutchSource.clip = ArrayUtils.RandomItem<AudioClip>(this._clutchUp);
                }
                else
                {
                    this._clutchSource.clip = ArrayUtils.RandomItem<AudioClip>(this._clutchDown);
                }
                this._clutchSource.Play();
                this._currentGear = gear;
                this._engineSource.clip = this._gears[this._currentGear];
                this._engineSource.Play();
            }
            // Eases toward the target by 5 × deltaTime of the gap each frame rather than jumping.
            this._engineSource.pitch = Mathf.Lerp(this._engineSource.pitch, pitch, Time.deltaTime * 5f);
        }

        /// <summary>
        /// Each call is one tick: it picks a state, runs that state's entry action when the state
        /// changes, then adjusts the pitch.
        /// </summary>
        private void AlterNativeSoundManager()
        {
            if (this._wheel == null)
            {
                this.useOriginalSound = true;
                return;
            }
            // The out argument is previousEuler itself, so the field also stores the current
            // rotation for the next call.
            float newRpm = this.CalculateRPM(this._wheel.transform, out this.previousEuler);
            // Gear is throttle × 3 truncated: 0.5 gives 1, 0.99 gives 2, and full throttle gives
            // 3.
            this._currentGear = (int)(this._dynamic.throttle * 9f / 3f);
            // Throttle between 0.1 and 0.2 leaves the state as it was.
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
            // A gear change overrides the throttle state: shifting up with throttle gives
            // ACCELERATE, and shifting down gives BREAKING.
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
            // Clamping to 5..100 and scaling by 0.004 puts speedPitch in 0.25..0.4; for example,
            // 100 gives 0.4 and anything below 62.5 gives 0.25.
            float wheelSpeed = this._wheel.velocity.magnitude * Mathf.PI * this._wheel.gameObject.GetComponent<SphereCollider>().radius * 10f;
            float clampedSpeed = Mathf.Clamp(wheelSpeed, 5f, 100f);
            float speedPitch = Mathf.Clamp(clampedSpeed * 0.004f, 0.25f, 2.3f);
            // These are three eased pitches, each blended from the one before; the current state
            // decides which one is applied.
            float idlePitch = Mathf.Lerp(this._engineSource.pitch, this.initialPitchOfEngine / 2f + speedPitch - UnityEngine.Random.Range(0.01f, 0.05f), Time.deltaTime * 5f);
            float ridingPitch = Mathf.Lerp(idlePitch, speedPitch / 2f, Time.deltaTime * 2f);
            float velocityLossPitch = Mathf.Lerp(ridingPitch, idlePitch, Time.deltaTime * 5f);
            // Entry actions run once per state change, tracked through previousState.
            if (this.currentState != this.previousState)
            {
                switch (this.currentState)
                {
                    case MotoEngine.SoundState.IDLE:
                        this.SoundIDLE();
                        break;
                    case MotoEngine.SoundState.VELOCITY_LOSS:
                        break;
                    case MotoEngine.SoundState.RIDING:
                        this.coolDownFromRiding = true;
                        // The cool-down lasts five lengths of the current engine clip.
                        this.initialCoolDownTimerValue = this._engineSource.clip.length * 5f;
                        this.coolDownTimer = this.initialCoolDownTimerValue;
                        this.SoundRIDING(this.gearIndex);
                        break;
                    case MotoEngine.SoundState.ACCELERATE:
                        base.StartCoroutine(this.SoundACCELERATE());
                        break;
                    case MotoEngine.SoundState.BREAKING:
                        base.StartCoroutine(this.SoundBREAKING());
                        break;
                    default:
                        this.SoundIDLE();
                        break;
                }
                this.previousState = this.currentState;
            }
            if (this.currentState == MotoEngine.SoundState.IDLE)
            {
                if (newRpm <= 0.1f)
                {
                    this._engineSource.pitch = idlePitch;
                }
            }
            else if (this.currentState == MotoEngine.SoundState.RIDING)
            {
                this._engineSource.pitch = ridingPitch;
            }
            else if (this.currentState == MotoEngine.SoundState.VELOCITY_LOSS && this.coolDownFromRiding)
            {
                this.SOUNDVelocityLoss(this._currentGear, velocityLossPitch);
                // Drains 0.35 per call; for example, a 2 s clip gives 10, which runs out after 29
                // calls, and the state then returns to IDLE.
                this.coolDownTimer -= 0.35f;
                if (this.coolDownTimer <= 0f)
                {
                    this.coolDownFromRiding = false;
                    this.currentState = MotoEngine.SoundState.IDLE;
                }
            }
        }

        /// <summary>
        /// Returns a sixth of how far the x Euler angle moved since the last call, so 30 degrees
        /// gives 5; previousEuler is read here before the caller's out argument overwrites it.
        /// </summary>
        private float CalculateRPM(Transform _obj, out Vector3 _previousEuler)
        {
            Vector3 eulerAngles = _obj.rotation.eulerAngles;
            float eulerDelta = Mathf.Abs(eulerAngles.x - this.previousEuler.x);
            float result = 0.16666667f * eulerDelta;
            _previousEuler = eulerAngles;
            return result;
        }

        /// <summary>
        /// Restarts the engine on the first gear clip at a quarter volume.
        /// </summary>
        private void SoundIDLE()
        {
            this._engineSource.Stop();
            this._engineSource.volume = 0.25f;
            this._engineSource.clip = this._gears[0];
            this._engineSource.Play();
        }

        private IEnumerator SoundBREAKING()
        {
            // Volume is 1.5 - throttle, so 1.0 at half throttle; the clip is swapped even while
            // one plays, but Play is only called when the source is idle.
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
            // Works like SoundBREAKING but picks from _clutchUp.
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
            // Volume is 1.5 + twice the throttle; gear 0 keeps the current clip, and any other
            // gear restarts the source on _gears[currentGearID].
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
            // The pitch is applied on every call, but the gear clip only starts once the source
            // has stopped, so a playing clip is not cut.
            if (!this._engineSource.isPlaying)
            {
                this._engineSource.clip = this._gears[gearID];
                this._engineSource.Play();
            }
        }
    }
}
