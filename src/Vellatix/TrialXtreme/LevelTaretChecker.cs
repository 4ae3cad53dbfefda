/*
 * Trigger volume that, when a collider on a layer in layerMask enters, sends the message named by
 * function to receiver (or to itself), passing target. By default it then destroys its own game
 * object. Setting canAcivate false disables the collider so the trigger stops firing.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class LevelTaretChecker : MonoBehaviour
    {
        [SerializeField]
        LayerMask layerMask;
        public Task target;

        public GameObject receiver;
        public string function;

        [SerializeField]
        bool _destroyAfter = true;

        bool _canActivate = true;
        public bool canAcivate
        {
            get
            {
                return _canActivate;
            }

            set
            {
                // Returning early on an unchanged value skips the collider lookups.
                if (_canActivate == value)
                    return;

                _canActivate = value;

                if (GetComponent<Collider>())
                    GetComponent<Collider>().enabled = value;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            // Tests the entering object's layer bit. An object on layer 8 passes only if bit value
            // 256 is set in the mask.
            if ((layerMask.value & (1 << other.gameObject.layer)) == 0)
                return;

            // Nothing is sent without a method name.
            if (string.IsNullOrEmpty(function))
                return;

            Debug.Log("Acgivate By " + other.gameObject, target);

            var go = receiver ?? gameObject;

            // DontRequireReceiver means a missing handler is ignored instead of logging an error.
            go.SendMessage(function, target, SendMessageOptions.DontRequireReceiver);

            if (_destroyAfter)
                Destroy(gameObject);
        }
    }
}
