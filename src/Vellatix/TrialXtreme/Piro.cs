/*
 * Pyrotechnic prop that snaps onto the ground and bursts when something enters its trigger. Start
 * silences its particles and places it on the first surface hit by a ray cast downward. The first
 * trigger entry plays the particles and a clip, then removes this component.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class Piro : MonoBehaviour
    {
        [SerializeField]
        private ParticleEmitter _emitter;

        [SerializeField]
        private ParticleSystem _particleSystem;

        [SerializeField]
        private AudioClip[] _explodeClip;

        void Start()
        {
            if (_emitter)
            {
                _emitter.emit = false;
            }

            if (_particleSystem)
            {
                _particleSystem.Clear();
                _particleSystem.Stop();
            }
            // Casting from 3 units above lets the prop settle onto ground slightly higher than its
            // placed position.
            var ray = new Ray(transform.position + Vector3.up * 3, Vector3.down);
            RaycastHit hit;
            // Casts 100 units down on all layers except layer 16. If nothing is hit, the whole
            // object is destroyed.
            if (Physics.Raycast(ray, out hit, 100, ~(1 << 16)))
            {
                transform.position = hit.point;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void OnTriggerEnter(Collider coll)
        {
            if (_emitter)
                _emitter.Emit();

            if (_particleSystem)
                _particleSystem.Play();

            Sfx.PlayClipAtPoint(_explodeClip, transform.position);

            // Only this component is removed, so the effects keep playing and later entries
            // trigger nothing.
            Destroy(this);
        }
    }
}
