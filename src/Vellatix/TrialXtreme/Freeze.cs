/*
 * Puts the object's rigidbody to sleep on start, so it stays still until something disturbs it.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class Freeze : MonoBehaviour {
		private void Start() {
			GetComponent<Rigidbody>().Sleep();
		}
	}
}
