/*
 * Abstract task base that adds only a serialized _isCritical flag.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public abstract class NonCriticalTask : Task
    {
        [SerializeField]
        bool _isCritical;
    }
}
