/*
 * Mine that goes off on the first collider to enter. It sends Kill up the intruder's hierarchy,
 * emits a cloned particle burst at the intruder and plays an explosion sound. It then pushes each
 * rigidbody within 10 units with explosion force 1000 and destroys itself; _exploded blocks a
 * second trigger in the same frame.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class Mine : MonoBehaviour {
		[SerializeField] private ParticleEmitter _explosionSource;
		[SerializeField] private AudioClip[] _explosionSound;
		private bool _exploded;
		private void Start() {
			gameObject.layer = 16;
			GetComponent<Collider>().isTrigger = true;
		}

		private void OnTriggerEnter(Collider coll) {
			if (_exploded) return;
			_exploded = true;
			coll.SendMessageUpwards("Kill", SendMessageOptions.DontRequireReceiver);
			var ps = _explosionSource.Clone();
			ps.emit = false;
			ps.transform.position = coll.transform.position;
			ps.Emit();
			SfxQueue.PlayClipAtPoint(_explosionSound, transform.position);
			foreach (var col in Physics.OverlapSphere(transform.position, 10)) {
				if (col.attachedRigidbody) {
					col.attachedRigidbody.AddExplosionForce(1000, transform.position, 10);
				}
			}
			Destroy(gameObject);
		}
	}
}
