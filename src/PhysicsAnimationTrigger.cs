/*
 * On the first trigger entry, waits _secondsToWait and then pushes a rigidbody with a constant
 * force every physics step. The force stops once the body has moved _accelerationDistance from its
 * local start, and at _distance the body is frozen and updates stop. A _distance of zero or less
 * turns off both limits, so the force never stops. StartAnimation can be called directly to skip
 * the trigger and the delay.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PhysicsAnimationTrigger : MonoBehaviour {
	[SerializeField] private Rigidbody _physicsAnimation;
	[SerializeField] private float _secondsToWait;
	[SerializeField] private Vector3 _force;
	[SerializeField] private float _distance;
	[SerializeField] private float _accelerationDistance;

	private Vector3 _start;
	private Transform _transform;
	private bool _started;
	private bool _stopped;
	private bool _entered;

	private void Awake() {
		_transform = _physicsAnimation.transform;
		_start = _transform.localPosition;
	}  

	private void OnTriggerEnter(Collider other) {
		if (!_entered) {
			_entered = true;
			StartCoroutine(StartWork());
		}
	}

	private IEnumerator StartWork() {
		yield return new WaitForSeconds(_secondsToWait);
		StartAnimation();
	}

	public void StartAnimation() {
		_started = true;
	}

	private void FixedUpdate() {
		if (!_started || _stopped) {
			return;
		}
		if (_distance > 0 && Vector3.Distance(_start, _transform.localPosition) >= _distance) {
			_physicsAnimation.constraints = RigidbodyConstraints.FreezeAll;
			_stopped = true;
		}
		if (_distance > 0 && Vector3.Distance(_start, _transform.localPosition) >= _accelerationDistance) {
			return;
		}
		_physicsAnimation.AddForce(_force);
	}
}
