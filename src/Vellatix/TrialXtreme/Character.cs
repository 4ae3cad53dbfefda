using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class Character : MonoBehaviour
	{
		public Moto moto;

		public CharacterInfo info;

		[SerializeField]
		AudioClip[] _grunts;

		public void Grunt()
		{
			Sfx.PlayClipAtPoint(_grunts, transform.position);
		}
	}
}
