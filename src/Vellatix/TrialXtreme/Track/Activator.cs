/*
 * Acts as a trigger volume that keeps the rigidbodies and Animation components under it still
 * until a collider enters its box. On entry it wakes the rigidbodies and plays the animations.
 * Depending on its settings, it freezes them again when the collider leaves, or removes itself
 * after the first entry.
 */
using Vellatix.TrialXtreme.Track;
using UnityEngine;

namespace Vellatix.TrialXtreme.Track
{
    [RequireComponent(typeof(BoxCollider))]
    public class Activator : MonoBehaviour
    {
        [SerializeField]
        private bool _freezeOnExit;
        [SerializeField]
        private bool _playOnce;

        void OnDrawGizmos()
        {
            BoxCollider box = GetComponent<BoxCollider>();
            // Draws the box as translucent yellow in the editor.
            Gizmos.color = new Color(1, 1, 0, 0.2f);
            // Drawing in local space makes the cube follow the object's position, rotation and
            // scale.
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawCube(box.center, box.size);
        }

        void Start()
        {
            gameObject.layer = (int)Layer.Triggers;
            // Marking the collider as a trigger lets enter and exit events fire without any
            // physical collision.
            GetComponent<Collider>().isTrigger = true;
            freeze();
        }

        private void freeze()
        {
            GetComponentsInChildren<Rigidbody>().ForEach( b => {
                b.velocity = Vector3.zero;
                b.angularVelocity = Vector3.zero;
                b.Sleep();
            });

            GetComponentsInChildren<Animation>().ForEach( a => {
                a.playAutomatically = false;
                a.Stop();
            });
        }

        void OnTriggerEnter(Collider coll)
        {
            GetComponentsInChildren<Rigidbody>().ForEach( b => b.WakeUp() );
            GetComponentsInChildren<Animation>().ForEach( a => a.Play());
            if(_playOnce)
                Destroy(this);
        }

        void OnTriggerExit(Collider coll)
        {
            if(_freezeOnExit)
                freeze();
        }
    }
}
