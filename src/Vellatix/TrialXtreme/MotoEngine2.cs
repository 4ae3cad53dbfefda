/*
 * Mixes three looping engine layers, idle, gear and a full-throttle boost, for the MotoDynamic
 * above this object. Start adds one looping AudioSource per clip at zero volume and starts a
 * coroutine that redraws a small random pitch offset every 1 to 4 seconds. Update picks a target
 * volume per layer from Sfx.Enabled, a smoothed rev value and rear-wheel contact. It then sets
 * pitches from the rear wheel's rpm and eases each source toward its target.
 */
using System.Collections;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class MotoEngine2 : MonoBehaviour
    {
        private MotoDynamic _dynamic;
        [SerializeField]
        private AudioClip _idleClip;
        [SerializeField]
        private AudioClip _gearClip;
        [SerializeField]
        private AudioClip _forsageClip;
        private AudioSource _idle;
        private AudioSource _gear;
        private AudioSource _forsage;
        /// <summary>
        /// A smoothed 0..1 rev level kept here, separate from the wheel's rpm.
        /// </summary>
        private float _rpm;
        private float _randomPunch;
        private float _idleVolume;
        private float _gearVolume;
        private float _forsageVolume;
        private Rigidbody _rigidbody;
        private float _maxVolume = 1f;
        public float torque = 200f;

        private void Start()
        {
            this._dynamic = base.GetComponentInParent<MotoDynamic>();
            this._rigidbody = this._dynamic.GetComponent<Rigidbody>();
            this._idle = base.gameObject.AddComponent<AudioSource>();
            this._idle.clip = this._idleClip;
            this._idle.loop = true;
            this._idle.Play();
            this._gear = base.gameObject.AddComponent<AudioSource>();
            this._gear.clip = this._gearClip;
            this._gear.loop = true;
            this._gear.Play();
            this._forsage = base.gameObject.AddComponent<AudioSource>();
            this._forsage.clip = this._forsageClip;
            this._forsage.loop = true;
            this._forsage.Play();
            this._idle.volume = 0f;
            this._idleVolume = 0f;
            this._gear.volume = 0f;
            this._forsage.volume = 0f;
            base.StartCoroutine(this.c_updateRandomPitch());
        }

        private void OnGhost()
        {
            UnityEngine.Object.Destroy(this);
        }

        private void OnDestroy()
        {
            UnityEngine.Object.Destroy(this._idle);
            UnityEngine.Object.Destroy(this._gear);
            UnityEngine.Object.Destroy(this._forsage);
        }

        private void Update()
        {
            if (!Sfx.Enabled)
            {
                this._idleVolume = 0f;
                this._gearVolume = 0f;
                this._forsageVolume = 0f;
            }
            else if (!this._dynamic)
            {
                this._idleVolume = this._maxVolume;
                this._gearVolume = 0f;
                this._forsageVolume = 0f;
            }
            else
            {
                float target = 0f;
                this._forsageVolume = 0f;
                // Only throttle of 0.9 or more sets the rev target to 1, and the boost layer also
                // needs the rear wheel in contact.
                if (this._dynamic.throttle >= 0.9f)
                {
                    target = 1f;
                    if (this._dynamic.rearWheel.inContact)
                    {
                        this._forsageVolume = this._maxVolume;
                    }
                }
                // Revs climb five times faster than they fall: each frame moves 5 × deltaTime of
                // the gap upward but only deltaTime downward.
                if (target > this._rpm)
                {
                    this._rpm = Mathf.Lerp(this._rpm, target, Time.deltaTime * 5f);
                }
                else
                {
                    this._rpm = Mathf.Lerp(this._rpm, target, Time.deltaTime);
                }
                // Below 0.1 only the idle layer is heard; above that, the gear layer replaces it.
                if (this._rpm < 0.1f)
                {
                    this._idleVolume = this._maxVolume;
                    this._gearVolume = 0f;
                }
                else if (this._rpm < 0.7f)
                {
                    this._idleVolume = 0f;
                    this._gearVolume = this._maxVolume;
                }
                else
                {
                    this._idleVolume = 0f;
                    this._gearVolume = this._maxVolume;
                }
                // The boost layer silences the gear layer.
                if (this._forsageVolume > 0f)
                {
                    this._gearVolume = 0f;
                }
                this._idle.pitch = 0.8f + this._randomPunch;
                // For example, a rear wheel rpm of 1000 gives 0.9 for gear and 1.0 for boost,
                // before the random offset.
                this._gear.pitch = 0.6f + 0.3f * this._dynamic.rearWheel.rpm / 1000f + this._randomPunch;
                this._forsage.pitch = 0.8f + 0.2f * this._dynamic.rearWheel.rpm / 1000f + this._randomPunch;
            }
            this._idle.volume = Mathf.Lerp(this._idle.volume, this._idleVolume, Time.deltaTime * 5f);
            this._gear.volume = Mathf.Lerp(this._gear.volume, 0.7f * this._gearVolume, Time.deltaTime * 10f);
            // Boost volume jumps up at once but fades out gradually.
            if (this._forsageVolume > this._forsage.volume)
            {
                this._forsage.volume = this._forsageVolume;
            }
            else
            {
                this._forsage.volume = Mathf.Lerp(this._forsage.volume, this._forsageVolume, Time.deltaTime * 5f);
            }
        }

        private IEnumerator c_updateRandomPitch()
        {
            for (;;)
            {
                this._randomPunch = UnityEngine.Random.Range(-0.1f, 0.1f);
                yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 4f));
            }
        }
    }
}
