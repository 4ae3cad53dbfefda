/*
 * Destroys its GameObject the given number of seconds after Start runs.
 */
using UnityEngine;

namespace Vellatix
{
	public class AutoTimeDestroy : MonoBehaviour
	{
		public float time = 1.0f;
		
		private void Start()
		{
			Destroy(gameObject, time);
		}
	}
}
