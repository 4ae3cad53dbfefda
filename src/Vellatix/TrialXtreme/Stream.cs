/*
 * Pushes every rigidbody inside this trigger with a constant acceleration. The acceleration is
 * given in local space by localForse, so rotating the object turns the stream. Colliders are
 * tracked through trigger enter and exit. Each physics step maps them to their rigidbodies first,
 * so a body with several colliders inside is pushed once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class Stream : MonoBehaviour
    {
        public Vector3 localForse;

        List<Collider> colliders = new List<Collider>(20);
        Dictionary<Rigidbody, int> bodies = new Dictionary<Rigidbody, int>(10);

        Transform _transform;

        protected void Awake()
        {
            useGUILayout = false;
            _transform = transform;
        }
        protected void Start()
        {
        }

        protected void FixedUpdate()
        {
            // TransformDirection applies only rotation, so the object's scale does not change the
            // force.
            Vector3 force = _transform.TransformDirection(localForse);
            if (colliders.Count > 0)
            {
                bodies.Clear();
                foreach (Collider  coll in colliders)
                {
                    // Destroyed colliders and colliders without a rigidbody are skipped.
                    if (coll && coll.attachedRigidbody)
                        bodies[coll.attachedRigidbody] = 1;
                }
                foreach(var pair in bodies)
                {
                    // Acceleration mode ignores mass, so light and heavy bodies speed up alike.
                    pair.Key.AddForce(force, ForceMode.Acceleration);
                }
            }
        }

        protected void OnTriggerEnter(Collider coll)
        {
            colliders.Add(coll);
        }

        protected void OnTriggerExit(Collider coll)
        {
            colliders.Remove(coll);
        }
    }
}
