/*
 * Keeps the physics bodies and animations under this trigger still until something enters its box,
 * then wakes the rigidbodies and plays the animations of the objects listed in anim. Leaving the
 * box can freeze the children again, and the component can remove itself after its first
 * activation.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Track
{
	[RequireComponent (typeof(BoxCollider))]
	public class ActivatorTrigger : MonoBehaviour {

		[SerializeField]
		private bool _freezeOnExit;
		[SerializeField]
		private bool _playOnce;

		[SerializeField]
		public GameObject[] anim;


		void OnDrawGizmos(){
			var coll = GetComponent<BoxCollider>();

			Gizmos.color = new Color (1, 1, 0, 0.2f);
			// Using the object's own matrix makes the yellow box follow the collider's rotation
			// and scale.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawCube (coll.center, coll.size);
		}

		void Start() {
			gameObject.layer = 16;
			GetComponent<Collider>().isTrigger = true;
			freeze ();
		}

		private void freeze() {
			GetComponentsInChildren<Rigidbody>().ForEach(b => {
				b.velocity = Vector3.zero;
				b.angularVelocity = Vector3.zero;
				b.Sleep();
			});
			GetComponentsInChildren<Animation>().ForEach(a => {
				a.playAutomatically = false;
				a.Stop();
			});
		}
		void OnTriggerEnter(Collider coll) {
			foreach (GameObject obj in anim) {
				// Only components on each listed object itself are woken, not those on its
				// children, unlike freeze.
				obj.GetComponents<Rigidbody>().ForEach(b => {
					b.WakeUp();
				});
				obj.GetComponents<Animation>().ForEach(a => {
					a.Play();
				});
			}

			if(_playOnce) {
				Destroy(this);
			}
		}

		void OnTriggerExit(Collider coll) {
			if(_freezeOnExit) {
				freeze();
			}
		}
	}
}
