/*
 * Turns an animated rider into a physics ragdoll. Initialize copies the rider's pose bone by bone
 * and stores the velocity of the given body. Launch, which must come after Initialize, makes every
 * child rigidbody non-kinematic, gives it that velocity and raises ragdollStarted.
 */
using System;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class CharacterRagdoll : MonoBehaviour
	{
		public static event Action<CharacterRagdoll> ragdollStarted;

		public Transform root;

		Vector3 _velocity;

		public void Initialize(Transform character, Rigidbody body)
		{
			transform.position = character.position;
			transform.rotation = character.rotation;
			var bones = character.GetComponentsInChildren<Transform>();
			foreach (var bone in GetComponentsInChildren<Transform>())
			{
				// Bones are matched by GameObject name, and ragdoll bones with no same-named
				// source keep their own pose.
				var source = bones.FindByName(bone.gameObject.name);
				if (source)
				{
					bone.position = source.position;
					bone.rotation = source.rotation;
				}
			}
			_velocity = body.velocity;
		}

		public void Launch()
		{
			foreach (var body in GetComponentsInChildren<Rigidbody>())
			{
				body.isKinematic = false;
				body.velocity = _velocity;
			}
			if (ragdollStarted != null)
				ragdollStarted(this);
		}
	}
}
