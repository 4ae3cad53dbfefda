/*
 * Destroys the GameObject carrying this component as soon as its Start runs.
 */
using UnityEngine;

namespace Vellatix
{
    public class DebugOnly : MonoBehaviour
    {
        void Start()
        {
            Destroy(gameObject);
        }
    }
}
