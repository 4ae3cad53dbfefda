/*
 * Rigidbody obstacle: Freeze puts the body to sleep and Activate wakes it. After Activate, a
 * positive _destroyTimer destroys the object after that many seconds, and a positive _sleepTimer
 * stops the body and puts it to sleep after its delay. Each Activate call starts a new sleep
 * coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Vellatix.TrialXtreme.Track {
	[RequireComponent(typeof(Rigidbody))]
	public class Obstacle : MonoBehaviour {
		[SerializeField] private float _destroyTimer;
		[SerializeField] private float _sleepTimer = 30;

		public void Freeze() {
			GetComponent<Rigidbody>().Sleep();
		}

		public void Activate() {
			GetComponent<Rigidbody>().WakeUp();
			if (_destroyTimer > 0) {
				Destroy(gameObject, _destroyTimer);
			}
			if (_sleepTimer > 0) {
				StartCoroutine(sleep());
			}
		}

		private IEnumerator sleep() {
			yield return new WaitForSeconds(_sleepTimer);
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			GetComponent<Rigidbody>().Sleep();
		}
	}
}
