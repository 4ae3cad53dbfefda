/*
 * Trigger checkpoint that, the first time a WreckageDebris-layer collider enters, plays its
 * particle effects, child animations and clip, then raises the static enter event.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
public class RideCheckpoint : MonoBehaviour
{
	public static event System.Action<RideCheckpoint> enter;
	
	public AudioClip clip;
	
	[SerializeField]
	private ParticleSystem[] _explodes;
	
	private bool _destroyed;
	
	public float positionZ
	{
		get 
		{ 
			return transform.position.z; 
		}
	}
	
	protected void Start ()
	{
		_explodes.ForEach(e => e.Stop());
		GetComponent<Collider>().isTrigger = true;
		gameObject.layer = (int)TrialXtreme.Layer.Checkpoint;
	}
	
	void OnTriggerEnter (Collider coll)
	{
		// Set only after the event is raised, so later entries are ignored.
		if (_destroyed)
			return;

		if (coll.gameObject.layer != (int)TrialXtreme.Layer.WreckageDebris)
			return;

		Moto moto = coll.GetParentComponent<Moto>();
		// A collider with no parent Moto still fires the checkpoint.
		if (moto && moto.isDead)
			return;

		_explodes.ForEach(e => e.Play());
		GetComponentsInChildren<Animation>().ForEach(a => a.Play());

		SfxQueue.PlayClipAtPoint(clip, transform.position);
 
		if (enter != null)
			enter(this);

		_destroyed = true;
	}
}

}
