/*
 * Keeps physics bodies and animations dormant until something enters the box trigger. Freezing
 * zeroes the velocities of every child rigidbody and each linked rigidbody, puts them to sleep and
 * makes them kinematic, and stops all child animations. Entering wakes those bodies, makes them
 * dynamic and plays every Animation on the anim objects. With _playOnce the component then
 * destroys itself, so later entries and exits do nothing; with _freezeOnExit, leaving freezes
 * everything again.
 */
using System.Collections.Generic;
using Vellatix.TrialXtreme.Track;
using UnityEngine;

namespace Vellatix.TrialXtreme.Track {
	[RequireComponent(typeof(BoxCollider))]
	public class ActivatorTriggerU5 : MonoBehaviour {
		[SerializeField] private bool _freezeOnExit;
		[SerializeField] private bool _playOnce;
		[SerializeField] public GameObject[] anim;
		[SerializeField] public List<Rigidbody> _linkedRigidbodies;

		private void OnDrawGizmos() {
			var c = GetComponent<BoxCollider>();
			Gizmos.color = new Color(1, 1, 0, 0.2f);
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawCube(c.center, c.size);
		}

		private void Start() {
			gameObject.layer = 16;
			GetComponent<Collider>().isTrigger = true;
			// Runs at start so the bodies rest in place until the first entry.
			freeze();
		}

		private void freeze() {
			GetComponentsInChildren<Rigidbody>().ForEach(b => {
				                             b.velocity = Vector3.zero;
				                             b.angularVelocity = Vector3.zero;
				                             b.Sleep();
				                             b.isKinematic = true;
			                             });

			foreach (var b in _linkedRigidbodies) {
				b.velocity = Vector3.zero;
				b.angularVelocity = Vector3.zero;
				b.Sleep();
				b.isKinematic = true;
			}

			// Only Animation components under this object are stopped here, while entry plays
			// those on the anim objects.
			GetComponentsInChildren<Animation>().ForEach(a => {
				                         a.playAutomatically = false;
				                         a.Stop();
			                         });
		}

		private void OnTriggerEnter(Collider coll) {
			GetComponentsInChildren<Rigidbody>().ForEach(b => {
				                             b.WakeUp();
				                             b.isKinematic = false;
			                             });
			foreach (var b in _linkedRigidbodies) {
				b.WakeUp();
				b.isKinematic = false;
			}

			foreach (var go in anim) {
				// GetComponents looks only at each listed object itself, not at its children.
				go.GetComponents<Animation>().ForEach(a => a.Play());
			}

			if (_playOnce) {
				Destroy(this);
			}
		}

		private void OnTriggerExit(Collider coll) {
			if (_freezeOnExit) {
				freeze();
			}
		}
	}
}
