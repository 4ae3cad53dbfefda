/*
 * Plays a random impact clip at the first contact point when the summed impact force exceeds
 * impactSoundForce, and has a parent TrackParticles emit dust.
 */
using Vellatix;
using UnityEngine;

public class CollisionController : MonoBehaviour {
	public float impactSoundForce;
	public AudioClip[] impactSounds;

	private void OnCollisionEnter(Collision coll) {
		if (coll.impactForceSum.sqrMagnitude > impactSoundForce*impactSoundForce) {
			Sfx.PlayClipAtPoint(impactSounds, coll.contacts[0].point);
			var pe = this.GetParentComponent<TrackParticles>();
			if (pe) {
				pe.Dust(coll);
			}
		}
	}
}
