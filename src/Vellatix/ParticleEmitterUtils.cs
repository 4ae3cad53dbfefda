/*
 * Stops a legacy particle emitter and unparents it, so its animator destroys the object once its
 * last particles are gone.
 */
using UnityEngine;

namespace Vellatix {
    public static class ParticleEmitterUtils {
        public static void Detach( this ParticleEmitter emitter ) {
            if ( null == emitter ) {
                return;
            }
            emitter.transform.parent = null;
            emitter.GetComponent<ParticleAnimator>().autodestruct = true;
            emitter.emit = false;
        }
    }
}
