/*
 * Cycles through the child animations. At Awake all are deactivated and stopped. After
 * _initialDelay, one is activated, rewound and played every _spawnPeriod seconds, round-robin,
 * forever. At least one child Animation must be found, because Dequeue throws on an empty queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme.Track {
	public class AnimationsPool : MonoBehaviour {
		[SerializeField] private float _spawnPeriod;
		[SerializeField] private float _initialDelay;
		[SerializeField] private Queue<Animation> _animationsPool = new Queue<Animation>();

		private void Awake() {
			foreach (var animation in GetComponentsInChildren<Animation>()) {
				_animationsPool.Enqueue(animation);
			}

			foreach (var queueAnimation in _animationsPool) {
				queueAnimation.gameObject.SetActive(false);
				queueAnimation.Stop();
			}
		}

		private void Start() {
			StartCoroutine(StartAnimation());
		}

		private IEnumerator StartAnimation() {
			yield return new WaitForSeconds(_initialDelay);
			while (true) {
				var anim = _animationsPool.Dequeue();
				anim.gameObject.SetActive(true);
				anim.Rewind();
				anim.Play();
				// Goes back to the end of the queue, so with three animations the order runs A, B,
				// C, A, B, and so on.
				_animationsPool.Enqueue(anim);
				yield return new WaitForSeconds(_spawnPeriod);
			}
		}
	}
}
