/*
 * Component that only holds a serialized Transform reference.
 */
using UnityEngine;

namespace Vellatix.Editor
{
	public class TransformReference: MonoBehaviour
    {
        public Transform target;
    }
}
