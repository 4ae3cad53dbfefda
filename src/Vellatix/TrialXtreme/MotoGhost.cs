/*
 * Broadcasts OnGhost to this object and its children on Start; MotoDynamic and the engine sound
 * components remove themselves when they receive it.
 */
using Vellatix.TrialXtreme.Ghost;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class MotoGhost : MonoBehaviour
    {
        public GhostReader reader;

        private void Start()
        {
            base.BroadcastMessage("OnGhost", SendMessageOptions.DontRequireReceiver);
        }

        public void UpdateGhost(float time)
        {
        }
    }
}
