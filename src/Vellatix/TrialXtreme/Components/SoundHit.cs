/*
 * Plays one of the clips at the first contact point when a collision from a layer in mask exceeds
 * the impact force.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Components
{
	public class SoundHit : MonoBehaviour
	{
		public AudioClip[] clips;
		public float impact;
		public LayerMask mask;
		
		void Start()
		{
			useGUILayout = false;
		}
		
		protected void OnCollisionEnter(Collision coll)
		{
			if ((mask.value & (1 << coll.gameObject.layer)) != 0)
			{
				// Comparing squared lengths avoids a square root.
				if (coll.impactForceSum.sqrMagnitude > impact * impact)
				{
					SfxQueue.PlayClipAtPoint(clips, coll.contacts[0].point);
				}
			}
		}
		
		void OnGhost()
		{
			Destroy(this);
		}
	}
}
