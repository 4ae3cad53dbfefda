/*
 * Rider component that holds its Moto, reads its info from the sibling CharacterSkin and plays a
 * grunt sound at its position.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class Character : MonoBehaviour
	{
		public Moto moto;

		[SerializeField]
		AudioClip[] _grunts;

		public CharacterInfo info
		{
			get { return GetComponent<CharacterSkin>().info; }
		}

		public void Grunt()
		{
			Sfx.PlayClipAtPoint(_grunts, transform.position);
		}
	}
}
