/*
 * Kills the bike, through the MotoDynamic found in Start, when the rider's collider touches a
 * layer in _mask. A hard hit kills at once, and soft contact kills once it has lasted over half a
 * second. Soft contacts are counted, so the timer starts on the first one and is cleared when the
 * count falls to zero.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class MotoRider : MonoBehaviour
	{
		[SerializeField]
		Transform _centerOfMass;

		[SerializeField]
		LayerMask _mask;

		MotoDynamic _moto;

		private float _collisionStartTime;

		private int _collisionsCount;

		void Start ()
		{
			_moto = this.GetParentComponent<MotoDynamic> ();
		}

		void OnCollisionEnter (Collision coll)
		{
			#region SAFETY
			if (_moto == null) {
				Debug.LogWarning ("No bike");
				return;
			}
			#endregion

			if (CheckLayer (coll)) {
				// A squared speed of 50 means about 7.07 units per second, and faster hits kill at
				// once.
				if (coll.relativeVelocity.sqrMagnitude >= 50f) {
					_moto.Kill ();
				} else {
					if (_collisionsCount++ <= 0)
						_collisionStartTime = Time.time;
				}
			}
		}

		void OnCollisionStay (Collision coll)
		{
			#region SAFETY
			if (_moto == null) {
				Debug.LogWarning ("No bike");
				return;
			}
			#endregion

			if (CheckLayer (coll)) {
				if (_collisionStartTime > 0 && Time.time - _collisionStartTime > 0.5f) {
					_moto.Kill ();
				}
			}
		}

		void OnCollisionExit (Collision coll)
		{
			#region SAFETY
			if (_moto == null) {
				Debug.LogWarning ("No bike");
				return;
			}
			#endregion

			if (CheckLayer (coll)) {
				if (--_collisionsCount <= 0) {
					// Setting -1 makes the greater-than-zero test in OnCollisionStay fail.
					_collisionStartTime = -1;
				}
			}
		}

		bool CheckLayer (Collision coll)
		{
			return ((1 << coll.gameObject.layer) & _mask.value) > 0;
		}

		void OnDie ()
		{
			//destroy rider
			Destroy (gameObject);
		}

		public void KillRider ()
		{
			#region SAFETY
			if (_moto == null) {
				Debug.LogWarning ("No bike");
				return;
			}
			#endregion

			_moto.Kill ();
		}
	}
}
