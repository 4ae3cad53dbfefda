/*
 * Turns its object every frame to face a target transform, using its own up axis as the up hint.
 * The transform is cached in Start.
 */
using UnityEngine;
using Vellatix.TrialXtreme;

namespace Vellatix.TrialXtreme
{
    public class MotoAmort : MonoBehaviour
    {
        [SerializeField]private Transform _target;
        private Transform _transform;

        private void Start()
        {
            _transform = transform;
        }

        private void Update()
        {
            _transform.rotation = Quaternion.LookRotation(_target.position - _transform.position, _transform.up);
        }
    }
}
