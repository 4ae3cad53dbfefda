/*
 * On each trigger entry, deactivates the _toDisable objects and then activates the _toEnable ones,
 * so an object in both lists ends up active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme.Track {
	[RequireComponent(typeof(Collider))]
	public class EnablerTrigger : MonoBehaviour {
		[SerializeField] private List<GameObject> _toEnable;
		[SerializeField] private List<GameObject> _toDisable;

		private void OnTriggerEnter(Collider coll) {
			_toDisable.ForEach(go => go.SetActive(false));
			_toEnable.ForEach(go => go.SetActive(true));
		}
	}
}
