/*
 * On trigger entry, plays a splash sound and sets the body's drag to 10. A body under a
 * MotoDynamic gets drag 0.5 and gravity instead. A body with a MotoRider parent makes the
 * MotoDynamic above the rider call Kill. The script also emits splash particles and starts one
 * lifting coroutine per body. That coroutine, PopBody, runs every physics step and pushes the body
 * upward, more strongly the deeper it sits below the box's top face.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    /// <summary>
    /// Вода замедляет и выталкивает гонщиков из глубоких луж.
    /// </summary>
    public class Water : MonoBehaviour
    {
        #region Serializable fields (required)

        [SerializeField]
        ParticleEmitter _splashSource;

        [SerializeField]
        AudioClip _splashSound;

        #endregion

        #region Internal State

        ParticleEmitter _splash;
        BoxCollider _collider;
        /// <summary>
        /// HashSet.Add returns false for a body already tracked, so re-entering never starts a
        /// second coroutine. A coroutine keeps running after its body leaves, but pushes only while
        /// the body is inside the box bounds.
        /// </summary>
        readonly HashSet<Rigidbody> _poppedBodies = new HashSet<Rigidbody>();

        #endregion

        #region Lifecycle handlers
        void Start()
        {
            // The collider is forced to be a trigger so entries raise OnTriggerEnter. If it is not
            // a BoxCollider, _collider stays null and PopBody never pushes.
            GetComponent<Collider>().isTrigger = true;
            _collider = GetComponent<BoxCollider>();
        }

        void OnDisable()
        {
            // Coroutines end when the object is deactivated, so bodies must be able to start again.
            _poppedBodies.Clear();
        }

        void OnTriggerEnter(Collider coll)
        {
            var body = coll.attachedRigidbody;

            if (body)
            {
                // This allows at most one splash sound per 0.1 s across all bodies: entries at
                // 1.00 and 1.05 s give one sound.
                if(Time.time - _waterTime > 0.1f)
                {
                    Sfx.PlayClipAtPoint(_splashSound, body.position);
                    _waterTime = Time.time;
                }

                body.drag = 10f;
                if (_poppedBodies.Add(body))
                    StartCoroutine(PopBody(body));

                var rider = ComponentUtils.GetParentComponent<MotoRider>(body);
                if (rider)
                {
                    var dynamic = ComponentUtils.GetParentComponent<MotoDynamic>(rider);
                    dynamic.Kill();
                }
                var moto = ComponentUtils.GetParentComponent<MotoDynamic>(body);
                if(moto)
                {
                    // Bikes override the drag of 10 set above.
                    body.drag = 0.5f;
                    body.useGravity = true;
                }
                if (_splashSource)
                {
                    // The splash emitter is copied on the first entry and reused for every later
                    // splash.
                    if (!_splash)
                    {
                        _splash = _splashSource.Clone();
                        _splash.emit = false;
                    }
                    _splash.transform.position = coll.transform.position;
                    // Particles take a third of the body's velocity, reversed: a body moving at
                    // (0,-6,3) gives (0,2,-1).
                    _splash.worldVelocity = -body.velocity * 0.33f;
                    _splash.Emit();
                }
            }
        }

        private IEnumerator PopBody(Rigidbody body)
        {
            var bodyTransform = body.transform;
            while (true)
            {
                if (body && bodyTransform && _collider)
                {
                    if (_collider.bounds.Contains(bodyTransform.position))
                    {
                        float dive;
                        // A near-zero cross product means the object's forward axis points up or
                        // down, so the box's height uses its z size and scale. Otherwise it uses
                        // y. The top face lies at the centre's world y plus half of scale times
                        // size.
                        if(Vector3.Cross(transform.forward, Vector3.up).sqrMagnitude < 0.001f)
                            dive = transform.TransformPoint(_collider.center).y + transform.localScale.z * _collider.size.z * 0.5f -
                                       body.transform.position.y;
                        else
                            dive = transform.TransformPoint(_collider.center).y + transform.localScale.y * _collider.size.y * 0.5f -
                                       body.transform.position.y;

                        if (dive > 0f)
                        {
                            // The push is 50 times Clamp01(dive/2): a dive of 1 gives 25, and any
                            // dive of 2 or more gives the full 50. Force mode means heavier bodies
                            // rise more slowly.
                            body.AddForce(Vector3.up * 50f * Mathf.Clamp01(dive * 0.5f), ForceMode.Force);
                        }
                    }
                }
                // Waiting for the fixed update makes the push run once per physics step.
                yield return new WaitForFixedUpdate();
            }
        }
        #endregion

        /// <summary>
        /// This holds the time of the last splash sound. It starts at 0, so the first sound needs
        /// Time.time past 0.1.
        /// </summary>
        float _waterTime;
    }
}
