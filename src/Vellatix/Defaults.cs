/*
 * Picks avatar textures: random resource keys Avatar0 to Avatar98, a stable one per id, or a
 * random entry from the avatars array for opponents.
 */
using UnityEngine;

namespace Vellatix
{
	public class Defaults : Asset
	{
		public Texture2D[] avatars;

		private const int avatarCount = 99;

		private int _randomAvatar = -1;
		private int _randomOpponent = -1;

		public Texture2D GetRandomAvatar()
		{
			if(_randomAvatar == -1)
			{
				// Rolled once per instance and then reused, unlike GetRandom, which rolls on every
				// call.
				_randomAvatar = Random.Range(0, avatarCount);
			}
			return Load<Texture2D>("Avatar" + _randomAvatar);
		}

		public Texture2D GetRandom()
		{
			int randomAvatar = Random.Range(0, avatarCount);
			return Load<Texture2D>("Avatar" + randomAvatar);
		}

		public Texture2D GetRandomOpponent()
		{
			if(_randomOpponent == -1)
			{
				_randomOpponent = Random.Range(0, avatars.Length);
			}
			return avatars[_randomOpponent];
		}

		public Texture2D GetAvatar(string[] ids)
		{
			if(ids == null || ids.Length == 0)
			{
				return GetRandom();
			}
			// The first id's hash is folded into 0 to 98, so the same id string gets the same
			// avatar within a run.
			int avatarId = Mathf.Abs(ids[0].GetHashCode()) % avatarCount;
			return Load<Texture2D>("Avatar" + avatarId);
		}
	}
}
