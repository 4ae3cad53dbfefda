/*
 * After _delay seconds of scaled time, skips the animation if takeRider returns true; otherwise
 * plays the clip named after the ride state at the bike's position.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class RideFinalAnimation : MonoBehaviour
	{
		[SerializeField]
		float _delay = 1;

		[SerializeField]
		Animation _animation;

		public void Execute(Ride.State state, Transform moto, Func<bool> takeRider)
		{
			StartCoroutine(C_Execute(state, moto, takeRider));
		}

		IEnumerator C_Execute(Ride.State state, Transform moto, Func<bool> takeRider)
		{
			yield return new WaitForSeconds(_delay);
			if (takeRider())
				yield break;
			_animation.transform.position = moto.position;
			_animation.gameObject.SetActive(true);
			_animation.Play(state.ToString());
		}
	}
}
