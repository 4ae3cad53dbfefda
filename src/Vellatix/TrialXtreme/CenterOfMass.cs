/*
 * Sets the rigidbody's centre of mass from the _center marker's local position once, then removes
 * this component.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class CenterOfMass : MonoBehaviour {
		[SerializeField] private Transform _center;

		private void Start() {
			GetComponent<Rigidbody>().centerOfMass
				= _center.localPosition;
			Destroy(this);
		}
	}
}
