/*
 * Declares an empty MonoBehaviour component with no fields or logic.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class IOSBadgeController : MonoBehaviour {
    }
}
