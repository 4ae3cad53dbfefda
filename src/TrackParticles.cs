/*
 * Makes a child copy of dustSource with automatic emission off, so dust appears only when a caller
 * passes a collision to Dust.
 */
using UnityEngine;
using Vellatix;

public class TrackParticles : MonoBehaviour
{
    public ParticleEmitter dustSource;

    ParticleEmitter _dust;
    Transform _dustTransform;

    void Start()
    {
        _dust = dustSource.Clone();
        _dust.emit = false;

        _dustTransform = _dust.transform;
        _dustTransform.parent = transform;
    }

    public void Dust(Collision coll)
    {
        // The particle is placed at the first contact point only.
        _dustTransform.position = coll.contacts[0].point;
        _dust.Emit(1);
    }
}
