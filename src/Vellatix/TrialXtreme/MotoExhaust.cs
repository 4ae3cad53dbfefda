/*
 * Scales exhaust particles with the throttle of the MotoDynamic above this object: Start finds it
 * and sets the particle damping, and Update sets the emitter's velocity and rate each frame.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class MotoExhaust : MonoBehaviour
    {
        [SerializeField]
        private ParticleEmitter _emitter;
        private MotoDynamic _dynamic;
        private Rigidbody _rigidbody;
        private Transform _transform;

        private void Start()
        {
            this._dynamic = ComponentUtils.GetParentComponent<MotoDynamic>(this);
            if (this._dynamic)
            {
                this._rigidbody = this._dynamic.GetComponent<Rigidbody>();
            }
            this._transform = base.transform;
            this._emitter.GetComponent<ParticleAnimator>().damping = 0.1f;
        }

        private void Update()
        {
            if (this._dynamic)
            {
                this._emitter.localVelocity = new Vector3
                {
                    z = Mathf.Lerp(2f, 5f, this._dynamic.throttle)
                };
                // For example, throttle 0.5 gives a z velocity of 3.5 and emission of 35 to 42.
                this._emitter.minEmission = Mathf.Lerp(10f, 60f, this._dynamic.throttle);
                this._emitter.maxEmission = this._emitter.minEmission * 1.2f;
            }
        }
    }
}
