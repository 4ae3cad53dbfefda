using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// The rider's look: the worn part of each part type.
	/// </summary>
	public class CharacterSkin : MonoBehaviour
	{
		public bool bakeSkinMesh;
		public CharacterInfo info;

		readonly Dictionary<CharacterPartType, CharacterPartInfo> _parts = new Dictionary<CharacterPartType, CharacterPartInfo>();

		public CharacterInfo characterInfo { get { return info; } }

		public void SetPart(CharacterPartInfo part)
		{
			_parts[part.type] = part;
		}

		public void SetParts(IEnumerable<CharacterPartInfo> parts)
		{
			foreach (var part in parts)
			{
				SetPart(part);
			}
		}

		public void CopyTo(CharacterSkin skin)
		{
			skin.info = info;
			skin.SetParts(_parts.Values);
		}
	}

	/// <summary>
	/// The rider sitting on a bike during a ride.
	/// </summary>
	public class Character : MonoBehaviour
	{
		public Moto moto;

		[SerializeField]
		AudioClip[] _grunts;

		public CharacterInfo info { get { return GetComponent<CharacterSkin>().info; } }

		public void Grunt()
		{
			Sfx.PlayClipAtPoint(_grunts, transform.position);
		}
	}

	/// <summary>
	/// The rider's body thrown off the bike in a crash.
	/// </summary>
	public class CharacterRagdoll : MonoBehaviour
	{
		public static event Action<CharacterRagdoll> ragdollStarted;

		Rigidbody _bike;

		public Transform root { get { return transform; } }

		public void Initialize(Transform rider, Rigidbody bike)
		{
			transform.position = rider.position;
			transform.rotation = rider.rotation;
			_bike = bike;
		}

		public void Launch()
		{
			var body = GetComponent<Rigidbody>();
			if (body && _bike)
			{
				body.velocity = _bike.velocity;
			}
			if (ragdollStarted != null)
			{
				ragdollStarted(this);
			}
		}
	}

	public class CharacterAnimator : MonoBehaviour
	{
		public void PlayAnimation(float fade, string animation)
		{
			GetComponentInChildren<Animation>().CrossFade(animation, fade);
		}
	}
}
