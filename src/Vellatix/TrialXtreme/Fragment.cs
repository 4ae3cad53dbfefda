/*
 * Moves a debris piece each frame by adding gravity to its velocity, then moving it and spinning
 * it by angularVelocity in degrees per second. It is destroyed five seconds after Awake.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class Fragment : MonoBehaviour {
		private Transform _transform;
		public Vector3 velocity;
		public Vector3 angularVelocity;

		protected void Awake() {
			useGUILayout = false;
			_transform = transform;
			Destroy (gameObject, 5);
		}

		protected void Update() {
			velocity = velocity + Physics.gravity * Time.deltaTime;
			_transform.Rotate (angularVelocity * Time.deltaTime);
			_transform.position = _transform.position + velocity * Time.deltaTime;
		}
	}
}
